namespace ApiClient;

/// <summary>Turns the program's Persian texts back into English while English is the interface language (the reverse of <see cref="Localizer"/>'s tables).</summary>
public static class PersianTextConverter
{
    private static readonly Dictionary<string, string> EnglishTexts = BuildEnglishTexts();

    private static Dictionary<string, string> BuildEnglishTexts()
    {
        var texts = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (var (english, persian) in NamePairs2.PrimaryPairs.Concat(NamePairs.PrimaryPairs))
            texts.TryAdd(persian.Trim(), english);
        return texts;
    }

    public static bool IsConvertible(string? text) => !string.IsNullOrEmpty(text) && text.Any(ch => ch >= '\u0600' && ch <= '\u06FF');

    public static string Convert(string? text)
    {
        if (!IsConvertible(text))
            return text ?? string.Empty;
        var trimmed = text!.Trim();
        if (!EnglishTexts.TryGetValue(trimmed, out var english))
            return text;
        var index = text.IndexOf(trimmed, StringComparison.Ordinal);
        return text[..index] + english + text[(index + trimmed.Length)..];
    }
}
