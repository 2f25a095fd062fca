using System.IO;
using System.Text.Json;
using Microsoft.Win32;
using Resources;

namespace ApiClient;

/// <summary>Keeps <see cref="AppSettings"/> as JSON in the client's data folder; a missing or damaged file reads as defaults.</summary>
public static class SettingsStore
{
    private static readonly string SettingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), StringTable.TextAt624(), "settings.json");
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };
    private static readonly SemaphoreSlim WriteLock = new(1, 1);
    private const string RunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";
    private const string RunValueName = "Nordevio";

    public static AppSettings Load()
    {
        try
        {
            return File.Exists(SettingsPath) ? JsonSerializer.Deserialize<AppSettings>(File.ReadAllBytes(SettingsPath), JsonOptions) ?? new() : new();
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
        {
            FileLogger.LogEventWarning("settings", "settings.load_failed", ex);
            return new();
        }
    }

    public static Task<AppSettings> LoadAsync() => Task.Run(Load);

    public static string ReadMode() => Load().Language;

    public static void SaveSetting(string language)
    {
        WriteLock.Wait();
        try
        {
            var settings = Load();
            settings.Language = language;
            Write(JsonSerializer.SerializeToUtf8Bytes(settings, JsonOptions));
        }
        finally { WriteLock.Release(); }
    }

    public static async Task SaveAsync(AppSettings settings)
    {
        var json = JsonSerializer.SerializeToUtf8Bytes(settings, JsonOptions);
        await WriteLock.WaitAsync().ConfigureAwait(false);
        try { await Task.Run(() => Write(json)).ConfigureAwait(false); }
        finally { WriteLock.Release(); }
    }

    private static void Write(byte[] json)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath)!);
        var tempPath = SettingsPath + StringTable.TempFileSuffix();
        File.WriteAllBytes(tempPath, json);
        File.Move(tempPath, SettingsPath, overwrite: true);
    }

    public static void SetStartWithWindows(bool enabled)
    {
        try
        {
            using var run = Registry.CurrentUser.CreateSubKey(RunKeyPath);
            if (enabled && Environment.ProcessPath is { } exe)
                run.SetValue(RunValueName, "\"" + exe + "\"");
            else
                run.DeleteValue(RunValueName, throwOnMissingValue: false);
        }
        catch (Exception ex)
        {
            FileLogger.LogEventWarning("settings", "settings.start_with_windows_failed", ex);
        }
    }
}
