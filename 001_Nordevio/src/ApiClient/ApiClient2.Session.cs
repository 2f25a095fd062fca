using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using ApiModels;
using App.Models;
using Resources;

namespace ApiClient;

public sealed partial class ApiClient2
{
  public Task<SessionResponse> CreateSessionAsync(string accessToken, string serverId, string publicKey, bool replaceExisting, string? gameSlug, CancellationToken ct, string? kind) =>
    SendRequest<SessionResponse>(accessToken, StringTable.SessionPath(), new { serverId, publicKey, replaceExisting, gameSlug, kind }, ct);

  public Task SendHeartbeatAsync(string accessToken, string sessionId, string? status, CancellationToken ct) =>
    SendRequest<JsonElement>(accessToken, StringTable.SessionHeartbeatPath(), new { sessionId, status }, ct);

  public Task EndSessionAsync(string accessToken, string sessionId, CancellationToken ct) =>
    SendRequest<JsonElement>(accessToken, StringTable.SessionEndPath(), new { sessionId }, ct);

  public Task<PlexaConfig> GetPlexaExitsAsync(string accessToken, CancellationToken ct) => GetAsync<PlexaConfig>(StringTable.PlexaExitsPath(), accessToken, ct);

  public Task<MultipathGrant> RequestPlexaGrantAsync(string accessToken, string exitId, CancellationToken ct, IReadOnlyList<string>? relayIds, bool probe, string? tag, string? targetKey, string? gameSlug) =>
    SendRequest<MultipathGrant>(accessToken, StringTable.PlexaGrantPath(), new { exitId, relayIds, probe, tag, targetKey, gameSlug }, ct);

  public Task ReportSessionAsync(string accessToken, uint sessionId, string? gameSlug, CancellationToken ct) =>
    SendRequest<JsonElement>(accessToken, StringTable.PlexaReportPath(), new { sessionId, gameSlug }, ct);

  public Task SendEventAsync(string accessToken, string eventName, string? serverId, string? gameId, object? metadata, CancellationToken ct) =>
    SendRequest<JsonElement>(accessToken, StringTable.EventsPath(), new { @event = eventName, serverId, gameId, metadata }, ct);

  public Task SendTelemetryAsync(string accessToken, Dictionary<string, object?> payload, CancellationToken ct) =>
    SendRequest<JsonElement>(accessToken, StringTable.TelemetryPath(), payload, ct);

  public async Task<string?> SubmitReportAsync(string accessToken, Dictionary<string, object?> payload, CancellationToken ct) =>
    (await SendRequest<ReportReceipt>(accessToken, StringTable.ReportsPath(), payload, ct)).Id;

  public Task SubmitRatingAsync(string accessToken, string reportId, int rating, CancellationToken ct) =>
    SendRequest<JsonElement>(accessToken, StringTable.RatingPath(), new { reportId, rating }, ct);
}
