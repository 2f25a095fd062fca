using System;

namespace App.Multimedia
{
    public sealed record ProbeRecord(
        DateTimeOffset Timestamp,
        double? LatencyMs,
        double? JitterMs,
        double? PacketLossPercent,
        bool TunnelHealthy);

    public sealed record LatencyRecord(
        DateTimeOffset Timestamp,
        long? TunnelRttMs,
        long? EntryRttMs,
        bool GatewayBad,
        long? EntryUdpRttMs);

    public sealed record SessionReport(
        DateTimeOffset StartedAt,
        DateTimeOffset CompletedAt,
        TimeSpan Duration,
        double? AverageLatencyMs,
        double? MinimumLatencyMs,
        double? MaximumLatencyMs,
        double? AverageJitterMs,
        double? PacketLossPercent,
        int PingSpikeCount,
        int DisconnectCount,
        int StabilityScore,
        int NordevioScore,
        string Rating,
        DiagnosisInfo? Diagnosis);

    public sealed record DiagnosisInfo(
        bool IsUnstable,
        string Cause,
        int TotalProbes,
        int LocalBad,
        int InternetBad,
        int InfraBad,
        double? TunnelLossPercent,
        double? EntryLossPercent,
        double? EntryAverageMs,
        string[] ReasonCodes,
        int LossBursts,
        int LongestLossRunSeconds,
        int[][]? Timeline,
        double? EntryUdpLossPercent,
        double? EntryUdpAverageMs,
        double? GatewayAverageMs,
        double? GatewaySlowPercent)
    {
        public bool ShowToUser => IsUnstable;
    }
}
