using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using ApiModels;
using App.Applications;
using App.Models;
using Resources;

namespace ApiClient;

public sealed partial class ApiClient2
{
  public async Task<bool> IsServerAvailableAsync(CancellationToken ct)
  {
    try
    {
      using HttpResponseMessage response = await httpClient.GetAsync(StringTable.StatusPath(), ct);
      return response.IsSuccessStatusCode;
    }
    catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException && !ct.IsCancellationRequested)
    {
      return false;
    }
  }

  public Task<AuthResponse> LoginAsync(string username, string password, CancellationToken ct) =>
    SendRequest<AuthResponse>(null, StringTable.LoginPath(), new { username, password }, ct);

  public Task<SessionTokens> RefreshTokenAsync(string refreshToken, CancellationToken ct) =>
    SendRequest<SessionTokens>(null, StringTable.RefreshPath(), new { refreshToken }, ct);

  public Task<DeviceStatusResponse> RegisterDeviceAsync(string accessToken, string deviceId, string deviceName, CancellationToken ct) =>
    SendRequest<DeviceStatusResponse>(accessToken, StringTable.DevicesPath(), new { deviceId, deviceName }, ct);

  public Task<AccessStatus> GetAccessAsync(string accessToken, CancellationToken ct) => GetAsync<AccessStatus>(StringTable.AccessPath(), accessToken, ct);

  public Task<ConnectionSettings> GetSettingsAsync(string accessToken, CancellationToken ct) =>
    GetAsync<ConnectionSettings>(StringTable.ConnectionSettingsPath(), accessToken, ct);

  public Task SetRegionAsync(string accessToken, string mode, string? region, CancellationToken ct) =>
    SendRequest<JsonElement>(accessToken, StringTable.DnsRegionPath(), new { mode, region }, ct);

  public Task<List<RouteEntry>?> GetServersAsync(string accessToken, CancellationToken ct) => GetServerListAsync(accessToken, ct);

  public Task<List<HostGroup>> GetHostGroupsAsync(string accessToken, CancellationToken ct) => GetEndpointsAsync(accessToken, ct);

  public Task<NetworkScores> GetNetworkScoresAsync(string accessToken, string gameId, string? connectionToken, CancellationToken ct) =>
    GetAsync<NetworkScores>(StringTable.NetworkScoresPath() + Uri.EscapeDataString(gameId) + StringTable.NetworkScoresTokenQuery() + Uri.EscapeDataString(connectionToken ?? string.Empty), accessToken, ct);
}
