/*
 * Fetches lookup data from the service: games, achievements, IP info, connection tokens, server
 * details, notifications, referral info, app settings and server lists. Every method builds a GET
 * request with BuildRequest from a URL taken from Resources.StringTable and one string argument,
 * sends it through the shared httpClient, and passes the response to ReadApiResponse to turn it
 * into a typed result. Three methods return a list property taken from a wrapper type instead of
 * the wrapper itself. GetGamesAsync is the only method that adds its own time limit on top of the
 * caller's token.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using ApiModels;
using App.Models;
using App.Applications;

#nullable enable
namespace ApiClient;

public sealed partial class ApiClient2
{
  public async Task<List<GameInfo>?> GetGamesAsync(string guid, CancellationToken ct = default (CancellationToken))
  {
    using CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
    // The linked source cancels when either the caller's token fires or 60 seconds pass, whichever
    // comes first, and the using disposes it when the method returns.
    cts.CancelAfter(TimeSpan.FromSeconds(60.0));
    using (HttpRequestMessage request = ApiClient2.BuildRequest(HttpMethod.Get, Resources.StringTable.GamesUrl(), guid))
    {
      // ResponseHeadersRead makes the call return once the headers arrive, so ReadApiResponse
      // reads the body afterwards with the same linked token, and the 60-second limit covers the
      // body download as well.
      using (HttpResponseMessage response = await this.httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cts.Token))
        return (await this.ReadApiResponse<GameListResponse>(response, cts.Token)).Games;
    }
  }

  public async Task<AchievementSet?> GetAchievementsAsync(string userToken, CancellationToken ct = default (CancellationToken))
  {
    using (HttpRequestMessage request = ApiClient2.BuildRequest(HttpMethod.Get, Resources.StringTable.AchievementsUrl(), userToken))
    {
      using (HttpResponseMessage httpResponseMessage = await this.httpClient.SendAsync(request, ct))
        return await this.ReadApiResponse<AchievementSet>(httpResponseMessage, ct);
    }
  }

  public async Task<IpInfo?> GetIpInfoAsync(string userToken, CancellationToken ct = default (CancellationToken))
  {
    using (HttpRequestMessage request = ApiClient2.BuildRequest(HttpMethod.Get, Resources.StringTable.IpInfoUrl(), userToken))
    {
      using (HttpResponseMessage httpResponseMessage = await this.httpClient.SendAsync(request, ct))
        return await this.ReadApiResponse<IpInfo>(httpResponseMessage, ct);
    }
  }

  public async Task<ConnectionTokenResponse?> GetConnectionTokenAsync(string userToken, CancellationToken ct = default (CancellationToken))
  {
    using (HttpRequestMessage request = ApiClient2.BuildRequest(HttpMethod.Get, Resources.StringTable.ConnectionTokenUrl(), userToken))
    {
      using (HttpResponseMessage httpResponseMessage = await this.httpClient.SendAsync(request, ct))
        return await this.ReadApiResponse<ConnectionTokenResponse>(httpResponseMessage, ct);
    }
  }

  /// <summary>
  /// The request URL is built here rather than taken whole from the string table, because the guid
  /// and the optional exclusion list become part of it.
  /// </summary>
  public async Task<ServerDetails?> GetServerDetailsAsync(
    string guid,
    string? excludeServerList,
    string? userToken,
    CancellationToken ct = default (CancellationToken))
  {
    // The guid is escaped before it is appended, so a value such as "a b" is sent as "a%20b".
    string uri = Resources.StringTable.ServerDetailsUrl() + Uri.EscapeDataString(guid);
    // The exclusion query is added only when the list has text that is not whitespace; a list such
    // as "1,2" is escaped to "1%2C2".
    if (!string.IsNullOrWhiteSpace(excludeServerList))
      uri = uri + Resources.StringTable.ExcludeServersQuery() + Uri.EscapeDataString(excludeServerList ?? "");
    using (HttpRequestMessage request = ApiClient2.BuildRequest(HttpMethod.Get, uri, userToken))
    {
      using (HttpResponseMessage httpResponseMessage = await this.httpClient.SendAsync(request, ct))
        return await this.ReadApiResponse<ServerDetails>(httpResponseMessage, ct);
    }
  }

  public async Task<List<Notification>?> GetNotificationsAsync(string guid, CancellationToken ct = default (CancellationToken))
  {
    using (HttpRequestMessage request = ApiClient2.BuildRequest(HttpMethod.Get, Resources.StringTable.NotificationsUrl(), guid))
    {
      using (HttpResponseMessage response = await this.httpClient.SendAsync(request, ct))
        return (await this.ReadApiResponse<NotificationList>(response, ct)).Notifications;
    }
  }

  public async Task<ReferralInfo?> GetReferralInfoAsync(string userToken, CancellationToken ct = default (CancellationToken))
  {
    using (HttpRequestMessage request = ApiClient2.BuildRequest(HttpMethod.Get, Resources.StringTable.ReferralInfoUrl(), userToken))
    {
      using (HttpResponseMessage httpResponseMessage = await this.httpClient.SendAsync(request, ct))
        return await this.ReadApiResponse<ReferralInfo>(httpResponseMessage, ct);
    }
  }

  public async Task<AppSettings?> GetAppSettingsAsync(string userToken, CancellationToken ct = default (CancellationToken))
  {
    using (HttpRequestMessage request = ApiClient2.BuildRequest(HttpMethod.Get, Resources.StringTable.AppSettingsUrl(), userToken))
    {
      using (HttpResponseMessage httpResponseMessage = await this.httpClient.SendAsync(request, ct))
        return await this.ReadApiResponse<AppSettings>(httpResponseMessage, ct);
    }
  }

  /// <summary>
  /// The category is passed to BuildRequest in the position where the other methods pass a token or
  /// guid.
  /// </summary>
  public async Task<List<RouteEntry>?> GetServerListAsync(string category, CancellationToken ct = default (CancellationToken))
  {
    using (HttpRequestMessage request = ApiClient2.BuildRequest(HttpMethod.Get, Resources.StringTable.ServerListUrl(), category))
    {
      // Unlike GetGamesAsync, this call has no time limit of its own, so only the caller's token
      // can stop both the header wait and the body read.
      using (HttpResponseMessage response = await this.httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct))
        return (await this.ReadApiResponse<ServerList>(response, ct)).Games;
    }
  }
}
