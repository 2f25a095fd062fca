/*
 * Fetches application lists, images, update info, access requests, blocklist settings, host groups
 * and linked accounts from a remote API through the shared httpClient. Most methods build a GET
 * request with BuildRequest from a string-table value and a caller-supplied path or key, send it,
 * and have ReadApiResponse deserialize the response into a wrapper whose list property is
 * returned. GetUpdateInfoAsync skips BuildRequest and issues a plain GET. GetBlocklistAsync
 * handles etag-based conditional fetches and decompression itself, and uses ReadApiResponse only
 * for unsuccessful statuses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using ApiModels;
using App.Applications;
using App.Models;
using Resources;

#nullable disable
namespace ApiClient;

public sealed partial class ApiClient2
{
  public async Task<List<Application2>> GetApplicationsAsync(string path, CancellationToken cancellationToken)
  {
    using (HttpRequestMessage request = ApiClient2.BuildRequest(HttpMethod.Get, StringTable.GetString6534(), path))
    {
      using (HttpResponseMessage response = await this.httpClient.SendAsync(request, cancellationToken))
        return (await this.ReadApiResponse<ApplicationList>(response, cancellationToken)).Applications;
    }
  }

  internal async Task<List<ImagePayload>> GetImagesAsync(
    IEnumerable<string> ids,
    string category,
    string apiKey,
    CancellationToken cancellationToken)
  {
    using (CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
    {
      // The linked source cancels after 45 seconds or when the caller's token fires, whichever
      // comes first.
      cts.CancelAfter(TimeSpan.FromSeconds(45.0));
      // Each id is escaped before joining, so "a b" and "c" become "a%20b" and "c", and a space or
      // reserved character in an id cannot alter the query.
      string str = string.Join(StringTable.IdsSeparator(), ids.Select<string, string>(new Func<string, string>(Uri.EscapeDataString)));
      using (HttpRequestMessage request = ApiClient2.BuildRequest(HttpMethod.Get, StringTable.GetString6535() + category + StringTable.GetString6536() + str, apiKey))
      {
        // ResponseHeadersRead returns once headers arrive, so the body is read inside
        // ReadApiResponse under the same cts token and the 45-second limit also covers the
        // download.
        using (HttpResponseMessage response = await this.httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cts.Token))
          return (await this.ReadApiResponse<ImageList>(response, cts.Token)).Images;
      }
    }
  }

  public async Task<UpdateInfo> GetUpdateInfoAsync(CancellationToken cancellationToken)
  {
    // No request is built here, so no path or key is attached; only the escaped string-table value
    // is appended to the URL.
    string str = Uri.EscapeDataString(StringTable.NamesToCheckValue());
    using (HttpResponseMessage response = await this.httpClient.GetAsync(StringTable.GetString6537() + str, cancellationToken))
      return await this.ReadApiResponse<UpdateInfo>(response, cancellationToken);
  }

  private async Task<List<AccessRequest>> GetRequestsAsync(string path, CancellationToken cancellationToken)
  {
    using (HttpRequestMessage request = ApiClient2.BuildRequest(HttpMethod.Get, StringTable.GetString6543(), path))
    {
      using (HttpResponseMessage response = await this.httpClient.SendAsync(request, cancellationToken))
        return (await this.ReadApiResponse<AccessRequestList>(response, cancellationToken)).Requests;
    }
  }

  internal async Task<(BlockerSettings? result, string? etag)> GetBlocklistAsync(
    string? path,
    string? etag,
    CancellationToken cancellationToken)
  {
    using (HttpRequestMessage request = ApiClient2.BuildRequest(HttpMethod.Get, StringTable.GetString6538(), path))
    {
      request.Headers.AcceptEncoding.ParseAdd(StringTable.GetString6539());
      // An etag from an earlier call is sent under a header name taken from the string table; with
      // none, the full blocklist is requested.
      if (!string.IsNullOrEmpty(etag))
        request.Headers.TryAddWithoutValidation(StringTable.GetString6540(), etag);
      using (HttpResponseMessage response = await this.httpClient.SendAsync(request, cancellationToken))
      {
        // The caller gets back its own etag with a null result and can keep its cached settings.
        if (response.StatusCode == HttpStatusCode.NotModified)
          return (result: null, etag: etag);
        if (response.IsSuccessStatusCode)
        {
          await using (Stream stream = await response.Content.ReadAsStreamAsync(cancellationToken))
          {
            Stream stream1 = stream;
            // Decompression is applied only when the response's content encoding lists the same
            // value added to Accept-Encoding above.
            if (response.Content.Headers.ContentEncoding.Contains(StringTable.GetString6539()))
              stream1 = new GZipStream(stream, CompressionMode.Decompress);
            // A JSON null becomes an empty BlockerSettings, so a successful response never returns
            // a null result and null keeps meaning not modified or not fetched.
            BlockerSettings result = await JsonSerializer.DeserializeAsync<BlockerSettings>(stream1, ApiClient2.JsonOptions, cancellationToken) ?? new BlockerSettings();
            // The new etag may be null if the response carries none.
            return (result, response.Headers.ETag?.Tag);
          }
        }
        // Its result is discarded; if this call returns, the caller gets a null result with the
        // etag it passed in.
        await this.ReadApiResponse<BlockerSettings>(response, cancellationToken);
        return (result: null, etag: etag);
      }
    }
  }

  private async Task<List<HostGroup>> GetEndpointsAsync(string path, CancellationToken cancellationToken)
  {
    using (HttpRequestMessage request = ApiClient2.BuildRequest(HttpMethod.Get, StringTable.GetString6541(), path))
    {
      using (HttpResponseMessage response = await this.httpClient.SendAsync(request, cancellationToken))
        return (await this.ReadApiResponse<EndpointList>(response, cancellationToken)).Endpoints;
    }
  }

  public async Task<AccountsResult> GetLinkedAccountsAsync(string path, CancellationToken cancellationToken)
  {
    using (HttpRequestMessage request = ApiClient2.BuildRequest(HttpMethod.Get, StringTable.GetString6542(), path))
    {
      using (HttpResponseMessage response = await this.httpClient.SendAsync(request, cancellationToken))
        return await this.ReadApiResponse<AccountsResult>(response, cancellationToken);
    }
  }
}
