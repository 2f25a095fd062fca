using Resources;

namespace App.Applications;

/// <summary>
/// Names the host and the network provider of a game's ping target, as the analyzer's game-region ping lists them.
/// </summary>
public static class HostCatalog
{
    private static readonly (Func<string, bool> Matches, Func<string> Provider)[] Providers =
    {
        (host => host.StartsWith("valve-", StringComparison.OrdinalIgnoreCase), StringTable.LoadCachedString815),
        (host => host.StartsWith("krafton-", StringComparison.OrdinalIgnoreCase), StringTable.LoadCachedString856),
        (host => host.StartsWith("riot-", StringComparison.OrdinalIgnoreCase), StringTable.LoadCachedString862),
        (host => host.StartsWith("blizzard-", StringComparison.OrdinalIgnoreCase), StringTable.LoadCachedString891),
        (host => host.EndsWith(".amazonaws.com", StringComparison.OrdinalIgnoreCase), StringTable.LoadCachedString870),
        (host => host.Contains(".relay.", StringComparison.OrdinalIgnoreCase), StringTable.LoadCachedString866),
    };

    /// <summary>The host name of an address that may carry a scheme, a port or a path.</summary>
    public static string ResolveHost(string address) =>
        Uri.TryCreate(address.Contains("://") ? address.Trim() : "tcp://" + address.Trim(), UriKind.Absolute, out var uri) ? uri.Host : address.Trim();

    public static string ResolveProvider(string address)
    {
        var host = ResolveHost(address);
        return Providers.FirstOrDefault(provider => provider.Matches(host)).Provider?.Invoke() ?? StringTable.LoadCachedString821();
    }
}
