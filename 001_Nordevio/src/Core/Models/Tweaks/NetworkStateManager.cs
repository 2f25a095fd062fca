using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using ApiClient;
using Resources;

namespace App.Multimedia
{
    /// <summary>
    /// The IPv6 guard: switches IPv6 off on the adapters that have it, keeping their names in a
    /// JSON file, and switches it back on for exactly those adapters.
    /// </summary>
    public static class NetworkStateManager
    {
        private static readonly string StatePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            StringTable.TextAt624(), StringTable.Ipv6GuardFileName());

        public static async Task SetEnabledAsync(bool enabled)
        {
            try
            {
                if (enabled == File.Exists(StatePath))
                    return;
                if (enabled)
                {
                    var output = await RunPowerShellAsync(StringTable.Ipv6DisableScript(), true);
                    var names = (output ?? string.Empty).Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                    Directory.CreateDirectory(Path.GetDirectoryName(StatePath)!);
                    await File.WriteAllTextAsync(StatePath, JsonSerializer.Serialize(names));
                    return;
                }
                var disabled = JsonSerializer.Deserialize<List<string>>(await File.ReadAllTextAsync(StatePath)) ?? new List<string>();
                if (disabled.Count > 0)
                {
                    var quoted = disabled.Select(name => StringTable.TextAt7294() + name.Replace(StringTable.TextAt7294(), StringTable.TextAt7295()) + StringTable.TextAt7294());
                    await RunPowerShellAsync(StringTable.Ipv6EnablePrefix() + string.Join(',', quoted) + StringTable.Ipv6EnableSuffix(), false);
                }
                File.Delete(StatePath);
            }
            catch (Exception ex)
            {
                FileLogger.LogEventWarning(StringTable.asy(), StringTable.Ipv6GuardFailedEvent(), ex);
            }
        }

        private static Task<string?> RunPowerShellAsync(string script, bool ignoreExitCode)
        {
            return TweakApplier.RunProcessAsync(StringTable.BdX(),
                StringTable.EncodedCommandArguments() + Convert.ToBase64String(Encoding.Unicode.GetBytes(script)), ignoreExitCode);
        }
    }
}
