using System;
using System.Collections.Generic;

namespace App.Multimedia;

/// <summary>
/// Immutable result envelope for any diagnostic tool execution.
/// </summary>
public sealed record ProbeResult2(
    string Tool,
    string Target,
    DateTimeOffset StartedAt,
    TimeSpan Duration,
    string Output,
    bool Success,
    ApiResult? PingStats = null,
    IReadOnlyList<long>? Samples = null,
    IReadOnlyList<HopStat>? MtrHops = null,
    int TcpPort = 0
);
