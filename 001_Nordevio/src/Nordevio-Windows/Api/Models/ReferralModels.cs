/*
 * Referral summary read from JSON: a code, a link, counters and day totals, each keeping its
 * default when its key is absent.
 */
using System.Text.Json.Serialization;

namespace ApiModels;

public sealed class ReferralInfo
{
    [JsonPropertyName("code")]
    public string Code { get; set; } = string.Empty;

    [JsonPropertyName("link")]
    public string Link { get; set; } = string.Empty;

    /// <summary>
    /// Stays 7 when the reply omits rewardDays; the other counters fall back to 0.
    /// </summary>
    [JsonPropertyName("rewardDays")]
    public int RewardDays { get; set; } = 7;

    [JsonPropertyName("registeredCount")]
    public int RegisteredCount { get; set; }

    [JsonPropertyName("rewardedCount")]
    public int RewardedCount { get; set; }

    [JsonPropertyName("pendingCount")]
    public int PendingCount { get; set; }

    [JsonPropertyName("earnedDays")]
    public int EarnedDays { get; set; }
}
