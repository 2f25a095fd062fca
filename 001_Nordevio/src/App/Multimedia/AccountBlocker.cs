using System.Diagnostics;
using ApiClient;
using Resources;

namespace App.Multimedia;

/// <summary>
/// Hides the player from the Riot friend list while a Riot game is routed: a Windows Firewall rule blocks the
/// Riot client's chat connection (XMPP, TCP 5223). The rule is taken away again when unblocked or on exit.
/// </summary>
public static class AccountBlocker
{
    private const string RuleName = "Nordevio Riot chat block";
    private static readonly HashSet<string> RiotGameSlugs = new(StringComparer.OrdinalIgnoreCase) { StringTable.LZ(), StringTable.LoadCachedString927(), StringTable.LoadCachedString859() };

    public static bool IsBlocked { get; private set; }

    /// <summary>Whether the game is a Riot game, whose friend list can be hidden.</summary>
    public static bool IsRiotGame(string? slug) => !string.IsNullOrWhiteSpace(slug) && RiotGameSlugs.Contains(slug.Trim().Replace('-', '_'));

    /// <summary>Whether the blocking rule stands in the firewall (also one left by an earlier run).</summary>
    public static bool IsRuleInPlace() => RunNetsh("advfirewall firewall show rule name=\"" + RuleName + "\"") == 0;

    /// <summary>Takes the blocking rule away.</summary>
    public static void Unblock()
    {
        RunNetsh("advfirewall firewall delete rule name=\"" + RuleName + "\"");
        IsBlocked = false;
    }

    public static Task<bool> SetBlockedAsync(bool blocked) => Task.Run(() =>
    {
        bool succeeded;
        if (blocked)
        {
            succeeded = IsRuleInPlace() || RunNetsh("advfirewall firewall add rule name=\"" + RuleName + "\" dir=out action=block protocol=TCP remoteport=5223") == 0;
        }
        else
        {
            Unblock();
            succeeded = !IsRuleInPlace();
        }
        if (succeeded)
            IsBlocked = blocked;
        else
            FileLogger.LogWarning("account", blocked ? "account.friend_list_block_failed" : "account.friend_list_unblock_failed");
        return succeeded;
    });

    public static void ReleaseForApplicationExit()
    {
        if (IsBlocked)
            Unblock();
    }

    private static int RunNetsh(string arguments)
    {
        try
        {
            using var process = Process.Start(new ProcessStartInfo("netsh", arguments) { CreateNoWindow = true, UseShellExecute = false });
            return process is not null && process.WaitForExit(10000) ? process.ExitCode : -1;
        }
        catch (Exception ex)
        {
            FileLogger.LogEventWarning("account", "account.netsh_failed", ex);
            return -1;
        }
    }
}
