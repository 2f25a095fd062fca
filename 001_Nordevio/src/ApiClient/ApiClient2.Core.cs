using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Resources;

namespace ApiClient;

public sealed partial class ApiClient2
{
  internal static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

  private readonly HttpClient httpClient = new(new HostRewriteHandler(Ipv4FallbackHandler.Create(), ApiUrlSetting is null ? StringTable.ApiMirrorHosts().Split(StringTable.IdsSeparator()) : []))
  {
    BaseAddress = ApiClient2.BaseAddress
  };

  private static string? ApiUrlSetting => Environment.GetEnvironmentVariable(StringTable.ApiUrlVariable()) is { Length: > 0 } url ? url : null;

  public static Uri BaseAddress => new(ApiUrlSetting ?? StringTable.ApiBaseUrl());

  private static HttpRequestMessage BuildRequest(HttpMethod method, string path, string? token)
  {
    var request = new HttpRequestMessage(method, path);
    if (!string.IsNullOrWhiteSpace(token))
      request.Headers.Authorization = new AuthenticationHeaderValue(StringTable.BearerScheme(), token);
    return request;
  }

  private async Task<T> ReadApiResponse<T>(HttpResponseMessage response, CancellationToken cancellationToken)
  {
    if (response.IsSuccessStatusCode)
      return (await response.Content.ReadFromJsonAsync<T>(JsonOptions, cancellationToken))!;
    string? code = null;
    try
    {
      code = (await response.Content.ReadFromJsonAsync<ApiError>(JsonOptions, cancellationToken))?.Error;
    }
    catch (Exception ex) when (ex is JsonException or NotSupportedException)
    {
    }
    throw new ApiException((int)response.StatusCode, string.IsNullOrWhiteSpace(code) ? ((int)response.StatusCode).ToString() : code);
  }

  private async Task<T> SendRequest<T>(string? accessToken, string path, object body, CancellationToken cancellationToken)
  {
    using HttpRequestMessage request = BuildRequest(HttpMethod.Post, path, accessToken);
    request.Content = JsonContent.Create(body, body.GetType(), options: JsonOptions);
    using HttpResponseMessage response = await httpClient.SendAsync(request, cancellationToken);
    return await ReadApiResponse<T>(response, cancellationToken);
  }

  private async Task<T> GetAsync<T>(string path, string? accessToken, CancellationToken cancellationToken)
  {
    using HttpRequestMessage request = BuildRequest(HttpMethod.Get, path, accessToken);
    using HttpResponseMessage response = await httpClient.SendAsync(request, cancellationToken);
    return await ReadApiResponse<T>(response, cancellationToken);
  }

  private sealed class ApiError
  {
    [JsonPropertyName("error")]
    public string? Error { get; set; }
  }
}
