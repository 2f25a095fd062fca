using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using Resources;

namespace App.Multimedia;

/// <summary>
/// Site routing: the probe helper's SiteProxy, started as <c>NordevioProbeHelper.exe --site domain...</c> and answering
/// one line <c>PORT n</c>, serves a PAC that sends the selected games' site domains through it (the helper is in the
/// tunnel's apps); the system proxy points at that PAC while connected, and the user's own value is put back.
/// </summary>
public static class ProxyController
{
    private const string InternetSettingsKey = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";
    private const string AutoConfigValue = "AutoConfigURL";
    private const string PacPath = "/nordevio.pac";
    private const int InternetOptionSettingsChanged = 39;
    private const int InternetOptionRefresh = 37;

    private static readonly object SyncRoot = new();
    private static string[] _domains = Array.Empty<string>();
    private static Process? _helper;
    private static bool _applied;
    private static string? _savedAutoConfig;

    public static bool Enabled { get; set; }

    public static void SetProxyDomains(IEnumerable<string> domains)
    {
        _domains = domains.Where(d => !string.IsNullOrWhiteSpace(d)).Select(d => d.Trim()).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
    }

    public static async Task ApplyProxyAsync()
    {
        string[] domains = _domains;
        if (!Enabled || domains.Length == 0)
        {
            return;
        }

        RestoreAndStop();
        string helperPath = Path.Combine(Path.GetDirectoryName(Environment.ProcessPath) ?? AppContext.BaseDirectory, StringTable.LoadString5392());
        var start = new ProcessStartInfo(helperPath) { UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.ASCII };
        start.ArgumentList.Add("--site");
        domains.ToList().ForEach(start.ArgumentList.Add);
        var helper = Process.Start(start) ?? throw new InvalidOperationException("The probe helper did not start.");
        lock (SyncRoot)
        {
            _helper = helper;
        }

        string? line = await helper.StandardOutput.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(5));
        if (line == null || !line.StartsWith("PORT ", StringComparison.Ordinal) || !int.TryParse(line.AsSpan(5), out int port))
        {
            RestoreAndStop();
            throw new InvalidOperationException("The probe helper's site proxy did not report its port.");
        }

        lock (SyncRoot)
        {
            using RegistryKey key = Registry.CurrentUser.CreateSubKey(InternetSettingsKey);
            _savedAutoConfig = key.GetValue(AutoConfigValue) as string;
            key.SetValue(AutoConfigValue, $"http://127.0.0.1:{port}{PacPath}");
            _applied = true;
        }

        NotifyProxyChanged();
    }

    public static void RestoreAndStop()
    {
        Process? helper;
        bool restored = false;
        lock (SyncRoot)
        {
            helper = _helper;
            _helper = null;
            if (_applied)
            {
                _applied = false;
                restored = true;
                using RegistryKey key = Registry.CurrentUser.CreateSubKey(InternetSettingsKey);
                if (IsOwnPac(_savedAutoConfig) || string.IsNullOrEmpty(_savedAutoConfig))
                {
                    key.DeleteValue(AutoConfigValue, false);
                }
                else
                {
                    key.SetValue(AutoConfigValue, _savedAutoConfig);
                }
            }
        }

        if (restored)
        {
            NotifyProxyChanged();
        }

        try
        {
            if (helper != null && !helper.HasExited)
            {
                helper.Kill(true);
            }

            helper?.Dispose();
        }
        catch
        {
        }
    }

    /// <summary>Removes a PAC of ours that a crashed session left in the system proxy.</summary>
    public static void ClearOwnProxyValue()
    {
        try
        {
            using RegistryKey? key = Registry.CurrentUser.OpenSubKey(InternetSettingsKey, true);
            if (key != null && IsOwnPac(key.GetValue(AutoConfigValue) as string))
            {
                key.DeleteValue(AutoConfigValue, false);
                NotifyProxyChanged();
            }
        }
        catch
        {
        }
    }

    private static bool IsOwnPac(string? url) =>
        url != null && url.StartsWith("http://127.0.0.1:", StringComparison.OrdinalIgnoreCase) && url.EndsWith(PacPath, StringComparison.OrdinalIgnoreCase);

    private static void NotifyProxyChanged()
    {
        InternetSetOption(IntPtr.Zero, InternetOptionSettingsChanged, IntPtr.Zero, 0);
        InternetSetOption(IntPtr.Zero, InternetOptionRefresh, IntPtr.Zero, 0);
    }

    [DllImport("wininet.dll", SetLastError = true)]
    private static extern bool InternetSetOption(IntPtr handle, int option, IntPtr buffer, int length);
}
