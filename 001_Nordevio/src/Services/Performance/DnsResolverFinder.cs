using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using ApiClient;
using Resources;

namespace App.Multimedia
{
    /// <summary>
    /// The PC-boost DNS benchmark: times DNS queries to the system's and known public resolvers, ranks them, and sets
    /// the chosen pair on the active adapters.
    /// </summary>
    public static class DnsResolverFinder
    {
        private const int QueriesPerServer = 4;
        private const int QueryTimeoutMs = 1000;

        private static readonly ProviderInfo[] Providers =
        {
            new(StringTable.DnsLabelText(), StringTable.TextAt11468(), "1.0.0.1", true),
            new("Google", "8.8.8.8", "8.8.4.4", true),
            new("Quad9", "9.9.9.9", "149.112.112.112", true),
            new("OpenDNS", "208.67.222.222", "208.67.220.220", true),
            new("AdGuard", "94.140.14.14", "94.140.15.15", true),
        };

        /// <summary>The active adapter's own resolvers first (named System DNS), then the known providers.</summary>
        public static ProviderInfo[] KnownServers
        {
            get
            {
                var system = Probe.GetActiveNetwork().DnsServers.Split(", ");
                return system[0] == StringTable.TextAt7069()
                    ? Providers
                    : [new ProviderInfo(StringTable.ajc(), system[0], system.ElementAtOrDefault(1) ?? string.Empty, false), .. Providers];
            }
        }

        /// <summary>
        /// Times <see cref="QueriesPerServer"/> queries to <paramref name="primary"/> (an address, with a port when it is
        /// not 53); a resolver that never answers gets an infinite average.
        /// </summary>
        public static async Task<ProbeResult> ProbeServer(string name, string primary, string secondary, CancellationToken ct)
        {
            var times = new List<double>();
            for (var i = 0; i < QueriesPerServer; i++)
            {
                if (await QueryAsync(primary, ct) is { } ms)
                    times.Add(ms);
            }
            return new ProbeResult(name, primary, secondary, times.Count > 0 ? times.Average() : double.PositiveInfinity, times.Count);
        }

        /// <summary>Benchmarks every server and ranks them, fastest first and those that never answered last.</summary>
        public static async Task<List<ProbeResult>> RunLookupAsync(IEnumerable<ProviderInfo>? servers = null, CancellationToken ct = default)
        {
            var results = await Task.WhenAll((servers ?? KnownServers).Select(server => ProbeServer(server.Name, server.Primary, server.Secondary, ct)));
            return results.OrderBy(result => result.AverageMs).ThenByDescending(result => result.Successes)
                .Select((result, index) => result with { Rank = index + 1, IsFastest = index == 0 && double.IsFinite(result.AverageMs) })
                .ToList();
        }

        /// <summary>Sets the pair on the active adapters (DnsStatus remembers the previous servers).</summary>
        public static async Task RunReportAsync(string primary, string secondary)
        {
            if (!await DnsStatus.ApplyAsync([primary, secondary]))
                throw new InvalidOperationException("The DNS servers could not be set.");
        }

        private static async Task<double?> QueryAsync(string server, CancellationToken ct)
        {
            if (!IPEndPoint.TryParse(server, out var endpoint))
                return null;
            if (endpoint.Port == 0)
                endpoint.Port = 53;
            var id = (ushort)Random.Shared.Next(1, ushort.MaxValue);
            using var udp = new UdpClient(endpoint.AddressFamily);
            using var timeout = CancellationTokenSource.CreateLinkedTokenSource(ct);
            timeout.CancelAfter(QueryTimeoutMs);
            var clock = Stopwatch.StartNew();
            try
            {
                await udp.SendAsync(HostResolver.Query(new Uri(StringTable.ApiBaseUrl()).Host, id), endpoint, timeout.Token);
                while (true)
                {
                    var reply = await udp.ReceiveAsync(timeout.Token);
                    if (reply.Buffer.Length >= 12 && HostResolver.ParseA(reply.Buffer, reply.Buffer.Length, id) is not null)
                        return clock.Elapsed.TotalMilliseconds;
                }
            }
            catch (OperationCanceledException) when (!ct.IsCancellationRequested)
            {
                return null;
            }
            catch (SocketException)
            {
                return null;
            }
        }
    }
}
