namespace Tunnel;

public sealed class ProbeResult
{
    public bool Success { get; set; }
    public bool WireSockUnavailable { get; set; }
    public long? LatencyMs { get; set; }
    public double? JitterMs { get; set; }
    public double PacketLossPercent { get; set; }
    public int SuccessfulSamples { get; set; }
    public int TotalSamples { get; set; }
    public string Message { get; set; } = string.Empty;
    public string Diagnostics { get; set; } = string.Empty;
}
