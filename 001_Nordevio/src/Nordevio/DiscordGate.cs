using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using ApiClient;
using Resources;

namespace Nordevio.Client;

/// <summary>The Discord sign-in kept for the sidebar's account card: the account once signed in, or the sign-in page still to open.</summary>
internal sealed record DiscordGate(
    [property: JsonPropertyName("username")] string? Username,
    [property: JsonPropertyName("signInUrl")] string? SignInUrl);

internal static class DiscordGateStore
{
    private static readonly string GatePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), StringTable.TextAt624(), "discord-gate.json");

    public static async Task<DiscordGate?> LoadAsync()
    {
        try
        {
            return File.Exists(GatePath) ? JsonSerializer.Deserialize<DiscordGate>(await File.ReadAllBytesAsync(GatePath)) : null;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
        {
            return null;
        }
    }
}

internal static class DiscordAuthEntryHandler
{
    public static Func<Task>? ResolveAction(DiscordGate? gate)
    {
        if (gate is null || !string.IsNullOrWhiteSpace(gate.Username) || string.IsNullOrWhiteSpace(gate.SignInUrl))
        {
            return null;
        }

        return () =>
        {
            Process.Start(new ProcessStartInfo(gate.SignInUrl) { UseShellExecute = true });
            return Task.CompletedTask;
        };
    }
}

/// <summary>Texts the account card names by key, in English and through <see cref="Localizer"/> in Persian.</summary>
internal static class Loc
{
    private static readonly Dictionary<string, string> Texts = new()
    {
        ["account.custom.title"] = "Account",
        ["account.username"] = "Username",
        ["account.empty"] = "Not signed in",
        ["account.status"] = "Status",
        ["connected.verify.status"] = "Connected (status {0})"
    };

    public static string T(string key, params object[] args)
    {
        return string.Format(CultureInfo.InvariantCulture, Localizer.TranslateText(Texts.GetValueOrDefault(key, key)), args);
    }
}
