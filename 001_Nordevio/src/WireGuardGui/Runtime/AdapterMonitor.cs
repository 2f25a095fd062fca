using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Tunnel;

public sealed class AdapterCounters
{
    public bool PhysicalAdapterFound { get; set; }
    public long? GatewayRttMs { get; set; }
}

/// <summary>The physical network adapter under the tunnel and the round trip to its gateway.</summary>
public static class AdapterMonitor
{
    public static async Task<AdapterCounters> ReadCountersAsync(CancellationToken cancellationToken)
    {
        IPAddress? gateway = NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up
                && n.NetworkInterfaceType is NetworkInterfaceType.Ethernet or NetworkInterfaceType.GigabitEthernet or NetworkInterfaceType.Wireless80211)
            .SelectMany(n => n.GetIPProperties().GatewayAddresses)
            .Select(g => g.Address)
            .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !a.Equals(IPAddress.Any));
        if (gateway == null)
        {
            return new AdapterCounters();
        }

        using var ping = new Ping();
        PingReply reply = await ping.SendPingAsync(gateway, TimeSpan.FromSeconds(1), cancellationToken: cancellationToken);
        return new AdapterCounters
        {
            PhysicalAdapterFound = true,
            GatewayRttMs = reply.Status == IPStatus.Success ? reply.RoundtripTime : null
        };
    }
}
