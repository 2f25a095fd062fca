/*
 * Resolves a host name to IPv4 addresses through up to three sources in turn. If an interface
 * index is given, it first sends hand-built DNS A queries over UDP, pinned to that interface, to
 * at most two of the given servers, keeping only public addresses. Next it tries the system
 * resolver. Last, it falls back to a cache that lives in memory and is partly saved as JSON under
 * local application data. Each successful lookup refreshes the cache, and the file is read lazily,
 * at most once per process.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Resources;

namespace ApiClient;

internal static class HostResolver {
    private const SocketOptionName UnicastInterface = (SocketOptionName)31;
    private static readonly TimeSpan Timeout = TimeSpan.FromMilliseconds(1200);
    /// <summary>
    /// Holds every host resolved successfully, but only hosts accepted by IsPersistentHost are
    /// written to disk.
    /// </summary>
    private static readonly ConcurrentDictionary<string, IPAddress[]> PersistentDnsCache = new(StringComparer.OrdinalIgnoreCase);
    private static readonly object PersistentDnsCacheLock = new();
    private static bool _persistentDnsCacheLoaded;
    private static string CachePath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        StringTable.TextAt624(),
        StringTable.DnsCacheFileName());

    /// <summary>
    /// A literal IP address is returned as is. The method returns an empty array when every source
    /// fails. Failures are swallowed only while ct is not cancelled, so a caller's cancellation
    /// still propagates.
    /// </summary>
    public static async Task<IPAddress[]> ResolveHostAsync(string host, int? interfaceIndex, IReadOnlyList<IPAddress> servers, CancellationToken ct) {
        if (IPAddress.TryParse(host, out var remote))
            return [remote];

        // A per-query timeout throws without cancelling ct, so it is swallowed here and the next
        // server is tried.
        if (interfaceIndex is { } index) {
            foreach (var server in servers.Take(2)) {
                try {
                    var answers = await QueryOnInterfaceAsync(host, server, index, ct);
                    var addresses = answers.Where(IsPublic).ToArray();
                    if (addresses.Length > 0) {
                        RememberPersistentDns(host, addresses);
                        return addresses;
                    }
                } catch when (!ct.IsCancellationRequested) {
                }
            }
        }

        try {
            var normal = (await Dns.GetHostAddressesAsync(host, AddressFamily.InterNetwork, ct))
                .Where(address => !IPAddress.IsLoopback(address) && !address.Equals(IPAddress.Any))
                .ToArray();
            if (normal.Length > 0) {
                RememberPersistentDns(host, normal);
                return normal;
            }
        } catch when (!ct.IsCancellationRequested) {
        }

        var persisted = GetPersistentDns(host);
        if (persisted.Length > 0) {
            // The warning is logged only when stale cached addresses are actually being returned.
            FileLogger.LogWarning(StringTable.DnsLogCategory(), StringTable.PersistedDnsLogEvent(), StringTable.GetString6501() + host, null);
        }
        return persisted;
    }

    private static bool IsPublic(IPAddress address) =>
        address.AddressFamily == AddressFamily.InterNetwork &&
        !IPAddress.IsLoopback(address) &&
        !address.Equals(IPAddress.Any) &&
        !IsCarrierOrLocalNat(address);

    private static bool IsCarrierOrLocalNat(IPAddress address) {
        var b = address.GetAddressBytes();
        return b[0] switch {
            10 => true,
            172 => b[1] is >= 16 and <= 31,
            192 when b[1] == 168 => true,
            169 when b[1] == 254 => true,
            198 when b[1] is 18 or 19 => true,
            _ => false
        } || b[0] >= 224;
    }

    private static async Task<IPAddress[]> QueryOnInterfaceAsync(string host, IPAddress resolver, int interfaceIndex, CancellationToken ct) {
        // Links to ct so that either the caller or the 1200 ms limit stops both the send and the
        // receive loop.
        using var timeout = CancellationTokenSource.CreateLinkedTokenSource(ct);
        timeout.CancelAfter(Timeout);

        // The upper bound is exclusive, so the id falls between 1 and 65534.
        var id = (ushort)RandomNumberGenerator.GetInt32(1, ushort.MaxValue);
        var query = Query(host, id);
        using var udp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        udp.SetSocketOption(SocketOptionLevel.IP, UnicastInterface, IPAddress.HostToNetworkOrder(interfaceIndex));
        var endpoint = new IPEndPoint(resolver, 53);
        await udp.SendToAsync(query, SocketFlags.None, endpoint, timeout.Token);

        var buffer = new byte[1500];
        while (true) {
            var result = await udp.ReceiveFromAsync(buffer, SocketFlags.None, endpoint, timeout.Token);
            // Skips datagrams shorter than a DNS header and datagrams from any address other than
            // the queried resolver. The loop then keeps waiting until a matching reply arrives or
            // the timeout fires.
            if (result.ReceivedBytes < 12 || result.RemoteEndPoint is not IPEndPoint remote || !remote.Address.Equals(resolver)) continue;
            var addresses = ParseA(buffer, result.ReceivedBytes, id);
            if (addresses is not null) return addresses;
        }
    }

    internal static byte[] Query(string host, ushort id) {
        // Builds a 12-byte header: the id in big-endian order, flags with recursion desired, and
        // one question. For example, "a.b." becomes the bytes 1 'a' 1 'b' 0, followed by QTYPE A
        // and QCLASS IN.
        var packet = new List<byte> { (byte)(id >> 8), (byte)id, 0x01, 0x00, 0, 1, 0, 0, 0, 0, 0, 0 };
        foreach (var label in host.TrimEnd('.').Split('.')) {
            var value = Encoding.ASCII.GetBytes(label);
            packet.Add((byte)value.Length);
            packet.AddRange(value);
        }
        packet.AddRange([0, 0, 1, 0, 1]);
        return [.. packet];
    }

    internal static IPAddress[]? ParseA(byte[] packet, int length, ushort id) {
        // Returns null when the id or the response bit does not match, which tells the receive
        // loop to keep waiting. A non-zero response code gives an empty result instead.
        if ((packet[0] << 8 | packet[1]) != id || (packet[2] & 0x80) == 0) return null;
        if ((packet[3] & 0x0f) != 0) return [];
        int questions = packet[4] << 8 | packet[5], answers = packet[6] << 8 | packet[7], offset = 12;
        // Each question is a name followed by 4 bytes of type and class.
        for (int i = 0; i < questions; i++) { offset = SkipName(packet, offset, length); offset += 4; if (offset > length) return []; }
        var addresses = new List<IPAddress>();
        for (int i = 0; i < answers && offset < length; i++) {
            offset = SkipName(packet, offset, length);
            if (offset + 10 > length) break;
            // The 10 fixed bytes after an answer's name hold the type, class, TTL and data length.
            // Only type 1 with 4 data bytes yields an IPv4 address.
            int type = packet[offset] << 8 | packet[offset + 1], rdLength = packet[offset + 8] << 8 | packet[offset + 9];
            offset += 10;
            if (offset + rdLength > length) break;
            if (type == 1 && rdLength == 4) addresses.Add(new IPAddress(packet.AsSpan(offset, 4)));
            offset += rdLength;
        }
        return [.. addresses];
    }

    private static int SkipName(byte[] b, int i, int n) {
        while (i < n) {
            byte l = b[i];
            if (l == 0) return i + 1;
            // A compression pointer takes exactly 2 bytes and ends the name.
            if ((l & 0xc0) == 0xc0) return i + 2;
            i += l + 1;
        }
        // Returns n when a name runs past the data, so the caller's bounds checks stop parsing.
        return n;
    }

    private static bool IsPersistentHost(string host) =>
        host.Equals(StringTable.PersistentDnsHost(), StringComparison.OrdinalIgnoreCase) ||
        host.EndsWith(StringTable.PersistentDnsHostSuffix(), StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Loads the file first, so a later lazy load cannot overwrite this fresh entry, because
    /// loading uses TryAdd. Write errors are ignored.
    /// </summary>
    private static void RememberPersistentDns(string host, IPAddress[] addresses) {
        LoadPersistentDnsCache();
        PersistentDnsCache[host] = addresses;
        if (!IsPersistentHost(host)) return;

        try { lock (PersistentDnsCacheLock) SavePersistentDnsCache(); } catch {
        }
    }

    /// <summary>
    /// Rewrites the whole file from the persistable entries now in memory.
    /// </summary>
    private static void SavePersistentDnsCache() {
            var cache = PersistentDnsCache
                .Where(item => IsPersistentHost(item.Key))
                .ToDictionary(
                    item => item.Key,
                    item => item.Value.Select(address => address.ToString()).ToArray());
            Directory.CreateDirectory(Path.GetDirectoryName(CachePath)!);
            File.WriteAllText(CachePath, JsonSerializer.Serialize(cache));
    }

    private static IPAddress[] GetPersistentDns(string host) {
        LoadPersistentDnsCache();
        return PersistentDnsCache.TryGetValue(host, out var addresses) ? addresses : [];
    }

    /// <summary>
    /// The flag is set before reading, so a missing or unreadable file is never retried. Invalid
    /// address strings are dropped, and hosts left with no valid address are skipped.
    /// </summary>
    private static void LoadPersistentDnsCache() {
        if (_persistentDnsCacheLoaded) return;
        _persistentDnsCacheLoaded = true;

        try {
            if (!File.Exists(CachePath)) return;
            var cache = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(CachePath));
            if (cache is null) return;
            foreach (var (host, values) in cache) {
                var addresses = values
                    .Select(value => IPAddress.TryParse(value, out var address) ? address : null)
                    .Where(address => address is not null)
                    .Cast<IPAddress>()
                    .ToArray();
                if (addresses.Length > 0) PersistentDnsCache.TryAdd(host, addresses);
            }
        } catch {
        }
    }

    /// <summary>
    /// Updates memory only, without loading or saving the file. Because loading uses TryAdd, a
    /// seeded entry survives a later load.
    /// </summary>
    internal static void SeedPersistentDns(string host, IPAddress[] addresses) =>
        PersistentDnsCache[host] = addresses;
}
