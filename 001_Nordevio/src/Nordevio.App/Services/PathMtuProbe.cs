/*
 * Binary-searches ICMP echo payload sizes with don't-fragment set against a resolved target,
 * returning the largest replied size plus 28 header bytes, kept within 1280 and the upper bound.
 */
using System.Net.NetworkInformation;
using App.Multimedia;

namespace ApiClient;

public static class PathMtuProbe
{
    public static async Task<int> FindPathMtuAsync(int requestedMtu, CancellationToken cancellationToken = default)
    {
        var initialMtu = requestedMtu <= 0 ? 1400 : requestedMtu;
        var upperMtu = Math.Clamp(initialMtu, 1280, 1500);
        var low = 1252;
        // 28 covers the IPv4 and ICMP headers, so payload 1252 means MTU 1280; a 1400 request
        // gives high 1372 and a first probe of 1312.
        var high = Math.Max(low, upperMtu - 28);
        // If no probe succeeds, this yields 1280.
        var bestPayload = low;
        var target = await PingTargetResolver.GetTargetAsync(cancellationToken);
        using var ping = new Ping();
        while (low <= high)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var payloadSize = (low + high) / 2;
            try
            {
                var buffer = new byte[payloadSize];
                var reply = await ping.SendPingAsync(target, 900, buffer, new PingOptions(64, dontFragment: true));
                if (reply.Status == IPStatus.Success)
                {
                    bestPayload = payloadSize;
                    low = payloadSize + 1;
                }
                else
                {
                    high = payloadSize - 1;
                }
            }
            catch
            {
                high = payloadSize - 1;
            }
        }

        return Math.Clamp(bestPayload + 28, 1280, upperMtu);
    }
}
