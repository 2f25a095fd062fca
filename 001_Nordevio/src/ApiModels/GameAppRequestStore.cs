using System.IO;
using System.Security;
using System.Text.Json;
using Microsoft.Win32;
using Resources;

namespace ApiModels;

/// <summary>The process names the user asked to have routed, kept as JSON in the data folder so that the request overlay can suggest them again.</summary>
public static class GameAppRequestStore
{
    private static readonly string StorePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), StringTable.TextAt624(), "game-requests.json");
    private static readonly SemaphoreSlim Gate = new(1, 1);

    public static string NormalizeName(string name)
    {
        var normalized = (name ?? string.Empty).Trim().ToLowerInvariant();
        return normalized.EndsWith(".exe", StringComparison.Ordinal) ? normalized[..^4] : normalized;
    }

    public static async Task EnqueueManyAsync(IEnumerable<string> names)
    {
        await Gate.WaitAsync();
        try
        {
            var requested = ReadNames();
            requested.AddRange(names);
            Directory.CreateDirectory(Path.GetDirectoryName(StorePath)!);
            await File.WriteAllTextAsync(StorePath, JsonSerializer.Serialize(requested));
        }
        finally
        {
            Gate.Release();
        }
    }

    internal static List<string> ReadNames()
    {
        try
        {
            return JsonSerializer.Deserialize<List<string>>(File.ReadAllText(StorePath)) ?? new();
        }
        catch (Exception ex) when (ex is IOException or JsonException)
        {
            return new();
        }
    }
}

/// <summary>Process-name suggestions for the request overlay: the names requested before that match the typed text, with how often each was requested.</summary>
public static class ProcessNameCatalogStore
{
    public static IEnumerable<(string Name, int UseCount)> GetSuggestions(string query)
    {
        var key = GameAppRequestStore.NormalizeName(query);
        return GameAppRequestStore.ReadNames()
            .GroupBy(GameAppRequestStore.NormalizeName)
            .Where(group => group.Key.Contains(key, StringComparison.Ordinal))
            .Select(group => (group.First().Trim(), group.Count()))
            .ToList();
    }
}

/// <summary>Service-name suggestions for the request overlay: the Windows services of this machine whose name contains the typed text.</summary>
public static class ServerServiceCatalogStore
{
    public static IEnumerable<string> GetSuggestions(string query)
    {
        try
        {
            using var services = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services");
            return (services?.GetSubKeyNames() ?? [])
                .Where(name => name.Contains(query.Trim(), StringComparison.OrdinalIgnoreCase) && IsWin32Service(services!, name))
                .ToList();
        }
        catch (Exception ex) when (ex is PlatformNotSupportedException or SecurityException)
        {
            return [];
        }
    }

    // Type 0x10 / 0x20: a service in its own or a shared process (drivers have 1 or 2).
    private static bool IsWin32Service(RegistryKey services, string name)
    {
        using var service = services.OpenSubKey(name);
        return service?.GetValue("Type") is int type && (type & 0x30) != 0;
    }
}
