namespace App.Multimedia;

/// <summary>
/// Ping statistics of one diagnostic probe.
/// </summary>
public sealed record ApiResult(long? AverageMs, double PacketLossPercent, int SuccessCount);

/// <summary>
/// One hop of an MTR run.
/// </summary>
public sealed record HopStat;

/// <summary>
/// The active network adapter as the analyzer shows it; "-" where a value is unknown.
/// </summary>
public sealed record AdapterInfo(string AdapterName, string LocalAddress, string Gateway, string DnsServers);

/// <summary>
/// Round-trip statistics of one scanner target.
/// </summary>
public sealed record LinkStats(long? AverageMs, double PacketLossPercent, double JitterMs);

/// <summary>
/// The network scanner's report.
/// </summary>
public sealed record ScanResult(
    DateTime CreatedAt,
    AdapterInfo Network,
    LinkStats Internet,
    LinkStats Gateway,
    double DnsLookupMs,
    int? RecommendedMtu,
    string PublicIp,
    IReadOnlyList<string> Checks);
