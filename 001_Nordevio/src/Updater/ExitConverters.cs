/*
 * Sorts and displays items that may carry a saved exit selection. Each item is turned into a
 * TargetStore key through ExitKeys.ResolveId, and its stored entry plus its membership in the
 * known-id and known-code sets choose a sort rank, a brush and a status text. The converters work
 * one way only, and ConvertBack throws.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Data;
using ApiClient;
using Resources;
using Tunnel;

namespace ApiModels;

public sealed class ExitOrderComparer : IComparer
{
    private readonly IList items;
    public ExitOrderComparer(IList list) { items = list; }

    /// <summary>
    /// Returns 0 for a known id, 1 for an item with a stored entry, and 2 for an item that cannot
    /// be resolved or has no entry, so known items sort first.
    /// </summary>
    private static int Rank(object? item)
    {
        string? id = ExitKeys.ResolveId(item);
        if (id is null) return 2;
        if (ExitKeys.IsKnownId(id)) return 0;
        if (TargetStore.Get(id) is null) return 2;
        return 1;
    }

    public int Compare(object? x, object? y)
    {
        int result = Rank(x).CompareTo(Rank(y));
        // Equal ranks fall back to position in the backing list, which keeps the order stable; for
        // example, two rank-1 items at indexes 5 and 2 order as 2, then 5.
        return result == 0 ? items.IndexOf(x).CompareTo(items.IndexOf(y)) : result;
    }
}

public sealed class ExitBrushConverter : IValueConverter
{
    public object Convert(object? item, Type targetType, object? parameter, CultureInfo culture)
    {
        string? id = ExitKeys.ResolveId(item);
        SavedSelection? entry = id is null ? null : TargetStore.Get(id);
        if (entry is null) return ThemeBrushes.Muted;
        // Known ids take the success brush. Otherwise, an entry whose ExitId is a known code takes
        // the danger brush, and any other entry takes the accent brush.
        return ExitKeys.IsKnownId(id) ? ThemeBrushes.Success : ExitKeys.IsKnownCode(entry.ExitId) ? ThemeBrushes.Danger : ThemeBrushes.AccentBright;
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}

public sealed class ExitTextConverter : IValueConverter
{
    public object Convert(object? item, Type targetType, object? parameter, CultureInfo culture)
    {
        string? id = ExitKeys.ResolveId(item);
        SavedSelection? entry = id is null ? null : TargetStore.Get(id);
        if (entry is null) return StringTable.TextAt9405();
        int count = entry.RelayIds.Count;
        // The count text is a fixed string for exactly one relay; for any other count, including
        // 0, it is the number followed by a suffix.
        string countText = count == 1 ? StringTable.TextAt9423() : $"{count}{StringTable.TextAt9417()}";
        if (ExitKeys.IsKnownId(id)) return StringTable.TextAt9429() + entry.ExitName + StringTable.TextAt9444() + countText;
        if (ExitKeys.IsKnownCode(entry.ExitId)) return StringTable.TextAt9450() + entry.ExitName;
        return entry.ExitName + StringTable.TextAt9444() + countText;
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}
