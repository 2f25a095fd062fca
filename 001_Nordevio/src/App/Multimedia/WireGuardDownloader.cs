/*
 * Makes sure a driver DLL sits at a fixed path under local application data and matches a SHA-256
 * hash, downloading it when it does not. LocateOrInstallDllAsync checks without locking, then
 * takes a one-slot semaphore, checks again, creates the directory and downloads. DownloadFileAsync
 * streams into a temporary file, verifies it and moves it into place. VerifyHashAsync gates every
 * step, and EnsureDriverAsync only checks and never downloads.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using ApiClient;
using Resources;

namespace App.Multimedia;
/// <summary>
/// Downloads and caches the WireGuard-NT adapter driver (wireguard.dll) on demand.
/// </summary>
public static class WireGuardDownloader
{
    private const string DownloadUrl = "https://downloads.example/wireguard-nt/wireguard.dll";
    private const string ExpectedSha256 = "B1B85E072C45D81358BE29D94C599DC76652F912BE8C0F0A41E2D5D89A6461D3";
    private static readonly string DriverDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), StringTable.TextAt624(), StringTable.Xc(), StringTable.Bbn());
    private static readonly string DllPath = Path.Combine(DriverDirectory, StringTable.BbO());
    /// <summary>
    /// Serializes installs within this process.
    /// </summary>
    private static readonly SemaphoreSlim InstallLock = new SemaphoreSlim(1, 1);

    public static Task<bool> EnsureDriverAsync() => VerifyHashAsync(DllPath);

    public static async Task<string?> LocateOrInstallDllAsync()
    {
        if (await VerifyHashAsync(DllPath))
            return DllPath;


        await InstallLock.WaitAsync();
        try
        {
            // Checking again under the lock stops a caller that waited from downloading what
            // another caller just installed.
            if (await VerifyHashAsync(DllPath))
                return DllPath;


            Directory.CreateDirectory(DriverDirectory);
            // A hash mismatch yields null.
            return await DownloadFileAsync(StringTable.BSn(), DllPath) ? DllPath : null;
        } catch (Exception ex)
        {
            // Any failure is logged and mapped to null, and the finally block still releases the
            // lock.
            FileLogger.LogWarning(StringTable.asw(), StringTable.BSO(), ex.GetType().Name + StringTable.TextAt13138() + ex.Message, null);
            return null;
        } finally
        {
            InstallLock.Release();
        }
    }

    private static async Task<bool> DownloadFileAsync(string url, string targetPath)
    {
        if (await VerifyHashAsync(targetPath))
            return true;


        // Downloading into a sibling temporary file keeps the target from ever holding a partial
        // file.
        string tempPath = targetPath + StringTable.Bdo();
        if (File.Exists(tempPath))
            File.Delete(tempPath);


        using Ipv4FallbackHandler handler = Ipv4FallbackHandler.Create();

        using HttpClient client = new HttpClient(handler) { Timeout = TimeSpan.FromMinutes(2.0) };

        using HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
        // A non-success status throws, and the caller's catch handles it.
        response.EnsureSuccessStatusCode();

        await using (Stream source = await response.Content.ReadAsStreamAsync())
        {
            // Uses a 128 KiB buffer with asynchronous I/O and exclusive access.
            await using (FileStream target = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None, 131072, useAsync: true))
            {
                await source.CopyToAsync(target);
                await target.FlushAsync();
            }
        }

        // The hash is checked after both streams are disposed, so the whole file is on disk.
        if (!await VerifyHashAsync(tempPath))
        {
            FileLogger.LogEventInformation(StringTable.asw(), StringTable.BSN(), null, url, null);
            File.Delete(tempPath);
            return false;
        }


        // Overwrite replaces an existing target that failed verification.
        File.Move(tempPath, targetPath, overwrite: true);
        return true;
    }

    private static async Task<bool> VerifyHashAsync(string filePath)
    {
        if (!File.Exists(filePath))
            return false;


        try
        {
            await using (FileStream stream = File.OpenRead(filePath))
            {
                string text = Convert.ToHexString(await SHA256.HashDataAsync(stream));
                // ToHexString gives uppercase hex, and the comparison ignores case.
                return string.Equals(text, StringTable.BSo(), StringComparison.OrdinalIgnoreCase);
            }
        } catch
        {
            // An unreadable file counts as not verified.
            return false;
        }
    }
}
