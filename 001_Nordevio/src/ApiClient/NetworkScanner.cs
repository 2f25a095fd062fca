using System.Buffers.Binary;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using App.Multimedia;
using Resources;

namespace ApiClient
{
    /// <summary>
    /// Finds the console on the local network: the Mobile Hotspot adapter and the devices in its neighbour (ARP) table,
    /// the wired adapter for LAN mode, and a free address on its subnet for the console.
    /// </summary>
    public static class NetworkScanner
    {
        private const int FreeAddressProbes = 16;

        /// <summary>The Windows Mobile Hotspot adapter (Wi-Fi Direct virtual adapter) when the hotspot is on.</summary>
        public static AdapterInfo? GetPreferredAddress()
        {
            var none = StringTable.TextAt7069();
            return Adapters().Where(n => n.Description.Contains("Wi-Fi Direct Virtual", StringComparison.OrdinalIgnoreCase))
                .Select(n => Ipv4(n) is { } address ? new AdapterInfo(n.Name, address.Address.ToString(), none, none) : null)
                .FirstOrDefault(adapter => adapter != null);
        }

        /// <summary>The wired adapter that is up with an IPv4 address and a gateway, the fastest first.</summary>
        public static AdapterInfo2? GetBestInterface() => Adapters()
            .Where(n => IsWired(n) && Gateway(n) != null && Ipv4(n) != null && !n.Name.Contains(StringTable.NativeAdapterName(), StringComparison.OrdinalIgnoreCase))
            .OrderByDescending(n => n.Speed)
            .Select(n =>
            {
                var address = Ipv4(n)!;
                var ipv4 = n.GetIPProperties().GetIPv4Properties();
                return new AdapterInfo2(n.Name, address.Address, address.IPv4Mask, Gateway(n)!, ipv4?.Index ?? 0, ipv4?.Mtu ?? 1500, n.Description);
            })
            .FirstOrDefault();

        /// <summary>The devices the hotspot adapter has in its neighbour table.</summary>
        public static async Task<IReadOnlyList<string>> FindNeighborsAsync(AdapterInfo hotspot)
        {
            var address = Adapters().Where(n => n.Name == hotspot.AdapterName).Select(Ipv4).FirstOrDefault();
            return address == null ? Array.Empty<string>() : await ReadNeighborsAsync(address.Address, address.IPv4Mask);
        }

        /// <summary>An address on the adapter's subnet that no device holds (none in the neighbour table, no ping reply).</summary>
        public static async Task<string?> FindFreeAddressAsync(AdapterInfo2 adapter, string? exclude)
        {
            var taken = (await ReadNeighborsAsync(adapter.Ip, adapter.Mask)).ToHashSet();
            using var ping = new Ping();
            foreach (var candidate in FreeAddressCandidates(adapter, taken, exclude).Take(FreeAddressProbes))
            {
                if (!await AnswersPingAsync(ping, candidate, 400))
                    return candidate;
            }
            return null;
        }

        /// <summary>Whether the device at <paramref name="address"/> answers a ping or shows up in the neighbour table.</summary>
        public static async Task<bool> IsHostReachableAsync(AdapterInfo2 adapter, string address)
        {
            using var ping = new Ping();
            return await AnswersPingAsync(ping, address, 1000) || (await ReadNeighborsAsync(adapter.Ip, adapter.Mask)).Contains(address);
        }

        /// <summary>Another wired adapter with a cable in but no gateway: where the console is likely plugged in.</summary>
        public static string? FindGatewaylessInterfaceName(AdapterInfo2 adapter) =>
            Adapters().FirstOrDefault(n => IsWired(n) && n.Name != adapter.Name && Gateway(n) == null)?.Name;

        public static bool IsInSubnet(IPAddress address, IPAddress network, IPAddress mask) =>
            address.AddressFamily == AddressFamily.InterNetwork && (ToUInt32(address) & ToUInt32(mask)) == (ToUInt32(network) & ToUInt32(mask));

        /// <summary>Host addresses of the subnet from the top down, without the adapter's own, the gateway, taken and excluded ones.</summary>
        internal static IEnumerable<string> FreeAddressCandidates(AdapterInfo2 adapter, ISet<string> taken, string? exclude)
        {
            uint mask = ToUInt32(adapter.Mask), network = ToUInt32(adapter.Ip) & mask;
            for (uint host = (network | ~mask) - 1; host > network; host--)
            {
                var candidate = FromUInt32(host).ToString();
                if (candidate != exclude && !taken.Contains(candidate) && !FromUInt32(host).Equals(adapter.Ip) && !FromUInt32(host).Equals(adapter.Gateway))
                    yield return candidate;
            }
        }

        /// <summary>The unicast neighbours on the subnet in the output of <c>arp -a</c>: broadcast and multicast entries left out.</summary>
        internal static List<string> ParseNeighbors(string arpOutput, IPAddress local, IPAddress mask)
        {
            uint broadcast = ToUInt32(local) | ~ToUInt32(mask);
            return arpOutput.Split('\n')
                .Select(line => line.Split(' ', '\t', '\r').Where(part => part.Length > 0).ToArray())
                .Where(parts => parts.Length >= 2 && parts[1].Length == 17 && IPAddress.TryParse(parts[0], out var ip) && IsInSubnet(ip, local, mask)
                    && !ip.Equals(local) && ToUInt32(ip) != broadcast
                    && !parts[1].Equals("ff-ff-ff-ff-ff-ff", StringComparison.OrdinalIgnoreCase) && !parts[1].StartsWith("01-00-5e", StringComparison.OrdinalIgnoreCase))
                .Select(parts => parts[0])
                .Distinct()
                .ToList();
        }

        private static async Task<List<string>> ReadNeighborsAsync(IPAddress local, IPAddress mask)
        {
            try
            {
                return ParseNeighbors(await TweakApplier.RunProcessAsync("arp.exe", "-a -N " + local, true) ?? string.Empty, local, mask);
            }
            catch (Exception ex)
            {
                FileLogger.LogWarning(StringTable.TextAt11475(), "console.neighbors_failed", ex.GetType().Name, null);
                return new List<string>();
            }
        }

        private static async Task<bool> AnswersPingAsync(Ping ping, string address, int timeoutMs)
        {
            try
            {
                return (await ping.SendPingAsync(address, timeoutMs)).Status == IPStatus.Success;
            }
            catch (PingException)
            {
                return false;
            }
        }

        private static IEnumerable<NetworkInterface> Adapters() =>
            NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up);

        private static bool IsWired(NetworkInterface adapter) => adapter.NetworkInterfaceType is NetworkInterfaceType.Ethernet
            or NetworkInterfaceType.GigabitEthernet or NetworkInterfaceType.FastEthernetT or NetworkInterfaceType.FastEthernetFx;

        private static UnicastIPAddressInformation? Ipv4(NetworkInterface adapter) => adapter.GetIPProperties().UnicastAddresses
            .FirstOrDefault(u => u.Address.AddressFamily == AddressFamily.InterNetwork);

        private static IPAddress? Gateway(NetworkInterface adapter) => adapter.GetIPProperties().GatewayAddresses
            .Select(g => g.Address).FirstOrDefault(g => g.AddressFamily == AddressFamily.InterNetwork && !g.Equals(IPAddress.Any));

        private static uint ToUInt32(IPAddress address) => BinaryPrimitives.ReadUInt32BigEndian(address.MapToIPv4().GetAddressBytes());

        private static IPAddress FromUInt32(uint value)
        {
            var bytes = new byte[4];
            BinaryPrimitives.WriteUInt32BigEndian(bytes, value);
            return new IPAddress(bytes);
        }
    }
}
