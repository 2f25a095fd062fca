using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using ApiClient;
using Microsoft.Diagnostics.Tracing.Parsers;
using Microsoft.Diagnostics.Tracing.Session;
using Resources;

namespace App.Multimedia;

/// <summary>
/// Per-app traffic of the routed games and apps while connected: the kernel's TCP/UDP send and receive events (ETW,
/// needs the elevated process) are summed per process name, counting only remote addresses inside the tunnel's allowed IPs.
/// </summary>
public sealed class AnalyzerHistory : IDisposable
{
    private readonly HashSet<string> tracked;
    private readonly IPNetwork[] allowed;
    private readonly ConcurrentDictionary<string, (long Received, long Sent)> totals = new(StringComparer.OrdinalIgnoreCase);
    private readonly ConcurrentDictionary<int, string> namesById = new();
    private readonly TraceEventSession session;

    private AnalyzerHistory(IEnumerable<string> processNames, string? allowedIps)
    {
        tracked = new HashSet<string>(processNames.Select(ExeName), StringComparer.OrdinalIgnoreCase);
        allowed = (allowedIps ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(range => IPNetwork.TryParse(range, out var network) ? network : (IPNetwork?)null).OfType<IPNetwork>().ToArray();
        session = new TraceEventSession("Nordevio-Traffic-" + Environment.ProcessId) { StopOnDispose = true };
        session.EnableKernelProvider(KernelTraceEventParser.Keywords.NetworkTCPIP);
        var kernel = session.Source.Kernel;
        kernel.TcpIpRecv += e => Add(e.ProcessID, e.saddr, e.size, 0);
        kernel.TcpIpSend += e => Add(e.ProcessID, e.daddr, 0, e.size);
        kernel.UdpIpRecv += e => Add(e.ProcessID, e.saddr, e.size, 0);
        kernel.UdpIpSend += e => Add(e.ProcessID, e.daddr, 0, e.size);
        kernel.TcpIpRecvIPV6 += e => Add(e.ProcessID, e.saddr, e.size, 0);
        kernel.TcpIpSendIPV6 += e => Add(e.ProcessID, e.daddr, 0, e.size);
        kernel.UdpIpRecvIPV6 += e => Add(e.ProcessID, e.saddr, e.size, 0);
        kernel.UdpIpSendIPV6 += e => Add(e.ProcessID, e.daddr, 0, e.size);
        Task.Run(() => session.Source.Process());
    }

    /// <summary>Starts counting; null where the kernel trace cannot be had (not elevated, not Windows).</summary>
    public static AnalyzerHistory? Create(IEnumerable<string> processNames, string? allowedIps)
    {
        try
        {
            return new AnalyzerHistory(processNames, allowedIps);
        }
        catch (Exception ex)
        {
            FileLogger.LogEventWarning(StringTable.LoadCachedString728(), "traffic.trace_unavailable", ex);
            return null;
        }
    }

    /// <summary>Bytes received and sent since the start by the processes of <paramref name="processNames"/>.</summary>
    public (long Received, long Sent) GetBytes(IEnumerable<string> processNames)
    {
        long received = 0, sent = 0;
        foreach (var name in processNames.Select(ExeName).Distinct(StringComparer.OrdinalIgnoreCase))
        {
            if (totals.TryGetValue(name, out var total))
            {
                received += total.Received;
                sent += total.Sent;
            }
        }
        return (received, sent);
    }

    public void Dispose() => session.Dispose();

    private void Add(int processId, IPAddress remote, int received, int sent)
    {
        if (allowed.Length > 0 && !allowed.Any(network => network.Contains(remote)))
            return;
        var name = namesById.GetOrAdd(processId, NameOf);
        if (tracked.Contains(name))
            totals.AddOrUpdate(name, (received, sent), (_, total) => (total.Received + received, total.Sent + sent));
    }

    private static string NameOf(int processId)
    {
        try
        {
            using var process = Process.GetProcessById(processId);
            return ExeName(process.ProcessName);
        }
        catch (ArgumentException)
        {
            return string.Empty;
        }
    }

    private static string ExeName(string name) =>
        name.Trim().EndsWith(StringTable.aXC(), StringComparison.OrdinalIgnoreCase) ? name.Trim() : name.Trim() + StringTable.aXC();
}
