using System.Windows;
using Microsoft.Win32;

namespace ApiModels;

/// <summary>Refuses an action while the client's own files wait in Windows' delete-at-restart list, that is while an uninstall waits for a restart.</summary>
public static class PendingUninstallGuard
{
    public static Task<bool> ConfirmAsync(Window owner, string action, bool emptyOk)
    {
        if (!IsPending(ReadPendingOperations(), AppContext.BaseDirectory, emptyOk))
        {
            return Task.FromResult(true);
        }
        MessageBoxHelper.ShowTitled("Nordevio", $"Nordevio is being removed and waits for a restart, so {action} cannot be sent now.", owner);
        return Task.FromResult(false);
    }

    // PendingFileRenameOperations holds (source, target) pairs; an empty target deletes the source at the next restart.
    internal static bool IsPending(string[] operations, string folder, bool emptyOk)
    {
        for (var i = 0; i + 1 < operations.Length; i += 2)
        {
            if (!emptyOk && operations[i + 1].Length == 0 && operations[i].TrimStart('\\', '?').StartsWith(folder, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    private static string[] ReadPendingOperations()
    {
        try
        {
            using var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager");
            return key?.GetValue("PendingFileRenameOperations") as string[] ?? [];
        }
        catch (PlatformNotSupportedException)
        {
            return [];
        }
    }
}
