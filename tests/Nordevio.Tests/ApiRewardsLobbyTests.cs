using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Cryptography;
using ApiClient;
using Xunit;

namespace Nordevio.Tests;

public class ApiRewardsLobbyTests
{
    static string NewPublicKey() => Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));

    [Fact]
    public async Task Daily_reward_is_claimed_once_and_refused_the_second_time()
    {
        var api = await ApiStandIn.ClientAsync();
        var (_, _, auth) = await ApiStandIn.RegisterAsync();

        var claim = await api.ClaimDailyAsync(auth.AccessToken);
        Assert.Equal(50, claim.Coins);
        var again = await Assert.ThrowsAsync<ApiException>(() => api.ClaimDailyAsync(auth.AccessToken));
        Assert.Equal(409, again.StatusCode);
        var dashboard = await api.GetAchievementsAsync(auth.AccessToken);
        Assert.Equal(50, dashboard!.Wallet.Balance);
        Assert.False(dashboard.Daily.CanClaim);

        var all = await api.ClaimRewardsAsync(auth.AccessToken);
        Assert.Equal((20 + 25 + 10, 3), (all.Coins, all.TotalClaims));
        dashboard = await api.GetAchievementsAsync(auth.AccessToken);
        Assert.True(dashboard!.DailyCombo.Claimed && dashboard.Seasons[0].Tiers[0].Claimed);
        Assert.Equal(0, (await api.ClaimRewardsAsync(auth.AccessToken)).TotalClaims);
    }

    [Fact]
    public async Task Shop_item_is_bought_with_coins_and_refused_without_enough()
    {
        var api = await ApiStandIn.ClientAsync();
        var (_, _, auth) = await ApiStandIn.RegisterAsync();
        await api.ClaimDailyAsync(auth.AccessToken);

        var bought = await api.PurchaseCatalogItemAsync(auth.AccessToken, "avatar-frame", null, null);
        Assert.Equal("delivered", bought.Status);
        var refused = await Assert.ThrowsAsync<ApiException>(() => api.PurchaseCatalogItemAsync(auth.AccessToken, "gift-card-5", null, null));
        Assert.Equal("insufficient_coins", refused.ErrorCode);
        Assert.Equal(10, (await api.GetAchievementsAsync(auth.AccessToken))!.Wallet.Balance);
    }

    [Fact]
    public async Task Riot_link_is_started_and_verified()
    {
        var api = await ApiStandIn.ClientAsync();
        var (_, _, auth) = await ApiStandIn.RegisterAsync();

        var challenge = await api.StartRiotLinkAsync(auth.AccessToken, "Player#EUW", default);
        Assert.Equal("Player#EUW", challenge.DisplayName);
        await api.VerifyRiotLinkAsync(auth.AccessToken, default);

        var accounts = await api.GetLinkedAccountsAsync(auth.AccessToken, default);
        Assert.Contains(accounts.Accounts, a => a.Provider == "riot" && a.DisplayName == "Player#EUW");
        var stale = await Assert.ThrowsAsync<ApiException>(() => api.VerifyRiotLinkAsync(auth.AccessToken, default));
        Assert.Equal("challenge_not_found", stale.ErrorCode);
    }

    [Fact]
    public async Task Lobby_is_created_and_joined_by_another_user_by_its_code()
    {
        var api = await ApiStandIn.ClientAsync();
        var (owner, _, ownerAuth) = await ApiStandIn.RegisterAsync();
        var (guest, _, guestAuth) = await ApiStandIn.RegisterAsync();

        var created = await api.CreateLobbyAsync(ownerAuth.AccessToken, NewPublicKey(), "valorant", 4, true, default);
        var joined = await api.JoinLobbyAsync(guestAuth.AccessToken, NewPublicKey(), created.Lobby.Code.ToLowerInvariant(), default);

        Assert.Equal(created.Lobby.Code, joined.Lobby.Code);
        Assert.Equal([owner, guest], joined.Lobby.Members.Select(m => m.Username));
        Assert.NotEqual(created.Config.Address, joined.Config.Address);
        Assert.Equal("edge.test", joined.Config.EndpointHost);
        Assert.Equal(created.Lobby.Code, (await api.GetCurrentLobby(guestAuth.AccessToken, default)).Code);
    }

    [Fact]
    public async Task Game_request_is_submitted_and_listed()
    {
        var api = await ApiStandIn.ClientAsync();
        var (_, _, auth) = await ApiStandIn.RegisterAsync();

        using var http = new HttpClient();
        using var request = new HttpRequestMessage(HttpMethod.Post, GameValidationServerContract.RequestGameApp) { Content = JsonContent.Create(new { type = "game", names = new[] { "Valorant.exe" } }) };
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", auth.AccessToken);
        (await http.SendAsync(request)).EnsureSuccessStatusCode();

        var listed = Assert.Single(await api.GetGameAppRequestsAsync(auth.AccessToken, default));
        Assert.True(listed.CreatedAt > DateTimeOffset.UtcNow.AddMinutes(-1));
        Assert.Equal(("game", "Valorant.exe"), (listed.Type, listed.Name));
    }

    [Fact]
    public async Task Wow_character_is_started_verified_refreshed_and_listed()
    {
        var api = await ApiStandIn.ClientAsync();
        var (_, _, auth) = await ApiStandIn.RegisterAsync();

        var refused = await Assert.ThrowsAsync<ApiException>(() => api.StartWowLinkAsync(auth.AccessToken, "mars", "Draenor", "Thrall", default));
        Assert.Equal("invalid_region", refused.ErrorCode);
        var started = await api.StartWowLinkAsync(auth.AccessToken, "eu", "Draenor", "Thrall", default);
        Assert.StartsWith("https://raider.io/characters/", started.ProfileUrl);
        var saved = await api.VerifyWowLinkAsync(auth.AccessToken, default);
        Assert.Equal(started.DisplayName, (await api.RefreshWowCharacterAsync(auth.AccessToken, saved.DisplayName, default)).DisplayName);

        Assert.Equal(saved.Id, Assert.Single((await api.GetAchievementsAsync(auth.AccessToken))!.WowCharacters!).Id);
        var stale = await Assert.ThrowsAsync<ApiException>(() => api.VerifyWowLinkAsync(auth.AccessToken, default));
        Assert.Equal("wow_challenge_expired", stale.ErrorCode);
    }

    [Fact]
    public async Task Main_game_is_chosen_then_locked_until_the_cooldown_ends()
    {
        var api = await ApiStandIn.ClientAsync();
        var (_, _, auth) = await ApiStandIn.RegisterAsync();
        Assert.True((await api.GetAchievementsAsync(auth.AccessToken))!.FocusGame!.CanChange);
        var unknown = await Assert.ThrowsAsync<ApiException>(() => api.SetFocusGameAsync(auth.AccessToken, "no-such-game"));
        Assert.Equal("game_not_found", unknown.ErrorCode);

        await api.SetFocusGameAsync(auth.AccessToken, "lol");
        var focus = (await api.GetAchievementsAsync(auth.AccessToken))!.FocusGame!;
        Assert.False(focus.CanChange);
        Assert.Equal("cooldown", focus.Reason);
    }
}
