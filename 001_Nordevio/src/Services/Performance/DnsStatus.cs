using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using ApiClient;
using Microsoft.Win32;
using Resources;

namespace App.Multimedia
{
    /// <summary>
    /// Smart DNS: sets a DNS pair on the active adapters, remembering each adapter's previous
    /// servers in a JSON file until they are put back.
    /// </summary>
    public static class DnsStatus
    {
        internal sealed class AdapterDns
        {
            [JsonPropertyName("name")]
            public string Name { get; set; } = string.Empty;

            /// <summary>The adapter's own static servers; empty when it took them from DHCP.</summary>
            [JsonPropertyName("servers")]
            public List<string> Servers { get; set; } = new();
        }

        internal static readonly string StatePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            StringTable.TextAt624(), StringTable.DnsBackupFileName());

        public static bool IsApplied { get; private set; }

        /// <summary>Puts back the servers a previous run left set when it ended without restoring them.</summary>
        public static async Task InitializeAsync()
        {
            if (LoadPrevious() != null)
                await ResetAsync();
        }

        /// <summary>Sets the first two IPv4 addresses of <paramref name="servers"/> on the active adapters.</summary>
        public static async Task<bool> ApplyAsync(IReadOnlyList<string> servers)
        {
            var pair = servers.Where(server => IPAddress.TryParse(server, out var address) && address.AddressFamily == AddressFamily.InterNetwork)
                .Distinct().Take(2).ToList();
            if (pair.Count == 0)
                return false;
            try
            {
                var adapters = LoadPrevious() ?? RememberPrevious(ReadActiveAdapters());
                foreach (var adapter in adapters)
                    await SetServersAsync(adapter.Name, pair);
                IsApplied = adapters.Count > 0;
            }
            catch (Exception ex)
            {
                FileLogger.LogEventWarning(StringTable.asZ(), StringTable.DnsApplyFailedEvent(), ex);
                IsApplied = false;
            }
            return IsApplied;
        }

        /// <summary>Puts each adapter's remembered servers (or DHCP) back and forgets them.</summary>
        public static async Task ResetAsync()
        {
            foreach (var adapter in LoadPrevious() ?? new List<AdapterDns>())
                await SetServersAsync(adapter.Name, adapter.Servers);
            File.Delete(StatePath);
            IsApplied = false;
        }

        /// <summary>Blocking restore for process exit.</summary>
        public static void Restore()
        {
            try
            {
                ResetAsync().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                FileLogger.LogEventWarning(StringTable.asZ(), StringTable.DnsRestoreFailedEvent(), ex);
            }
        }

        /// <summary>Writes the adapters' previous servers, before anything is changed.</summary>
        internal static List<AdapterDns> RememberPrevious(List<AdapterDns> adapters)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StatePath)!);
            File.WriteAllText(StatePath, JsonSerializer.Serialize(adapters));
            return adapters;
        }

        /// <summary>The remembered previous servers; null when none are remembered or the file cannot be read.</summary>
        internal static List<AdapterDns>? LoadPrevious()
        {
            try
            {
                return File.Exists(StatePath) ? JsonSerializer.Deserialize<List<AdapterDns>>(File.ReadAllText(StatePath)) : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>The adapters that are up with a gateway, with the static servers the registry holds for each.</summary>
        private static List<AdapterDns> ReadActiveAdapters()
        {
            using var interfaces = Registry.LocalMachine.OpenSubKey(StringTable.TcpipInterfacesKeyPath());
            var adapters = new List<AdapterDns>();
            foreach (var adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.OperationalStatus != OperationalStatus.Up || adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback
                    || adapter.GetIPProperties().GatewayAddresses.Count == 0)
                    continue;
                using var key = interfaces?.OpenSubKey(adapter.Id);
                var nameServer = key?.GetValue(StringTable.NameServerValueName()) as string ?? string.Empty;
                adapters.Add(new AdapterDns
                {
                    Name = adapter.Name,
                    Servers = nameServer.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList(),
                });
            }
            return adapters;
        }

        /// <summary>Sets <paramref name="servers"/> in order on one adapter through netsh; none means DHCP.</summary>
        private static async Task SetServersAsync(string adapterName, IReadOnlyList<string> servers)
        {
            if (servers.Count == 0)
            {
                await TweakApplier.RunProcessAsync(StringTable.NetshFile(), string.Format(CultureInfo.InvariantCulture, StringTable.DnsDhcpArgumentsFormat(), adapterName), false);
                return;
            }
            await TweakApplier.RunProcessAsync(StringTable.NetshFile(), string.Format(CultureInfo.InvariantCulture, StringTable.DnsStaticArgumentsFormat(), adapterName, servers[0]), false);
            for (int index = 1; index < servers.Count; index++)
            {
                await TweakApplier.RunProcessAsync(StringTable.NetshFile(), string.Format(CultureInfo.InvariantCulture, StringTable.DnsAddArgumentsFormat(), adapterName, servers[index], index + 1), false);
            }
        }
    }
}
