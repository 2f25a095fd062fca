using System.Text.Json;
using System.Text.Json.Serialization;

namespace App.Models;

public sealed class AchievementSet
{
    [JsonPropertyName("clock")]
    public RewardClock Clock { get; set; } = new();

    [JsonPropertyName("wallet")]
    public Wallet Wallet { get; set; } = new();

    [JsonPropertyName("daily")]
    public DailyReward Daily { get; set; } = new();

    [JsonPropertyName("streak")]
    public int Streak { get; set; }

    [JsonPropertyName("dailyCombo")]
    public DailyComboState DailyCombo { get; set; } = new();

    [JsonPropertyName("weeklyChest")]
    public WeeklyChestState WeeklyChest { get; set; } = new();

    [JsonPropertyName("quests")]
    public List<Quest> Quests { get; set; } = new();

    [JsonPropertyName("missions")]
    public List<Quest> Missions { get; set; } = new();

    [JsonPropertyName("achievements")]
    public List<Achievement> Achievements { get; set; } = new();

    [JsonPropertyName("seasons")]
    public List<ItemRecord> Seasons { get; set; } = new();

    [JsonPropertyName("insights")]
    public PeriodSummaries Insights { get; set; } = new();

    [JsonPropertyName("leaderboard")]
    public Leaderboard Leaderboard { get; set; } = new();

    [JsonPropertyName("cosmetics")]
    public List<CosmeticItem> Cosmetics { get; set; } = new();

    [JsonPropertyName("inventory")]
    public List<InventoryItem> Inventory { get; set; } = new();

    [JsonPropertyName("shop")]
    public List<ShopItem> Shop { get; set; } = new();

    [JsonPropertyName("campaigns")]
    public CampaignGroups Campaigns { get; set; } = new();

    [JsonPropertyName("earnSources")]
    public List<EarnSource> EarnSources { get; set; } = new();

    [JsonPropertyName("activity")]
    public List<ActivityEntry> Activity { get; set; } = new();

    [JsonPropertyName("transactions")]
    public List<MetricSource> Transactions { get; set; } = new();

    [JsonPropertyName("redemptions")]
    public List<Redemption> Redemptions { get; set; } = new();

    [JsonPropertyName("gameAccounts")]
    public List<LinkedAccount>? GameAccounts { get; set; }

    [JsonPropertyName("wowCharacters")]
    public List<WowCharacter>? WowCharacters { get; set; }

    [JsonPropertyName("focusGame")]
    public FocusGame? FocusGame { get; set; }

    [JsonPropertyName("badges")]
    public List<BadgeRecord> Badges { get; set; } = new();
}

public sealed class RewardClock
{
    [JsonPropertyName("serverNow")]
    public DateTimeOffset ServerNow { get; set; }

    [JsonPropertyName("timezone")]
    public string Timezone { get; set; } = string.Empty;

    [JsonPropertyName("resetHour")]
    public int ResetHour { get; set; }

    [JsonPropertyName("nextDailyResetAt")]
    public DateTimeOffset NextDailyResetAt { get; set; }

    [JsonPropertyName("nextWeeklyResetAt")]
    public DateTimeOffset NextWeeklyResetAt { get; set; }
}

public sealed class DailyReward
{
    [JsonPropertyName("canClaim")]
    public bool CanClaim { get; set; }

    [JsonPropertyName("amount")]
    public int Amount { get; set; }
}

public sealed class DailyComboState
{
    [JsonPropertyName("completed")]
    public int Completed { get; set; }

    [JsonPropertyName("required")]
    public int Required { get; set; }

    [JsonPropertyName("rewardCoins")]
    public int RewardCoins { get; set; }

    [JsonPropertyName("ready")]
    public bool Ready { get; set; }

    [JsonPropertyName("claimed")]
    public bool Claimed { get; set; }
}

public sealed class WeeklyChestState
{
    [JsonPropertyName("completed")]
    public int Completed { get; set; }

    [JsonPropertyName("required")]
    public int Required { get; set; }

    [JsonPropertyName("rewardCoins")]
    public int RewardCoins { get; set; }

    [JsonPropertyName("ready")]
    public bool Ready { get; set; }

    [JsonPropertyName("claimed")]
    public bool Claimed { get; set; }
}

public sealed class Quest
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    [JsonPropertyName("key")]
    public string Key { get; set; } = string.Empty;

    [JsonPropertyName("title")]
    public string Title { get; set; } = string.Empty;

    [JsonPropertyName("titleEn")]
    public string TitleEn { get; set; } = string.Empty;

    [JsonPropertyName("description")]
    public string Description { get; set; } = string.Empty;

    [JsonPropertyName("descriptionEn")]
    public string DescriptionEn { get; set; } = string.Empty;

    [JsonPropertyName("period")]
    public string? Period { get; set; }

    [JsonPropertyName("periodStart")]
    public string PeriodStart { get; set; } = string.Empty;

    [JsonPropertyName("metric")]
    public string? Metric { get; set; }

    [JsonPropertyName("provider")]
    public string? Provider { get; set; }

    [JsonPropertyName("gameKey")]
    public string? GameKey { get; set; }

    [JsonPropertyName("metadata")]
    public Dictionary<string, JsonElement>? Metadata { get; set; }

    [JsonPropertyName("progress")]
    public int Progress { get; set; }

    [JsonPropertyName("target")]
    public int Target { get; set; }

    [JsonPropertyName("reward")]
    public int Reward { get; set; }

    [JsonPropertyName("ruleMode")]
    public string RuleMode { get; set; } = string.Empty;

    [JsonPropertyName("requiredRuleCount")]
    public int RequiredRuleCount { get; set; }

    [JsonPropertyName("rules")]
    public List<MetricProgress> Rules { get; set; } = new();

    [JsonPropertyName("completed")]
    public bool Completed { get; set; }

    [JsonPropertyName("ready")]
    public bool Ready { get; set; }

    [JsonPropertyName("claimed")]
    public bool Claimed { get; set; }
}

public sealed class MetricProgress
{
    [JsonPropertyName("metric")]
    public string? Metric { get; set; }

    [JsonPropertyName("gameKey")]
    public string? GameKey { get; set; }

    [JsonPropertyName("operator")]
    public string? Operator { get; set; }

    [JsonPropertyName("target")]
    public int Target { get; set; }

    [JsonPropertyName("displayProgress")]
    public int DisplayProgress { get; set; }

    [JsonPropertyName("completed")]
    public bool Completed { get; set; }
}

public sealed class Achievement
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    [JsonPropertyName("key")]
    public string Key { get; set; } = string.Empty;

    [JsonPropertyName("title")]
    public string Title { get; set; } = string.Empty;

    [JsonPropertyName("titleEn")]
    public string TitleEn { get; set; } = string.Empty;

    [JsonPropertyName("description")]
    public string Description { get; set; } = string.Empty;

    [JsonPropertyName("descriptionEn")]
    public string DescriptionEn { get; set; } = string.Empty;

    [JsonPropertyName("metric")]
    public string? Metric { get; set; }

    [JsonPropertyName("completed")]
    public bool Completed { get; set; }

    [JsonPropertyName("unlocked")]
    public bool Unlocked { get; set; }

    [JsonPropertyName("ready")]
    public bool Ready { get; set; }

    [JsonPropertyName("claimed")]
    public bool Claimed { get; set; }
}

public sealed class ItemRecord
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    [JsonPropertyName("title")]
    public string Title { get; set; } = string.Empty;

    [JsonPropertyName("titleEn")]
    public string TitleEn { get; set; } = string.Empty;

    [JsonPropertyName("coinsEarned")]
    public long CoinsEarned { get; set; }

    [JsonPropertyName("currentTier")]
    public int CurrentTier { get; set; }

    [JsonPropertyName("nextTierCoins")]
    public int NextTierCoins { get; set; }

    [JsonPropertyName("tiers")]
    public List<RecordItem> Tiers { get; set; } = new();
}

public sealed class RecordItem
{
    [JsonPropertyName("tier")]
    public int Tier { get; set; }

    [JsonPropertyName("coinsRequired")]
    public int CoinsRequired { get; set; }

    [JsonPropertyName("unlocked")]
    public bool Unlocked { get; set; }

    [JsonPropertyName("claimed")]
    public bool Claimed { get; set; }
}

public sealed class PeriodSummaries
{
    [JsonPropertyName("week")]
    public PeriodSummary Week { get; set; } = new();

    [JsonPropertyName("month")]
    public PeriodSummary Month { get; set; } = new();
}

public sealed class PeriodSummary
{
    [JsonPropertyName("connectionMinutes")]
    public int ConnectionMinutes { get; set; }

    [JsonPropertyName("questsClaimed")]
    public int QuestsClaimed { get; set; }

    [JsonPropertyName("coinsEarned")]
    public int CoinsEarned { get; set; }

    [JsonPropertyName("coinsSpent")]
    public int CoinsSpent { get; set; }

    [JsonPropertyName("activeDays")]
    public int ActiveDays { get; set; }
}

public sealed class Leaderboard
{
    [JsonPropertyName("entries")]
    public List<LeaderboardEntry> Entries { get; set; } = new();

    [JsonPropertyName("me")]
    public LeaderboardEntry? Me { get; set; }
}

public sealed class LeaderboardEntry
{
    [JsonPropertyName("rank")]
    public int Rank { get; set; }

    [JsonPropertyName("username")]
    public string Username { get; set; } = string.Empty;

    [JsonPropertyName("coinsEarned")]
    public long CoinsEarned { get; set; }

    [JsonPropertyName("isMe")]
    public bool IsMe { get; set; }
}

public sealed class CampaignGroups
{
    [JsonPropertyName("events")]
    public List<Campaign> Events { get; set; } = new();

    [JsonPropertyName("seasons")]
    public List<Campaign> Seasons { get; set; } = new();
}

public sealed class Campaign
{
    [JsonPropertyName("title")]
    public string Title { get; set; } = string.Empty;

    [JsonPropertyName("titleEn")]
    public string TitleEn { get; set; } = string.Empty;

    [JsonPropertyName("endsAt")]
    public DateTimeOffset EndsAt { get; set; }
}

public sealed class EarnSource
{
    [JsonPropertyName("key")]
    public string Key { get; set; } = string.Empty;

    [JsonPropertyName("title")]
    public string Title { get; set; } = string.Empty;

    [JsonPropertyName("titleEn")]
    public string TitleEn { get; set; } = string.Empty;

    [JsonPropertyName("description")]
    public string Description { get; set; } = string.Empty;

    [JsonPropertyName("descriptionEn")]
    public string DescriptionEn { get; set; } = string.Empty;

    [JsonPropertyName("coins")]
    public int Coins { get; set; }

    [JsonPropertyName("unit")]
    public string Unit { get; set; } = string.Empty;
}

public sealed class ActivityEntry
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("kind")]
    public string Kind { get; set; } = string.Empty;

    [JsonPropertyName("description")]
    public string Description { get; set; } = string.Empty;

    [JsonPropertyName("amount")]
    public int Amount { get; set; }

    [JsonPropertyName("source")]
    public string Source { get; set; } = string.Empty;

    [JsonPropertyName("note")]
    public string? Note { get; set; }

    [JsonPropertyName("createdAt")]
    public DateTimeOffset CreatedAt { get; set; }
}

public sealed class MetricSource
{
    [JsonPropertyName("id")]
    public int? Id { get; set; }

    [JsonPropertyName("amount")]
    public int Amount { get; set; }

    [JsonPropertyName("source")]
    public string Source { get; set; } = string.Empty;

    [JsonPropertyName("note")]
    public string? Note { get; set; }

    [JsonPropertyName("createdAt")]
    public DateTimeOffset CreatedAt { get; set; }
}

public sealed class BadgeRecord
{
    [JsonPropertyName("badgeKey")]
    public string? BadgeKey { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("acquiredAt")]
    public DateTimeOffset AcquiredAt { get; set; }
}

public sealed class FocusGame
{
    [JsonPropertyName("options")]
    public List<GameOption> Options { get; set; } = new();

    [JsonPropertyName("canChange")]
    public bool CanChange { get; set; }

    [JsonPropertyName("reason")]
    public string? Reason { get; set; }
}

public sealed class GameOption
{
    [JsonPropertyName("key")]
    public string? Key { get; set; }

    [JsonPropertyName("label")]
    public string Label { get; set; } = string.Empty;
}

public sealed class ClaimResult
{
    [JsonPropertyName("coins")]
    public int Coins { get; set; }

    [JsonPropertyName("totalClaims")]
    public int TotalClaims { get; set; }
}
