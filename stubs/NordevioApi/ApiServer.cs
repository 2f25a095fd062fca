// Stand-in for the Nordevio API server: the routes ApiClient2 calls, each answered by Store from what it keeps in memory.
using System.IO.Compression;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace NordevioApi;

public static class ApiServer
{
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();
        var store = new Store(app.Configuration);
        Map(app, store);
        return app;
    }

    static void Map(WebApplication app, Store s)
    {
        var api = app.MapGroup("/api/v1");
        api.MapGet("/status", () => Results.Json(new { status = "ok" }));
        api.MapGet("/app/version", () => Results.Json(s.Data["version"]));
        api.MapPost("/auth/register", (Body b) => s.Register(b));
        api.MapPost("/auth/login", (Body b) => s.Login(b));
        api.MapPost("/auth/refresh", (Body b) => s.Refresh(b));
        api.MapPost("/devices", (HttpContext c, Body b) => s.With(c, u => s.RegisterDevice(u, b)));
        api.MapGet("/subscription/status", (HttpContext c) => s.With(c, s.Access));
        api.MapGet("/connection/settings", (HttpContext c) => s.With(c, _ => Results.Json(new { trafficLimitMbps = s.Data["trafficLimitMbps"] })));
        api.MapPost("/dns/region", (HttpContext c, Body b) => s.With(c, u => s.SetRegion(u, b)));
        api.MapGet("/servers", (HttpContext c) => s.With(c, _ => Results.Json(new { games = s.Servers() })));
        api.MapGet("/servers/{id}", (HttpContext c, string id) => s.With(c, _ => s.Servers().FirstOrDefault(x => (string?)x["id"] == id) is { } server ? Results.Json(server) : Store.Error(404, "server_not_found")));
        api.MapGet("/network/scores", (HttpContext c, string gameId, string? token) => s.With(c, _ => s.Scores(gameId, token)));
        api.MapGet("/network/ip", (HttpContext c) => s.With(c, _ => Results.Json(new { name = s.Data["isp"] })));
        api.MapGet("/connection-token", (HttpContext c) => s.With(c, s.ConnectionToken));
        api.MapGet("/games", (HttpContext c) => s.With(c, _ => Results.Json(new { games = s.Data["games"] })));
        api.MapGet("/applications", (HttpContext c) => s.With(c, _ => Results.Json(new { applications = s.Data["applications"] })));
        api.MapGet("/images/{category}", (HttpContext c, string category, string ids) => s.With(c, _ => s.Images(category, ids)));
        api.MapGet("/notifications", (HttpContext c) => s.With(c, _ => Results.Json(new { notifications = s.Data["notifications"] })));
        api.MapGet("/diagnostics/endpoints", (HttpContext c) => s.With(c, _ => Results.Json(new { endpoints = s.Data["endpoints"]!.AsArray().Select(n => new { name = (string?)n, hosts = new[] { s.EdgeHost } }) })));
        api.MapGet("/blocklists", (HttpContext c) => s.With(c, _ => Blocklist(c, s)));
        api.MapGet("/referrals", (HttpContext c) => s.With(c, s.Referrals));
        api.MapGet("/settings", (HttpContext c) => s.With(c, _ => Results.Json(new { })));
        api.MapPost("/session", (HttpContext c, Body b) => s.With(c, u => s.CreateSession(u, b)));
        api.MapPost("/session/heartbeat", (HttpContext c, Body b) => s.With(c, u => s.Heartbeat(u, b)));
        api.MapPost("/session/end", (HttpContext c, Body b) => s.With(c, u => s.EndSession(u, b)));
        api.MapGet("/plexa/exits", (HttpContext c) => s.With(c, s.Exits));
        api.MapPost("/plexa/grant", (HttpContext c, Body b) => s.With(c, u => s.Grant(u, b)));
        api.MapPost("/plexa/report", (HttpContext c, JsonObject b) => s.With(c, u => s.PlexaReport(u, b)));
        api.MapPost("/events", (HttpContext c, JsonObject b) => s.With(c, _ => string.IsNullOrEmpty((string?)b["event"]) ? Store.Error(400, "validation_failed") : Store.Ok()));
        api.MapPost("/telemetry", (HttpContext c, JsonObject b) => s.With(c, _ => s.Telemetry(b)));
        api.MapPost("/reports", (HttpContext c, JsonObject b) => s.With(c, u => s.Report(u, b)));
        api.MapPost("/reports/rating", (HttpContext c, Body b) => s.With(c, u => s.Rate(u, b)));
        api.MapGet("/achievements", (HttpContext c) => s.With(c, s.Dashboard));
        api.MapPost("/rewards/checkin", (HttpContext c) => s.With(c, s.Checkin));
        api.MapPost("/rewards/daily/claim", (HttpContext c) => s.With(c, s.ClaimDaily));
        api.MapPost("/rewards/claim", (HttpContext c) => s.With(c, s.ClaimAll));
        api.MapPost("/rewards/quest/claim", (HttpContext c, JsonObject b) => s.With(c, u => s.ClaimQuest(u, b)));
        api.MapPost("/rewards/achievement/claim", (HttpContext c, JsonObject b) => s.With(c, u => s.ClaimAchievement(u, b)));
        api.MapPost("/rewards/cosmetic/claim", (HttpContext c, JsonObject b) => s.With(c, u => s.ClaimCosmetic(u, b)));
        api.MapPost("/rewards/combo/claim", (HttpContext c) => s.With(c, s.ClaimCombo));
        api.MapPost("/rewards/focus-game", (HttpContext c, JsonObject b) => s.With(c, u => s.SetFocusGame(u, b)));
        api.MapPost("/shop/purchase", (HttpContext c, JsonObject b) => s.With(c, u => s.Purchase(u, b)));
        api.MapPost("/shop/chest/daily", (HttpContext c, JsonObject b) => s.With(c, u => s.DailyChest(u, b)));
        api.MapPost("/shop/chest/weekly", (HttpContext c) => s.With(c, s.WeeklyChest));
        api.MapPost("/inventory/equip", (HttpContext c, JsonObject b) => s.With(c, u => s.Equip(u, b)));
        api.MapGet("/linked-accounts", (HttpContext c) => s.With(c, u => Results.Json(new { accounts = s.Accounts(u) })));
        foreach (var (path, provider) in new[] { ("riot", "riot"), ("lol", "league_of_legends") })
        {
            api.MapPost($"/linked-accounts/{path}/start", (HttpContext c, JsonObject b) => s.With(c, u => s.StartLink(u, provider, b)));
            api.MapPost($"/linked-accounts/{path}/verify", (HttpContext c) => s.With(c, u => s.VerifyLink(u, provider)));
        }
        api.MapPost("/linked-accounts/riot/unlink", (HttpContext c) => s.With(c, u => s.Unlink(u, "riot", "league_of_legends")));
        api.MapPost("/linked-accounts/wow/start", (HttpContext c, JsonObject b) => s.With(c, u => s.StartWowLink(u, b)));
        api.MapPost("/linked-accounts/wow/verify", (HttpContext c) => s.With(c, s.VerifyWowLink));
        api.MapPost("/linked-accounts/wow/refresh", (HttpContext c, JsonObject b) => s.With(c, u => s.RefreshWow(u, b)));
        api.MapGet("/linked-accounts/steam/link", (HttpContext c) => s.With(c, u => s.SteamLink(c, u)));
        api.MapGet("/linked-accounts/steam/callback", (string state, [Microsoft.AspNetCore.Mvc.FromQuery(Name = "openid.claimed_id")] string claimedId) => s.SteamCallback(state, claimedId));
        api.MapPost("/linked-accounts/steam/unlink", (HttpContext c) => s.With(c, u => s.Unlink(u, "steam")));
        api.MapGet("/lobbies", (string? search) => s.SearchLobbies(search));
        api.MapGet("/lobbies/lookup", (string id) => s.LookupLobby(id));
        api.MapPost("/lobbies/create", (HttpContext c, JsonObject b) => s.With(c, u => s.CreateLobby(u, b)));
        api.MapPost("/lobbies/join", (HttpContext c, JsonObject b) => s.With(c, u => s.JoinLobby(u, b)));
        api.MapPost("/lobbies/find", (HttpContext c, JsonObject b) => s.With(c, _ => s.FindLobby(b)));
        api.MapPost("/lobbies/edit", (HttpContext c, JsonObject b) => s.With(c, u => s.EditLobby(u, b)));
        api.MapPost("/lobbies/current", (HttpContext c) => s.With(c, s.CurrentLobby));
        api.MapPost("/lobbies/visibility", (HttpContext c, JsonObject b) => s.With(c, u => s.Visibility(u, b)));
        api.MapPost("/lobbies/leave", (HttpContext c) => s.With(c, s.LeaveLobby));
        api.MapGet("/lobbies/bans", (HttpContext c) => s.With(c, s.Bans));
        api.MapPost("/lobbies/code", (HttpContext c) => s.With(c, s.NewLobbyCode));
        foreach (var action in new[] { "kick", "ban", "transfer" })
            api.MapPost("/lobbies/" + action, (HttpContext c, JsonObject b) => s.With(c, u => s.MemberAction(u, b, action)));
        api.MapPost("/lobbies/unban", (HttpContext c, JsonObject b) => s.With(c, u => s.Unban(u, b)));
        api.MapGet("/game-requests", (HttpContext c) => s.With(c, u => Results.Json(new { requests = u.Requests.Select(r => new { type = r.Type, name = r.Name, createdAt = r.CreatedAt }) })));
        api.MapPost("/game-requests", (HttpContext c, JsonObject b) => s.With(c, u => s.SubmitRequest(u, b)));
        app.MapPost("/admin/users/{username}/paid", (HttpContext c, string username, int? days) => s.SetPaid(c, username, days ?? 30));
    }

    static IResult Blocklist(HttpContext c, Store s)
    {
        var json = s.Data["blocklist"]!.ToJsonString();
        var etag = $"\"{Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(json)))[..16]}\"";
        c.Response.Headers.ETag = etag;
        if (c.Request.Headers.IfNoneMatch == etag)
            return Results.StatusCode(304);
        if (!c.Request.Headers.AcceptEncoding.ToString().Contains("gzip"))
            return Results.Text(json, "application/json");
        using var buffer = new MemoryStream();
        using (var gzip = new GZipStream(buffer, CompressionLevel.Fastest))
            gzip.Write(System.Text.Encoding.UTF8.GetBytes(json));
        c.Response.Headers.ContentEncoding = "gzip";
        return Results.Bytes(buffer.ToArray(), "application/json");
    }
}

public sealed record Body(
    string? Username, string? Email, string? Password, string? ReferralCode, string? RefreshToken,
    string? DeviceId, string? DeviceName, string? Mode, string? Region,
    string? ServerId, string? PublicKey, bool ReplaceExisting, string? SessionId,
    string? ExitId, List<string>? RelayIds, string? ReportId, int Rating);
