using System.Collections.Concurrent;
using Resources;

namespace App.Multimedia;

/// <summary>
/// Picks the tunnel method of a route grant. For "auto" it is multipath, or duplicate (every packet over every path)
/// while an endpoint whose tunnel failed has not carried traffic again for ten minutes.
/// </summary>
public static class EndpointSelector
{
    private const long FailureMemoryMs = 600000L;
    private static readonly ConcurrentDictionary<string, long> FailedAt = new(StringComparer.OrdinalIgnoreCase);

    public static string PreferredMethod { get; set; } = StringTable.oy();

    /// <summary>Keepalive heartbeats on the paths of a route.</summary>
    public static bool PulseEnabled { get; set; } = true;

    public static void MarkFailed(string? endpoint)
    {
        if (!string.IsNullOrWhiteSpace(endpoint))
        {
            FailedAt[endpoint] = Environment.TickCount64;
        }
    }

    public static void MarkSucceeded(string? endpoint)
    {
        if (!string.IsNullOrWhiteSpace(endpoint))
        {
            FailedAt.TryRemove(endpoint, out _);
        }
    }

    public static string SelectMethod(string? method = null)
    {
        method = string.IsNullOrWhiteSpace(method) ? PreferredMethod : method;
        if (!string.Equals(method, StringTable.oy(), StringComparison.OrdinalIgnoreCase))
        {
            return method;
        }

        long now = Environment.TickCount64;
        return FailedAt.Values.Any(at => now - at < FailureMemoryMs) ? StringTable.BDT() : StringTable.BDs();
    }
}
