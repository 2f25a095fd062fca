/*
 * Keeps two process-wide, case-insensitive sets, one of known ids and one of known codes, stored
 * as dictionary keys with unused byte values. It also maps a GameInfo or Application2 item to its
 * TargetStore key, and any other item to null.
 */
using System;
using System.Collections.Concurrent;
using App.Applications;
using Tunnel;

namespace ApiModels;

internal static class ExitKeys
{
    public readonly static ConcurrentDictionary<string, byte> KnownIds = new(StringComparer.OrdinalIgnoreCase);
    public readonly static ConcurrentDictionary<string, byte> KnownCodes = new(StringComparer.OrdinalIgnoreCase);

    public static bool IsKnownId(string? id) => id != null && KnownIds.ContainsKey(id);
    public static bool IsKnownCode(string? code) => !string.IsNullOrEmpty(code) && KnownCodes.ContainsKey(code);
    public static string? ResolveId(object? item) => item switch
    {
        GameInfo game => TargetStore.MakeKey(game.Id),
        Application2 application => TargetStore.MakeAltKey(application.Id),
        _ => null,
    };
}
