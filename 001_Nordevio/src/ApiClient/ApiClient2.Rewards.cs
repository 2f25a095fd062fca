using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using App.Models;
using Resources;

namespace ApiClient;

public sealed partial class ApiClient2
{
  public Task CheckInAsync(string accessToken, CancellationToken ct) => SendRequest<JsonElement>(accessToken, StringTable.CheckinPath(), new { }, ct);

  public Task<ClaimResult> ClaimRewardAsync(string accessToken, string questKey, string periodStart, CancellationToken ct = default) =>
    SendRequest<ClaimResult>(accessToken, StringTable.QuestClaimPath(), new { questKey, periodStart }, ct);

  public Task<ClaimResult> ClaimRewardsAsync(string accessToken, CancellationToken ct = default) => SendRequest<ClaimResult>(accessToken, StringTable.ClaimAllPath(), new { }, ct);

  public Task<ClaimResult> ClaimDailyAsync(string accessToken, CancellationToken ct = default) => SendRequest<ClaimResult>(accessToken, StringTable.DailyClaimPath(), new { }, ct);

  public Task<ClaimResult> ClaimAchievementAsync(string accessToken, string key, CancellationToken ct = default) =>
    SendRequest<ClaimResult>(accessToken, StringTable.AchievementClaimPath(), new { key }, ct);

  public Task<ClaimResult> ClaimCosmeticAsync(string accessToken, string key, CancellationToken ct = default) =>
    SendRequest<ClaimResult>(accessToken, StringTable.CosmeticClaimPath(), new { key }, ct);

  public Task<ClaimResult> PlayDailyComboAsync(string accessToken, CancellationToken ct = default) => SendRequest<ClaimResult>(accessToken, StringTable.ComboClaimPath(), new { }, ct);

  public Task SetFocusGameAsync(string accessToken, string? gameKey, CancellationToken ct = default) => SendRequest<JsonElement>(accessToken, StringTable.FocusGamePath(), new { gameKey }, ct);

  public Task<Redemption> PurchaseCatalogItemAsync(string accessToken, string itemId, string? recipientUsername, PurchaseOptions? options, CancellationToken ct = default) =>
    SendRequest<Redemption>(accessToken, StringTable.ShopPurchasePath(), new { itemId, recipientUsername, options }, ct);

  public Task<ClaimResult> PurchaseDailyChestAsync(string accessToken, string chestId, int priceCoins, CancellationToken ct = default) =>
    SendRequest<ClaimResult>(accessToken, StringTable.DailyChestPath(), new { chestId, priceCoins }, ct);

  public Task<ClaimResult> PurchaseWeeklyChestAsync(string accessToken, CancellationToken ct = default) => SendRequest<ClaimResult>(accessToken, StringTable.WeeklyChestPath(), new { }, ct);

  public Task EquipItemAsync(string accessToken, string? itemId, CancellationToken ct) => SendRequest<JsonElement>(accessToken, StringTable.EquipPath(), new { itemId }, ct);
}
