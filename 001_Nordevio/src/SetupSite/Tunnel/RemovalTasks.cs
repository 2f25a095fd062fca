/*
 * Reports whether a tunnel component is present and installs it when asked. GetInstallStatus looks
 * for a component file in a fixed list of candidate folders, reads that file's version and
 * combines the result with the tunnel adapter lookup from TunnelManager. DownloadAndInstallAsync
 * streams an installer into the temp folder and checks its SHA-256 digest before renaming it into
 * place. It then runs the installer through the shell and returns its exit code. If that code is
 * 1638 or its HRESULT form, it runs a removal script and tries the install once more.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace Tunnel
{
    public static class RemovalTasks
    {
        private const string DownloadUrl = "https://downloads.example/WireSockSetup.exe";
        private const string ExpectedSha256 = "ABFEEBDC645DE36B95FABBED00C7FDB0BF4D0C68C5518608450619C61876D33E";
        /// <summary>
        /// PowerShell text that hides its own errors and force-stops matching processes and
        /// services. It uninstalls each matching registry entry by the first route that applies:
        /// msiexec with the product code for Windows Installer entries, then QuietUninstallString,
        /// then UninstallString with quiet flags added. It then removes matching devices and
        /// deletes driver packages whose pnputil listing block names one of the patterns.
        /// </summary>
        private const string RemovalScript = @"
$ErrorActionPreference = 'SilentlyContinue'
Get-Process | Where-Object { $_.ProcessName -like '*wiresock*' -or $_.ProcessName -like '*wgbooster*' } | Stop-Process -Force
Get-Service | Where-Object { $_.Name -like '*wiresock*' } | ForEach-Object {
    Stop-Service $_.Name -Force
}

$keys = @(
    'HKLM:\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\*',
    'HKLM:\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\*'
)
$apps = Get-ItemProperty $keys | Where-Object { $_.DisplayName -like '*WireSock*' }
foreach ($app in $apps) {
    if ($app.PSChildName -match '^\{[0-9A-Fa-f-]+\}$' -and $app.WindowsInstaller -eq 1) {
        Start-Process msiexec.exe -ArgumentList ('/x ' + $app.PSChildName + ' /qn /norestart') -Wait
    }
    elseif ($app.QuietUninstallString) {
        Start-Process cmd.exe -ArgumentList ('/c ' + $app.QuietUninstallString) -Wait -WindowStyle Hidden
    }
    elseif ($app.UninstallString) {
        Start-Process cmd.exe -ArgumentList ('/c ' + $app.UninstallString + ' /uninstall /quiet /norestart') -Wait -WindowStyle Hidden
    }
}

Get-PnpDevice | Where-Object { $_.FriendlyName -like '*WireSock*' -or $_.InstanceId -like '*WIRESOCK*' } | ForEach-Object {
    pnputil.exe /remove-device $_.InstanceId | Out-Null
}

$blocks = (pnputil.exe /enum-drivers | Out-String) -split '(\r?\n){2,}'
foreach ($block in $blocks) {
    if ($block -match '(?i)wiresock|ndisrd|wgnt' -and $block -match '(?i)(oem\d+\.inf)') {
        pnputil.exe /delete-driver $Matches[1] /uninstall /force | Out-Null
    }
}
";

        /// <summary>
        /// Yields paths lazily in priority order; GetInstallStatus stops at the first one that
        /// exists, so earlier entries win.
        /// </summary>
        internal static IEnumerable<string> GetCandidateSdkPaths()
        {
            string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string programFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);

            yield return Path.Combine(AppContext.BaseDirectory, Resources.StringTable.TextAt10256(), Resources.StringTable.BCV(), Resources.StringTable.BcH());
            yield return Path.Combine(AppContext.BaseDirectory, Resources.StringTable.BcH());
            yield return Path.Combine(programFiles, Resources.StringTable.Bcg(), Resources.StringTable.BCV(), Resources.StringTable.BcH());
            yield return Path.Combine(programFiles, Resources.StringTable.Btn(), Resources.StringTable.BCV(), Resources.StringTable.BcH());
            yield return Path.Combine(programFiles, Resources.StringTable.BtO(), Resources.StringTable.BCV(), Resources.StringTable.BcH());

            // GetFolderPath returns an empty string when the folder does not exist. Combining an
            // empty root would yield a relative path, so these two candidates are skipped.
            if (!string.IsNullOrWhiteSpace(programFilesX86))
            {
                yield return Path.Combine(programFilesX86, Resources.StringTable.Bcg(), Resources.StringTable.BCV(), Resources.StringTable.BcH());
                yield return Path.Combine(programFilesX86, Resources.StringTable.Btn(), Resources.StringTable.BCV(), Resources.StringTable.BcH());
            }
        }

        /// <summary>
        /// Returns ProductVersion if set, else FileVersion, trimmed. Gives an empty string for a
        /// null, blank or missing path or when reading the version throws, so callers never see
        /// null.
        /// </summary>
        private static string GetFileVersion(string sdkPath)
        {
            if (string.IsNullOrWhiteSpace(sdkPath) || !File.Exists(sdkPath))
            {
                return string.Empty;
            }

            try
            {
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(sdkPath);
                if (!string.IsNullOrWhiteSpace(versionInfo.ProductVersion))
                {
                    return versionInfo.ProductVersion.Trim();
                }

                if (!string.IsNullOrWhiteSpace(versionInfo.FileVersion))
                {
                    return versionInfo.FileVersion.Trim();
                }
            }
            catch
            {
            }

            return string.Empty;
        }

        public static SdkStatus GetInstallStatus()
        {
            // Null when no candidate exists; GetFileVersion and the SdkPath assignment below both
            // handle that.
            string sdkPath = GetCandidateSdkPaths().FirstOrDefault(File.Exists);
            bool sdkFound = !string.IsNullOrWhiteSpace(sdkPath);
            string version = GetFileVersion(sdkPath);
            WireGuardStatus adapter = TunnelManager.GetTunnelAdapterInfo();
            string message;
            // Four messages for the four combinations of file and adapter found; Installed is true
            // only when both are present.
            if (sdkFound && adapter.Found)
            {
                message = Resources.StringTable.Bce();
            }
            else if (sdkFound)
            {
                message = Resources.StringTable.BcF();
            }
            else if (adapter.Found)
            {
                message = Resources.StringTable.Bcf();
            }
            else
            {
                message = Resources.StringTable.BcG();
            }

            SdkStatus state = new SdkStatus();
            state.Installed = sdkFound && adapter.Found;
            state.SdkFound = sdkFound;
            state.AdapterFound = adapter.Found;
            state.SdkPath = sdkPath ?? string.Empty;
            state.Version = version;
            state.Message = message;
            return state;
        }

        /// <summary>
        /// Returns the installer's exit code. Download, HTTP or digest failures throw, and the
        /// finally block still removes the partial and final files either way.
        /// </summary>
        public static async Task<int> DownloadAndInstallAsync()
        {
            string tempDirectory = Path.Combine(Path.GetTempPath(), Resources.StringTable.TextAt624(), Resources.StringTable.Bto());
            Directory.CreateDirectory(tempDirectory);

            string installerPath = Path.Combine(tempDirectory, Resources.StringTable.BtP());
            string partialPath = installerPath + Resources.StringTable.Bdo();
            try
            {
                // A leftover partial file from an earlier failed run is removed before the fresh
                // download writes over it.
                if (File.Exists(partialPath))
                {
                    File.Delete(partialPath);
                }

                using var handler = global::ApiClient.Ipv4FallbackHandler.Create();
                using var client = new HttpClient(handler);
                client.Timeout = TimeSpan.FromMinutes(5);

                // ResponseHeadersRead lets the body be streamed to disk instead of buffered whole
                // in memory.
                using var response = await client.GetAsync(Resources.StringTable.Btp(), HttpCompletionOption.ResponseHeadersRead);
                response.EnsureSuccessStatusCode();

                await using (var source = await response.Content.ReadAsStreamAsync())
                await using (var target = new FileStream(partialPath, FileMode.Create, FileAccess.Write, FileShare.None, 131072, useAsync: true))
                {
                    await source.CopyToAsync(target);
                    await target.FlushAsync();
                }

                // The digest is computed on the partial file, so installerPath only ever holds a
                // file whose hash matched.
                await using (var hashStream = File.OpenRead(partialPath))
                {
                    string hash = Convert.ToHexString(await SHA256.HashDataAsync(hashStream));
                    // Hex digests compared case-insensitively, because ToHexString yields
                    // uppercase and the expected value might not.
                    if (!string.Equals(hash, Resources.StringTable.BtQ(), StringComparison.OrdinalIgnoreCase))
                    {
                        throw new InvalidDataException(Resources.StringTable.Btq());
                    }
                }

                File.Move(partialPath, installerPath, overwrite: true);

                int exitCode = await RunElevatedAsync(installerPath, tempDirectory, string.Empty);
                // 0x80070666 is the HRESULT wrapping Win32 code 0x666, which is 1638, so both
                // forms of the same code take this branch. The removal script runs once, then the
                // installer is retried once, and the retry's code is returned as is.
                if (exitCode == unchecked((int)0x80070666) || exitCode == 1638)
                {
                    await RunRemovalScriptAsync(tempDirectory);
                    exitCode = await RunElevatedAsync(installerPath, tempDirectory, string.Empty);
                }

                return exitCode;
            }
            finally
            {
                // Each deletion sits in its own try so a locked file cannot stop the other cleanup
                // or replace the method's result or exception.
                try
                {
                    if (File.Exists(partialPath))
                    {
                        File.Delete(partialPath);
                    }
                }
                catch
                {
                }

                try
                {
                    if (File.Exists(installerPath))
                    {
                        File.Delete(installerPath);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// UseShellExecute must be true for Verb to take effect. Process.Start can return null in
        /// shell mode, which is turned into an exception here rather than a null dereference.
        /// </summary>
        private static async Task<int> RunElevatedAsync(string fileName, string workingDirectory, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = fileName;
            info.Arguments = arguments;
            info.UseShellExecute = true;
            info.Verb = Resources.StringTable.BdY();
            info.WorkingDirectory = workingDirectory;
            ProcessStartInfo startInfo = info;

            using Process process = Process.Start(startInfo) ?? throw new InvalidOperationException(Resources.StringTable.Bts());
            await process.WaitForExitAsync();
            return process.ExitCode;
        }

        /// <summary>
        /// Every failure is swallowed so that the caller's install retry always runs. If
        /// Process.Start returns null, nothing is awaited and the method finishes at once.
        /// </summary>
        private static async Task RunRemovalScriptAsync(string workingDirectory)
        {
            string scriptPath = Path.Combine(workingDirectory, Resources.StringTable.BtR());
            try
            {
                await File.WriteAllTextAsync(scriptPath, Resources.StringTable.Btr());

                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = Resources.StringTable.BdX();
                // The script path is placed between the two string-table fragments to form the
                // command line.
                startInfo.Arguments = Resources.StringTable.BtS() + scriptPath + Resources.StringTable.atc();
                startInfo.UseShellExecute = true;
                startInfo.Verb = Resources.StringTable.BdY();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.WorkingDirectory = workingDirectory;

                using Process process = Process.Start(startInfo);
                if (process != null)
                {
                    await process.WaitForExitAsync();
                }
            }
            catch
            {
            }
            finally
            {
                // The script file is deleted whether or not it ran, and a failed deletion is
                // ignored.
                try
                {
                    if (File.Exists(scriptPath))
                    {
                        File.Delete(scriptPath);
                    }
                }
                catch
                {
                }
            }
        }
    }
}
