namespace Tunnel;

public sealed class WireGuardStatus
{
    public bool Found { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
}

public sealed class AnalyzerTarget
{
    public bool Found { get; set; }
    public long BytesReceived { get; set; }
    public long BytesSent { get; set; }
    public DateTime TimestampUtc { get; set; }
}
