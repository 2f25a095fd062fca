namespace App.Multimedia;

/// <summary>
/// Ping statistics of one diagnostic probe.
/// </summary>
public sealed record ApiResult(long? AverageMs, double PacketLossPercent, int SuccessCount);

/// <summary>
/// One hop of an MTR run.
/// </summary>
public sealed record HopStat;
