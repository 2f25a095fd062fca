using System.IO;
using System.Text.Json;
using ApiClient;
using Resources;

namespace ApiModels;

/// <summary>The saved exit and relay selection of each game ("game:" key) or app ("app:" key), kept as JSON in the data folder.</summary>
public static class TargetStore
{
    private static readonly string StorePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), StringTable.TextAt624(), "targets.json");
    private static readonly object SyncRoot = new();
    private static Dictionary<string, SavedSelection>? selections;

    public static string MakeKey(string gameId) => StringTable.GameTargetPrefix() + gameId;

    public static string MakeAltKey(string applicationId) => StringTable.ApplicationIdPrefix() + applicationId;

    public static SavedSelection? Get(string key)
    {
        lock (SyncRoot)
            return Load().GetValueOrDefault(key);
    }

    public static List<SavedSelection> GetAll()
    {
        lock (SyncRoot)
            return Load().Values.ToList();
    }

    public static void Save(SavedSelection selection)
    {
        lock (SyncRoot)
        {
            Load()[selection.TargetKey] = selection;
            Write();
        }
    }

    public static void Remove2(string key)
    {
        lock (SyncRoot)
        {
            if (Load().Remove(key))
                Write();
        }
    }

    private static Dictionary<string, SavedSelection> Load()
    {
        if (selections is not null)
            return selections;
        selections = new(StringComparer.OrdinalIgnoreCase);
        try
        {
            if (File.Exists(StorePath))
                foreach (var selection in JsonSerializer.Deserialize<List<SavedSelection>>(File.ReadAllBytes(StorePath)) ?? new())
                    if (!string.IsNullOrWhiteSpace(selection.TargetKey))
                        selections[selection.TargetKey] = selection;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
        {
            FileLogger.LogEventWarning("settings", "targets.load_failed", ex);
        }
        return selections;
    }

    private static void Write()
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StorePath)!);
            var tempPath = StorePath + StringTable.TempFileSuffix();
            File.WriteAllBytes(tempPath, JsonSerializer.SerializeToUtf8Bytes(selections!.Values.ToList()));
            File.Move(tempPath, StorePath, overwrite: true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            FileLogger.LogEventWarning("settings", "targets.save_failed", ex);
        }
    }
}
