using Resources;

namespace Tunnel;

/// <summary>Folder and file of the learned DNS host names under LocalApplicationData.</summary>
internal static class BrandSystem
{
    public static string Name => StringTable.TextAt624();
}

internal static class SystemPersist
{
    public const string Name = "dns-hosts.json";
}
