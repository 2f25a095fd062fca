/*
 * Access state, plan and usage read from JSON, with AccessStatus deriving VPN use from two fields.
 * Nullable limits and dates stay null when their key is absent, which is distinct from a zero
 * value.
 */
using System.Text.Json.Serialization;

namespace ApiModels;

public sealed class AccessStatus
{
    [JsonPropertyName("active")]
    public bool Active { get; set; }

    [JsonPropertyName("expiresAt")]
    public DateTimeOffset? ExpiresAt { get; set; }

    [JsonPropertyName("remainingSeconds")]
    public long RemainingSeconds { get; set; }

    [JsonPropertyName("canConnect")]
    public bool? CanConnect { get; set; }

    [JsonPropertyName("plan")]
    public PlanInfo? Plan { get; set; }

    [JsonPropertyName("allowed")]
    public bool Allowed { get; set; }

    [JsonPropertyName("reason")]
    public string? Reason { get; set; }

    /// <summary>
    /// True when Active, or when CanConnect is exactly true; null counts as false. Active false
    /// with CanConnect null gives false, with CanConnect true gives true. Allowed and Reason play
    /// no part.
    /// </summary>
    [JsonIgnore]
    public bool CanUseVpn => Active || CanConnect == true;
}

public sealed class PlanInfo
{
    [JsonPropertyName("code")]
    public string Code { get; set; } = string.Empty;

    [JsonPropertyName("title")]
    public string Title { get; set; } = string.Empty;

    [JsonPropertyName("isFree")]
    public bool IsFree { get; set; }

    /// <summary>
    /// Defaults to true, so a plan without downloadEnabled in the reply reads as enabled.
    /// </summary>
    [JsonPropertyName("downloadEnabled")]
    public bool DownloadEnabled { get; set; } = true;

    [JsonPropertyName("deviceLimitPerPlatform")]
    public int? DeviceLimitPerPlatform { get; set; }

    [JsonPropertyName("trafficLimitBytes")]
    public long? TrafficLimitBytes { get; set; }

    [JsonPropertyName("gamesLimitBytes")]
    public long? GamesLimitBytes { get; set; }

    [JsonPropertyName("appsLimitBytes")]
    public long? AppsLimitBytes { get; set; }

    [JsonPropertyName("usage")]
    public UsageStats? Usage { get; set; }
}

public sealed class UsageStats
{
    [JsonPropertyName("gamesBytes")]
    public long GamesBytes { get; set; }

    [JsonPropertyName("appsBytes")]
    public long AppsBytes { get; set; }

    [JsonPropertyName("downloadBytes")]
    public long DownloadBytes { get; set; }

    /// <summary>
    /// Null when the reply has no periodEnd; the byte counters above default to 0.
    /// </summary>
    [JsonPropertyName("periodEnd")]
    public DateTimeOffset? PeriodEnd { get; set; }
}
