using System.Text.Json.Serialization;

namespace ApiClient;

public sealed class HostGroup
{
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("hosts")]
    public List<string> Hosts { get; set; } = new();
}

public sealed class HostGroupResult
{
    public string Name { get; set; } = string.Empty;
    public List<HostStat> Hosts { get; } = new();
    public bool HasLoss => Hosts.Any(host => host.Lost > 0);
}

public sealed class HostStat
{
    public string Label { get; set; } = string.Empty;
    public int Sent { get; set; }
    public int Received { get; set; }
    public long TotalMs { get; set; }
    public long? MinMs { get; set; }
    public long? MaxMs { get; set; }
    public int Lost => Sent - Received;
    public long? AverageMs => Received > 0 ? TotalMs / Received : null;
}

public sealed class EndpointStat
{
    public string Label { get; set; } = string.Empty;
    public int Sent { get; set; }
    public int Received { get; set; }
    public long TotalMs { get; set; }
}

public sealed class CheckResult
{
    public bool Ok { get; set; }
    public string Detail { get; set; } = string.Empty;
}

public enum RouteProbeOutcome
{
    NoCandidates,
    Reachable,
    WireSockUnavailable,
    Unreachable,
    Failed
}
