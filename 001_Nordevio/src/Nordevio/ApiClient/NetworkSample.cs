/*
 * An immutable record of one status measurement, which HealthLog analyzes and writes as one CSV
 * row; a null round-trip time counts as a missed probe.
 */
namespace ApiClient;

public sealed record NetworkSample(
    DateTimeOffset Timestamp,
    double DisplayPingMs,
    long? TunnelProbeRttMs,
    string? TunnelProbeState,
    int TunnelProbeFailureStreak,
    long? EntryProbeRttMs,
    long? GatewayRttMs,
    double LossPercent,
    double JitterMs,
    double DownloadMbps,
    double UploadMbps,
    bool TunnelAdapterFound,
    bool PhysicalAdapterFound,
    long PhysicalLinkMbps,
    long PhysicalReceiveErrors,
    long PhysicalSendErrors,
    long PhysicalReceiveDiscards,
    long PhysicalSendDiscards,
    double NordevioCpuPercent,
    double NordevioMemoryMb,
    int NordevioThreadCount);
