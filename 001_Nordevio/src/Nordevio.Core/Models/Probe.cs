using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using ApiClient;
using ApiModels;
using Resources;

namespace App.Multimedia;

/// <summary>
/// The network analyzer's measurements: ICMP and TCP round trips, a hop trace, the active adapter and the scanner report.
/// </summary>
public static class Probe
{
    public static AdapterInfo GetActiveNetwork()
    {
        var none = StringTable.TextAt7069();
        var adapter = NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType is not (NetworkInterfaceType.Loopback or NetworkInterfaceType.Tunnel))
            .OrderByDescending(n => GatewayOf(n) is not null).FirstOrDefault();
        if (adapter is null)
            return new AdapterInfo(string.Empty, none, none, none);
        var properties = adapter.GetIPProperties();
        string Join(IEnumerable<IPAddress> addresses) => addresses.Any() ? string.Join(", ", addresses) : none;
        return new AdapterInfo(adapter.Name, Join(properties.UnicastAddresses.Select(u => u.Address).Where(IsIPv4)),
            GatewayOf(adapter)?.ToString() ?? none, Join(properties.DnsAddresses.Where(IsIPv4)));
    }

    /// <summary>Round trips to <paramref name="host"/>: ICMP, or a TCP connect when a port is given.</summary>
    public static async Task<ApiResult> MeasureHostAsync(string host, int? port, int count, int timeoutMs, CancellationToken ct) =>
        Summarize(await SampleAsync(host, port, count, timeoutMs, ct));

    /// <summary>One realtime sample; the target is an address or the analyzer's target key (gateway, cloudflare).</summary>
    public static Task<ApiResult> ProbeConnectAsync(string protocol, string target, int timeoutMs, CancellationToken ct)
    {
        var host = string.Equals(target, StringTable.TextAt12303(), StringComparison.OrdinalIgnoreCase) ? GetActiveNetwork().Gateway
            : string.Equals(target, StringTable.MtuLabelText(), StringComparison.OrdinalIgnoreCase) ? StringTable.TextAt11468()
            : target;
        return MeasureHostAsync(host, string.Equals(protocol, StringTable.LoadCachedString934(), StringComparison.OrdinalIgnoreCase) ? 443 : null, 1, timeoutMs, ct);
    }

    /// <summary>Runs the analyzer tool <paramref name="tool"/>: ping, tcp (connect to <paramref name="port"/>) or mtr.</summary>
    public static async Task<ProbeResult2> RunProbeAsync(string tool, string target, int port, CancellationToken ct)
    {
        var started = DateTimeOffset.Now;
        var clock = Stopwatch.StartNew();
        if (string.Equals(tool, StringTable.TraceToolKey(), StringComparison.OrdinalIgnoreCase))
        {
            var (trace, reached) = await TraceAsync(target, ct);
            return new ProbeResult2(tool, target, started, clock.Elapsed, trace, reached);
        }
        var tcp = string.Equals(tool, StringTable.LoadCachedString934(), StringComparison.OrdinalIgnoreCase);
        var samples = await SampleAsync(target, tcp ? port : null, 10, 1000, ct);
        var stats = Summarize(samples);
        var output = new StringBuilder();
        for (var i = 0; i < samples.Count; i++)
            output.AppendLine($"{i + 1}: " + (samples[i] is { } ms ? $"{ms} ms" : "timeout"));
        output.Append($"{stats.SuccessCount}/{samples.Count} replies, avg {stats.AverageMs?.ToString() ?? "-"} ms, loss {stats.PacketLossPercent:0.#}%");
        return new ProbeResult2(tool, target, started, clock.Elapsed, output.ToString(), stats.SuccessCount > 0, stats,
            samples.OfType<long>().ToList(), null, tcp ? port : 0);
    }

    public static async Task<string> GetIspNameAsync(CancellationToken ct, Func<CancellationToken, Task<IpInfo?>> lookup) =>
        (await lookup(ct))?.Name is { Length: > 0 } name ? name : throw new InvalidOperationException("The provider is unknown.");

    /// <summary>The scanner: internet and gateway round trips, a DNS lookup, the path MTU and the provider.</summary>
    public static async Task<ScanResult> GenerateReportAsync(CancellationToken ct, Func<CancellationToken, Task<IpInfo?>> lookup)
    {
        var network = GetActiveNetwork();
        var internetHost = StringTable.TextAt11468();
        var internet = SampleAsync(internetHost, null, 10, 1000, ct);
        var gateway = SampleAsync(network.Gateway, null, 10, 1000, ct);
        var clock = Stopwatch.StartNew();
        var dnsMs = double.NaN;
        int? mtu = null;
        IpInfo? info = null;
        try
        {
            await Dns.GetHostAddressesAsync(ApiClient2.BaseAddress.Host, ct);
            dnsMs = clock.Elapsed.TotalMilliseconds;
        }
        catch (SocketException) { }
        try { mtu = await PathMtuProbe.FindPathMtuAsync(1500, ct); }
        catch (Exception e) when (e is not OperationCanceledException) { }
        try { info = await lookup(ct); }
        catch (Exception e) when (e is not OperationCanceledException) { }
        var (internetSamples, gatewaySamples) = (await internet, await gateway);
        var checks = new List<string>
        {
            Line("Internet", internetHost, internetSamples),
            Line("Gateway", network.Gateway, gatewaySamples),
            $"DNS lookup: {(double.IsNaN(dnsMs) ? "failed" : $"{dnsMs:0} ms")}",
            $"Path MTU: {mtu?.ToString() ?? "not detected"}",
        };
        return new ScanResult(DateTime.Now, network, Stats(internetSamples), Stats(gatewaySamples), dnsMs, mtu, info?.Name ?? StringTable.TextAt7069(), checks);
    }

    private static string Line(string label, string host, IReadOnlyList<long?> samples)
    {
        var stats = Stats(samples);
        return $"{label} ({host}): {samples.Count(s => s.HasValue)}/{samples.Count} replies, avg {stats.AverageMs?.ToString() ?? "-"} ms, loss {stats.PacketLossPercent:0.#}%, jitter {stats.JitterMs:0.#} ms";
    }

    private static LinkStats Stats(IReadOnlyList<long?> samples)
    {
        var replies = samples.OfType<long>().ToList();
        var summary = Summarize(samples);
        return new LinkStats(summary.AverageMs, summary.PacketLossPercent,
            replies.Count < 2 ? 0 : replies.Zip(replies.Skip(1), (a, b) => (double)Math.Abs(b - a)).Average());
    }

    private static ApiResult Summarize(IReadOnlyList<long?> samples)
    {
        var replies = samples.OfType<long>().ToList();
        return new ApiResult(replies.Count > 0 ? (long)Math.Round(replies.Average()) : null,
            samples.Count == 0 ? 100 : (samples.Count - replies.Count) * 100d / samples.Count, replies.Count);
    }

    private static async Task<List<long?>> SampleAsync(string host, int? port, int count, int timeoutMs, CancellationToken ct)
    {
        var samples = new List<long?>();
        for (var i = 0; i < count; i++)
        {
            ct.ThrowIfCancellationRequested();
            samples.Add(port is { } p ? await ConnectAsync(host, p, timeoutMs, ct) : await PingAsync(host, timeoutMs));
        }
        return samples;
    }

    private static async Task<long?> PingAsync(string host, int timeoutMs)
    {
        try
        {
            using var ping = new Ping();
            var reply = await ping.SendPingAsync(host, timeoutMs);
            return reply.Status == IPStatus.Success ? reply.RoundtripTime : null;
        }
        catch { return null; }
    }

    private static async Task<long?> ConnectAsync(string host, int port, int timeoutMs, CancellationToken ct)
    {
        using var timeout = CancellationTokenSource.CreateLinkedTokenSource(ct);
        timeout.CancelAfter(timeoutMs);
        using var socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
        var clock = Stopwatch.StartNew();
        try
        {
            await socket.ConnectAsync(host, port, timeout.Token);
            return Math.Max(1, clock.ElapsedMilliseconds);
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested) { throw; }
        catch { return null; }
    }

    /// <summary>Hop by hop toward <paramref name="target"/>: three ICMP echoes per TTL, as mtr shows them.</summary>
    private static async Task<(string Output, bool Reached)> TraceAsync(string target, CancellationToken ct)
    {
        IPAddress? address;
        try { address = (await Dns.GetHostAddressesAsync(target, ct)).FirstOrDefault(IsIPv4); }
        catch (SocketException) { address = null; }
        if (address is null)
            return ($"{target}: the address could not be resolved.", false);
        var output = new StringBuilder();
        using var ping = new Ping();
        for (var ttl = 1; ttl <= 30; ttl++)
        {
            IPAddress? hop = null;
            var reached = false;
            var samples = new List<long?>();
            for (var i = 0; i < 3; i++)
            {
                ct.ThrowIfCancellationRequested();
                var clock = Stopwatch.StartNew();
                try
                {
                    var reply = await ping.SendPingAsync(address, 1000, new byte[32], new PingOptions(ttl, true));
                    var answered = reply.Status is IPStatus.Success or IPStatus.TtlExpired;
                    samples.Add(answered ? Math.Max(1, clock.ElapsedMilliseconds) : null);
                    hop = answered ? reply.Address : hop;
                    reached |= reply.Status == IPStatus.Success;
                }
                catch (PingException) { samples.Add(null); }
            }
            var stats = Summarize(samples);
            output.AppendLine($"{ttl,2}  {hop?.ToString() ?? "*"}  loss {stats.PacketLossPercent:0}%  avg {stats.AverageMs?.ToString() ?? "-"} ms");
            if (reached)
                return (output.ToString(), true);
        }
        return (output.ToString(), false);
    }

    private static IPAddress? GatewayOf(NetworkInterface adapter) =>
        adapter.GetIPProperties().GatewayAddresses.Select(g => g.Address).FirstOrDefault(a => IsIPv4(a) && !a.Equals(IPAddress.Any));

    private static bool IsIPv4(IPAddress address) => address.AddressFamily == AddressFamily.InterNetwork;
}

/// <summary>
/// The host PathMtuProbe sends its don't-fragment pings to: the Nordevio API's address, else the public resolver.
/// </summary>
public static class PingTargetResolver
{
    public static async Task<IPAddress> GetTargetAsync(CancellationToken ct)
    {
        try
        {
            return (await Dns.GetHostAddressesAsync(ApiClient2.BaseAddress.Host, ct)).First(a => a.AddressFamily == AddressFamily.InterNetwork);
        }
        catch (Exception e) when (e is SocketException or InvalidOperationException)
        {
            return IPAddress.Parse(StringTable.TextAt11468());
        }
    }
}
