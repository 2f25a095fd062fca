using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using App.Applications;
using App.Models;
using Resources;

namespace ApiClient;

public sealed partial class ApiClient2
{
  public Task<LinkChallenge> StartRiotLinkAsync(string accessToken, string riotId, CancellationToken ct) =>
    SendRequest<LinkChallenge>(accessToken, StringTable.RiotStartPath(), new { riotId }, ct);

  public Task VerifyRiotLinkAsync(string accessToken, CancellationToken ct) => SendRequest<JsonElement>(accessToken, StringTable.RiotVerifyPath(), new { }, ct);

  public Task UnlinkRiotAsync(string accessToken, CancellationToken ct) => SendRequest<JsonElement>(accessToken, StringTable.RiotUnlinkPath(), new { }, ct);

  public Task<LinkChallenge> StartLolLinkAsync(string accessToken, string riotId, string platform, CancellationToken ct) =>
    SendRequest<LinkChallenge>(accessToken, StringTable.LolStartPath(), new { riotId, platform }, ct);

  public Task VerifyLolLinkAsync(string accessToken, CancellationToken ct) => SendRequest<JsonElement>(accessToken, StringTable.LolVerifyPath(), new { }, ct);

  public Task<SteamLink> GetSteamLinkAsync(string accessToken, CancellationToken ct) => GetAsync<SteamLink>(StringTable.SteamLinkPath(), accessToken, ct);

  public Task UnlinkSteamAsync(string accessToken, CancellationToken ct) => SendRequest<JsonElement>(accessToken, StringTable.SteamUnlinkPath(), new { }, ct);

  public Task<WowCharacter> StartWowLinkAsync(string accessToken, string region, string realm, string name, CancellationToken ct) =>
    SendRequest<WowCharacter>(accessToken, StringTable.WowStartPath(), new { region, realm, name }, ct);

  public Task<WowCharacter> VerifyWowLinkAsync(string accessToken, CancellationToken ct) => SendRequest<WowCharacter>(accessToken, StringTable.WowVerifyPath(), new { }, ct);

  public Task<WowCharacter> RefreshWowCharacterAsync(string accessToken, string name, CancellationToken ct) =>
    SendRequest<WowCharacter>(accessToken, StringTable.WowRefreshPath(), new { name }, ct);

  public Task<List<LobbySummary>> GetLobbiesAsync(string accessToken, string? searchTerm, CancellationToken ct = default) => SearchLobbies(searchTerm, accessToken, ct);

  public Task LeaveLobbyAsync(string accessToken, CancellationToken ct) => SendRequest<JsonElement>(accessToken, StringTable.LobbyLeavePath(), new { }, ct);

  public async Task<List<BanListEntry>> GetLobbyBansAsync(string accessToken, CancellationToken ct = default) =>
    (await GetAsync<BanList>(StringTable.LobbyBansPath(), accessToken, ct)).Bans;

  public Task<LobbyDetails> RenewLobbyCodeAsync(string accessToken, CancellationToken ct) => LobbyActionAsync(accessToken, StringTable.LobbyCodePath(), null, ct);

  public Task<LobbyDetails> KickLobbyMemberAsync(string accessToken, string memberId, CancellationToken ct) => LobbyActionAsync(accessToken, StringTable.LobbyKickPath(), memberId, ct);

  public Task<LobbyDetails> BanLobbyMemberAsync(string accessToken, string memberId, CancellationToken ct) => LobbyActionAsync(accessToken, StringTable.LobbyBanPath(), memberId, ct);

  public Task<LobbyDetails> TransferLobbyOwnerAsync(string accessToken, string memberId, CancellationToken ct) => LobbyActionAsync(accessToken, StringTable.LobbyTransferPath(), memberId, ct);

  public Task UnbanLobbyMemberAsync(string accessToken, string userId, CancellationToken ct) => SendRequest<JsonElement>(accessToken, StringTable.LobbyUnbanPath(), new { userId }, ct);

  public Task<ConnectResult> JoinLobbyAsync(string accessToken, string publicKey, string? code, string? lobbyId, CancellationToken ct) =>
    SendRequest<ConnectResult>(accessToken, StringTable.LobbyJoinPath(), new { publicKey, code, lobbyId }, ct);

  public Task<ConnectResult> CreateLobbyAsync(string accessToken, string publicKey, string gameId, int capacity, bool isPublic, CancellationToken ct) =>
    SendRequest<ConnectResult>(accessToken, StringTable.BlG(), new { lobbyId = gameId, publicKey, capacity, isPublic }, ct);

  public Task<ConnectResult> JoinLobbyAsync(string accessToken, string publicKey, string code, CancellationToken ct) => JoinLobbyAsync(accessToken, publicKey, code, null, ct);

  public Task<ConnectResult> CreateLobbyAsync(string accessToken, string publicKey, GameInfo game, int capacity, bool isPublic, CancellationToken ct) =>
    CreateLobbyAsync(accessToken, publicKey, game.Id, capacity, isPublic, ct);

  public Task<List<AccessRequest>> GetGameAppRequestsAsync(string accessToken, CancellationToken ct) => GetRequestsAsync(accessToken, ct);

  private async Task<LobbyDetails> LobbyActionAsync(string accessToken, string path, string? memberId, CancellationToken ct) =>
    (await SendRequest<LobbyResponse>(accessToken, path, new { memberId }, ct)).Lobby;
}

public static class GameValidationServerContract
{
  public static string RequestGameApp => new Uri(ApiClient2.BaseAddress, StringTable.GetString6543()).ToString();
}
