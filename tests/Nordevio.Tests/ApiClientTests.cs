using ApiClient;
using ApiModels;
using Xunit;

namespace Nordevio.Tests;

public class ApiClientTests
{
    [Fact]
    public async Task Server_is_reachable_and_the_update_info_is_read()
    {
        var api = await ApiStandIn.ClientAsync();

        Assert.True(await api.IsServerAvailableAsync(default));
        var update = await api.GetUpdateInfoAsync(default);
        Assert.Equal("2.0.0.0", update.LatestVersion);
        Assert.StartsWith("https://", update.UpdateUrl);
    }

    [Fact]
    public async Task Registered_user_signs_in_and_the_session_is_refreshed_with_the_refresh_token()
    {
        var api = await ApiStandIn.ClientAsync();
        var (username, password, _) = await ApiStandIn.RegisterAsync();

        var auth = await api.LoginAsync(username, password, default);
        Assert.Equal(username, auth.User.Username);
        var tokens = await api.RefreshTokenAsync(auth.RefreshToken, default);
        Assert.NotEqual(auth.AccessToken, tokens.AccessToken);
        Assert.NotNull(await api.GetReferralInfoAsync(tokens.AccessToken));

        var reused = await Assert.ThrowsAsync<ApiException>(() => api.RefreshTokenAsync(auth.RefreshToken, default));
        Assert.Equal(401, reused.StatusCode);
    }

    [Fact]
    public async Task Wrong_password_is_refused_with_the_error_the_window_shows()
    {
        var api = await ApiStandIn.ClientAsync();
        var (username, _, _) = await ApiStandIn.RegisterAsync();

        var refused = await Assert.ThrowsAsync<ApiException>(() => api.LoginAsync(username, "not-the-password", default));
        Assert.Equal(401, refused.StatusCode);
        Assert.Equal("invalid_credentials", refused.ErrorCode);
    }

    // RouteEntry and GameInfo carry WPF types (brushes, images), which cannot be loaded on Linux: the catalog is
    // read here through the server details and the per-game server scores the window shows beside the list.
    [Fact]
    public async Task Server_details_and_the_server_scores_of_a_game_are_read()
    {
        var api = await ApiStandIn.ClientAsync();
        var (_, _, auth) = await ApiStandIn.RegisterAsync();
        var token = (await api.GetConnectionTokenAsync(auth.AccessToken, default))!.Token;

        Assert.NotNull(await api.GetServerDetailsAsync("fra-1", "ist-1", auth.AccessToken));
        var missing = await Assert.ThrowsAsync<ApiException>(() => api.GetServerDetailsAsync("nowhere", null, auth.AccessToken));
        Assert.Equal("server_not_found", missing.ErrorCode);

        await api.SendTelemetryAsync(auth.AccessToken, new() { ["sessionId"] = "cs2", ["connectionId"] = "fra-1", ["averageMs"] = 30.0, ["jitterMs"] = 2.0, ["packetLossPercent"] = 0.0, ["serverSelectionHash"] = token }, default);
        var scores = await api.GetNetworkScoresAsync(auth.AccessToken, "cs2", token, default);
        var score = Assert.Single(scores.Servers, s => s.ServerId == "fra-1");
        Assert.True(score.NetworkSpecific);
        Assert.Equal(30.0, score.AverageLatencyMs);
        Assert.Equal("Local network", scores.Isp?.Name);
    }

    [Fact]
    public async Task Notifications_are_read()
    {
        var api = await ApiStandIn.ClientAsync();
        var (_, _, auth) = await ApiStandIn.RegisterAsync();

        var notifications = await api.GetNotificationsAsync(auth.AccessToken);
        Assert.NotEmpty(notifications!);
        Assert.All(notifications!, n => Assert.False(string.IsNullOrEmpty(n.Title)));
    }

    [Fact]
    public async Task Tunnel_session_is_created_for_a_key_pair_and_ended()
    {
        var api = await ApiStandIn.ClientAsync();
        var (_, _, auth) = await ApiStandIn.RegisterAsync(paid: true);
        var publicKey = Convert.ToBase64String(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32));

        var session = await api.CreateSessionAsync(auth.AccessToken, "fra-1", publicKey, false, "valorant", default, null);
        Assert.Equal("edge.test:51820", session.Connection.Endpoint);
        Assert.Equal(32, Convert.FromBase64String(session.Connection.ServerPublicKey).Length);
        await api.SendHeartbeatAsync(auth.AccessToken, session.SessionId, null, default);
        await api.EndSessionAsync(auth.AccessToken, session.SessionId, default);

        var ended = await Assert.ThrowsAsync<ApiException>(() => api.EndSessionAsync(auth.AccessToken, session.SessionId, default));
        Assert.Equal("session_not_found", ended.ErrorCode);
    }
}
