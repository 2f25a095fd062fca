/*
 * Translates interface text into Persian while Persian is the active language and passes it
 * through unchanged otherwise. The static constructor fills an exact-text table from two pair
 * sources, with NamePairs2 winning on duplicate keys, and compiles regex templates from both
 * sources. Translate checks a short-phrase table first and falls back to TranslateText.
 * TranslateText tries the exact-text table, then the first matching pattern, whose captured groups
 * are themselves translated or passed through TranslateName. ChangeLanguage raises Changed only
 * when the normalized language actually differs, while SetLanguage updates without notifying
 * anyone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Resources;

namespace ApiClient;

/// <summary>
/// English/Persian interface text localization. Text is only translated while Persian is
/// the active language; otherwise it is returned unchanged.
/// </summary>
public static class Localizer
{
    public const string EnglishCode = "en";
    public const string PersianCode = "fa";

    /// <summary>
    /// Keyed on trimmed source text and compared case-insensitively; it is filled only by the
    /// static constructor.
    /// </summary>
    private static readonly Dictionary<string, string> Translations = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Order matters here: NamePairs2 patterns precede NamePairs patterns, and TranslateText stops
    /// at the first pattern that matches.
    /// </summary>
    private static readonly List<(Regex Pattern, string Template)> PatternTranslations = new();

    private static readonly Dictionary<string, string> ShortTranslations = new(StringComparer.OrdinalIgnoreCase)
    {
        [StringTable.ShortKey1()] = StringTable.ShortValue1(),
        [StringTable.ShortKey2()] = StringTable.ShortValue2(),
        [StringTable.ShortKey3()] = StringTable.ShortValue3(),
    };

    /// <summary>
    /// TranslatedNames and SourceNames are parallel arrays: the name at index i in SourceNames
    /// translates to index i here, so both must keep the same length and order.
    /// </summary>
    private static readonly string[] TranslatedNames =
    {
        StringTable.TranslatedName1(), StringTable.TranslatedName2(), StringTable.TranslatedName3(),
        StringTable.TranslatedName4(), StringTable.TranslatedName5(), StringTable.TranslatedName6(),
        StringTable.TranslatedName7(), StringTable.TranslatedName8(), StringTable.TranslatedName9(),
        StringTable.TranslatedName10(), StringTable.TranslatedName11(), StringTable.TranslatedName12(),
    };

    private static readonly string[] SourceNames =
    {
        StringTable.SourceName1(), StringTable.SourceName2(), StringTable.SourceName3(),
        StringTable.SourceName4(), StringTable.SourceName5(), StringTable.SourceName6(),
        StringTable.SourceName7(), StringTable.SourceName8(), StringTable.SourceName9(),
        StringTable.SourceName10(), StringTable.SourceName11(), StringTable.SourceName12(),
    };

    private static readonly Regex NamePattern = new(
        StringTable.NamePattern(),
        RegexOptions.Compiled | RegexOptions.CultureInvariant);

    /// <summary>
    /// Each entry holds a set of forms plus an optional extra string, and GetVariants returns an
    /// entry only when its form count equals the caller's count.
    /// </summary>
    private static readonly Dictionary<string, (string[], string?)> Variants = new(StringComparer.OrdinalIgnoreCase)
    {
        [StringTable.VariantKey1()] = (new[] { StringTable.VariantForm1A(), StringTable.VariantForm1B() }, null),
        [StringTable.VariantKey2()] = (new[] { StringTable.VariantForm2A(), StringTable.VariantForm2B() }, StringTable.VariantExtra2()),
    };

    /// <summary>
    /// Starts at the same non-Persian value that Normalize returns for any unrecognised input.
    /// </summary>
    public static string Language { get; private set; } = StringTable.TextAt10919();

    public static bool IsPersian => Language == StringTable.TextAt10917();

    public static event Action? Changed;

    static Localizer()
    {
        foreach (var (source, translation) in NamePairs2.PrimaryPairs)
        {
            // The indexer assignment lets a later duplicate within NamePairs2 overwrite an earlier
            // one.
            Translations[source.Trim()] = translation;
        }

        foreach (var (source, translation) in NamePairs.PrimaryPairs)
        {
            // TryAdd keeps any NamePairs2 translation for the same trimmed key, so NamePairs only
            // fills gaps.
            Translations.TryAdd(source.Trim(), translation);
        }

        foreach (var (pattern, template) in NamePairs2.SecondaryPairs.Concat(NamePairs.SecondaryPairs))
        {
            try
            {
                // A pattern that fails to compile is dropped by the catch, so one bad pair cannot
                // fail the static constructor and make every Localizer member throw
                // TypeInitializationException.
                PatternTranslations.Add((new Regex(pattern, RegexOptions.Compiled | RegexOptions.CultureInvariant), template));
            }
            catch
            {
                // Invalid patterns are skipped.
            }
        }
    }

    /// <summary>
    /// Replaces a known name inside text matched by the name pattern with its translation.
    /// </summary>
    private static string TranslateName(string text)
    {
        var match = NamePattern.Match(text);
        if (!match.Success)
        {
            return text;
        }

        // Array.IndexOf compares with default, case-sensitive string equality. On a hit, the
        // output is group 2, a separator, the translated name, a separator and group 3, so group
        // 1's own text is not kept.
        var index = Array.IndexOf(SourceNames, match.Groups[1].Value);
        if (index >= 0)
        {
            return match.Groups[2].Value + StringTable.TextAt7070() + TranslatedNames[index]
                   + StringTable.TextAt7070() + match.Groups[3].Value;
        }

        return text;
    }

    public static string Translate(string text)
    {
        if (!IsPersian || string.IsNullOrWhiteSpace(text))
        {
            // A null input becomes an empty string, and whitespace-only text comes back as given.
            return text ?? string.Empty;
        }

        // The short table is looked up with the trimmed key, but on a hit the table value alone is
        // returned, without the input's surrounding whitespace.
        if (!ShortTranslations.TryGetValue(text.Trim(), out var translation))
        {
            return TranslateText(text);
        }

        return translation;
    }

    public static (string[], string?)? GetVariants(string key, int count)
    {
        if (!IsPersian)
        {
            return null;
        }

        // Whitespace is stripped before lookup, so a key written with or without spaces finds the
        // same entry.
        var compactKey = new string(key.Where(c => !char.IsWhiteSpace(c)).ToArray());
        // A count mismatch also yields null; for example, asking for count 3 against a two-form
        // entry returns null.
        if (!Variants.TryGetValue(compactKey, out var variants) || variants.Item1.Length != count)
        {
            return null;
        }

        return variants;
    }

    public static void SetLanguage(string language)
    {
        // Raises no Changed event.
        Language = Normalize(language);
    }

    public static void ChangeLanguage(string language)
    {
        var normalized = Normalize(language);
        // The comparison uses the normalized value, so switching between two unrecognised codes
        // maps both to the default and raises nothing.
        if (normalized == Language)
        {
            return;
        }

        Language = normalized;
        Changed?.Invoke();
    }

    private static string Normalize(string language)
    {
        // Only a case-insensitive match with the Persian value survives; anything else, null
        // included, maps to the default.
        if (!string.Equals(language, StringTable.TextAt10917(), StringComparison.OrdinalIgnoreCase))
        {
            return StringTable.TextAt10919();
        }

        return StringTable.TextAt10917();
    }

    /// <summary>
    /// Translates text through the exact-text table, then through the pattern templates whose
    /// captured groups are translated in turn. Surrounding whitespace is preserved.
    /// </summary>
    public static string TranslateText(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text ?? string.Empty;
        }

        if (!IsPersian)
        {
            return text;
        }

        var trimmed = text.Trim();
        // Trimmed text longer than 600 characters is returned untouched without any lookup.
        if (trimmed.Length == 0 || trimmed.Length > 600)
        {
            return text;
        }

        if (Translations.TryGetValue(trimmed, out var exact))
        {
            return ReplaceTrimmed(text, trimmed, exact);
        }

        foreach (var (pattern, template) in PatternTranslations)
        {
            var match = pattern.Match(trimmed);
            if (match.Success)
            {
                var result = template;
                // Groups run from the highest number down to 1, and each replaces every
                // placeholder made of PlaceholderOpen, the group number and PlaceholderClose.
                // Group 0, the whole match, is never substituted.
                for (var group = match.Groups.Count - 1; group >= 1; group--)
                {
                    var value = match.Groups[group].Value;
                    // The raw group value is looked up without trimming, so captured surrounding
                    // spaces miss keys that were stored trimmed.
                    if (Translations.TryGetValue(value, out var groupTranslation))
                    {
                        value = groupTranslation;
                    }
                    else
                    {
                        value = TranslateName(value);
                    }

                    result = result.Replace(StringTable.PlaceholderOpen() + group.ToString() + StringTable.PlaceholderClose(), value);
                }

                return ReplaceTrimmed(text, trimmed, result);
            }
        }

        return text;
    }

    private static string ReplaceTrimmed(string text, string trimmed, string replacement)
    {
        // A reference match or equal length means the text had no surrounding whitespace, so the
        // replacement stands alone. Otherwise it is spliced in place; for example, "  Save " with
        // replacement X gives "  X ".
        if ((object)text == trimmed || text.Length == trimmed.Length)
        {
            return replacement;
        }

        var index = text.IndexOf(trimmed, StringComparison.Ordinal);
        if (index < 0)
        {
            return replacement;
        }

        return text.Substring(0, index) + replacement + text.Substring(index + trimmed.Length);
    }
}
