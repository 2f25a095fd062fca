using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Tunnel;

public sealed class AdapterCounters
{
    public bool PhysicalAdapterFound { get; set; }
    public long? GatewayRttMs { get; set; }
    public string AdapterType { get; set; } = string.Empty;
    public long PhysicalLinkMbps { get; set; }
    public long ReceiveErrors { get; set; }
    public long SendErrors { get; set; }
    public long ReceiveDiscards { get; set; }
    public long SendDiscards { get; set; }
    public double NordevioCpuPercent { get; set; }
    public double NordevioMemoryMb { get; set; }
    public int NordevioThreadCount { get; set; }
}

/// <summary>The physical network adapter under the tunnel (its link speed, error and discard counts, the round trip to
/// its gateway) and the client's own processor, memory and thread use.</summary>
public static class AdapterMonitor
{
    private static (DateTime At, TimeSpan Cpu)? _lastCpu;

    public static async Task<AdapterCounters> ReadCountersAsync(CancellationToken cancellationToken)
    {
        var counters = ReadOwnProcess();
        var adapter = NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up
                && n.NetworkInterfaceType is NetworkInterfaceType.Ethernet or NetworkInterfaceType.GigabitEthernet or NetworkInterfaceType.Wireless80211)
            .Select(n => (Interface: n, Gateway: n.GetIPProperties().GatewayAddresses.Select(g => g.Address)
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !a.Equals(IPAddress.Any))))
            .FirstOrDefault(n => n.Gateway != null);
        if (adapter.Gateway == null)
        {
            return counters;
        }

        IPInterfaceStatistics stats = adapter.Interface.GetIPStatistics();
        counters.PhysicalAdapterFound = true;
        counters.AdapterType = adapter.Interface.NetworkInterfaceType.ToString();
        counters.PhysicalLinkMbps = Math.Max(0L, adapter.Interface.Speed) / 1_000_000;
        counters.ReceiveErrors = stats.IncomingPacketsWithErrors;
        counters.SendErrors = stats.OutgoingPacketsWithErrors;
        counters.ReceiveDiscards = stats.IncomingPacketsDiscarded;
        counters.SendDiscards = stats.OutgoingPacketsDiscarded;
        using var ping = new Ping();
        PingReply reply = await ping.SendPingAsync(adapter.Gateway, TimeSpan.FromSeconds(1), cancellationToken: cancellationToken);
        counters.GatewayRttMs = reply.Status == IPStatus.Success ? reply.RoundtripTime : null;
        return counters;
    }

    private static AdapterCounters ReadOwnProcess()
    {
        using var process = Process.GetCurrentProcess();
        var now = DateTime.UtcNow;
        var cpu = process.TotalProcessorTime;
        var last = _lastCpu;
        _lastCpu = (now, cpu);
        double elapsedMs = last is { } l ? (now - l.At).TotalMilliseconds : 0;
        return new AdapterCounters
        {
            NordevioCpuPercent = elapsedMs > 0 ? (cpu - last!.Value.Cpu).TotalMilliseconds / elapsedMs / Environment.ProcessorCount * 100 : 0,
            NordevioMemoryMb = process.WorkingSet64 / 1048576d,
            NordevioThreadCount = process.Threads.Count
        };
    }
}
