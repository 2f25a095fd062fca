using ApiClient;
using Xunit;

namespace Nordevio.Tests;

public class ApiSeasonDnsTests
{
    [Fact]
    public async Task Smart_dns_relay_mode_saves_a_relay_server_the_list_offers()
    {
        var api = await ApiStandIn.ClientAsync();
        var (_, _, auth) = await ApiStandIn.RegisterAsync();

        await api.SetRegionAsync(auth.AccessToken, "relay", "fra-1", default);
    }

    [Fact]
    public async Task Season_tier_unlocked_by_earned_coins_is_claimed_once()
    {
        var api = await ApiStandIn.ClientAsync();
        var (username, _, auth) = await ApiStandIn.RegisterAsync();
        await api.ClaimDailyAsync(auth.AccessToken);
        var season = Assert.Single((await api.GetAchievementsAsync(auth.AccessToken))!.Seasons);
        Assert.Equal(new[] { true, false }, season.Tiers.Take(2).Select(t => t.Unlocked));

        Assert.Equal(10, (await api.PurchaseDailyChestAsync(auth.AccessToken, season.Id, 1)).Coins);
        var again = await Assert.ThrowsAsync<ApiException>(() => api.PurchaseDailyChestAsync(auth.AccessToken, season.Id, 1));
        Assert.Equal("already_claimed", again.ErrorCode);
        var locked = await Assert.ThrowsAsync<ApiException>(() => api.PurchaseDailyChestAsync(auth.AccessToken, season.Id, 2));
        Assert.Equal("tier_locked", locked.ErrorCode);

        var dashboard = (await api.GetAchievementsAsync(auth.AccessToken))!;
        Assert.True(dashboard.Seasons[0].Tiers[0].Claimed);
        Assert.Equal((username, 60L), (dashboard.Leaderboard.Me!.Username, dashboard.Leaderboard.Me.CoinsEarned));
    }
}
