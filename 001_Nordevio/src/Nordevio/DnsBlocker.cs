using ApiClient;

namespace Tunnel;

/// <summary>
/// The DNS block list of the API (api/v1/blocklists), fetched again only when its ETag changed.
/// </summary>
public static class DnsBlocker
{
    private static string? _etag;
    private static List<string> _domains = new();

    public static bool includeGameDownloads;

    public static bool Enabled => _domains.Count > 0;

    public static bool BlockSecureDns { get; set; }

    public static int BlockedCount => _domains.Count;

    public static async Task RefreshAsync(ApiClient2 api, string? accessToken, CancellationToken cancellationToken = default)
    {
        var (settings, etag) = await api.GetBlocklistAsync(accessToken, _etag, cancellationToken);
        _etag = etag;
        if (settings != null)
            _domains = settings.Domains.Where(d => !string.IsNullOrWhiteSpace(d)).Select(d => d.Trim().ToLowerInvariant()).Distinct().ToList();
    }
}
