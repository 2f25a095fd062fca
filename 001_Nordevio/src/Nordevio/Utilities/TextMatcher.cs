/*
 * Fuzzy-matches a search query against a title, an artist and extra text, tolerating Arabic-script
 * spelling variants and Latin transliterations. Normalize first folds both sides to lowercase
 * letters and digits separated by single spaces. IsMatch then escalates through three tests: a
 * plain substring check, a retry after known words are swapped through the lookup table, and a
 * per-word comparison of consonant skeletons built by CollapsePhonetics, which allows one edit on
 * longer words. MatchScore adds an exact-equality tier above IsMatch. All members are static, and
 * the only shared state is the lookup table, which nothing here modifies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Resources;

namespace App.Multimedia;

public static class TextMatcher
{
    /// <summary>
    /// Keys and values come from StringTable, and several keys share one value. Lookups use ordinal
    /// comparison on already normalized text, so a key is only found if it is written in
    /// Normalize's output form. Because the initializer uses indexer assignment, a repeated key
    /// does not throw: the later entry overwrites the earlier one.
    /// </summary>
    private static readonly Dictionary<string, string> BuiltInPersianTransliterations = new(StringComparer.Ordinal)
    {
        [StringTable.LoadString5337()] = StringTable.LoadString5338(),
        [StringTable.LoadString5339()] = StringTable.LoadString5338(),
        [StringTable.LoadString5340()] = StringTable.LoadCachedString924(),
        [StringTable.LoadString5341()] = StringTable.LoadCachedString924(),
        [StringTable.LoadString5342()] = StringTable.LoadString5343(),
        [StringTable.LoadString5344()] = StringTable.LoadString5343(),
        [StringTable.LoadString5345()] = StringTable.LoadCachedString859(),
        [StringTable.LoadString5346()] = StringTable.LoadCachedString859(),
        [StringTable.LoadString5347()] = StringTable.LoadCachedString811(),
        [StringTable.LoadString5348()] = StringTable.LoadString5349(),
        [StringTable.LoadString5350()] = StringTable.LoadCachedString851(),
        [StringTable.LoadString5351()] = StringTable.LoadCachedString901(),
        [StringTable.LoadString5352()] = StringTable.LoadCachedString901(),
        [StringTable.LoadString5353()] = StringTable.LoadCachedString900(),
        [StringTable.LoadString5354()] = StringTable.LoadCachedString922(),
        [StringTable.LoadString5355()] = StringTable.LoadString5356(),
        [StringTable.LoadString5357()] = StringTable.LoadString5356(),
        [StringTable.LoadString5358()] = StringTable.LoadString5359(),
        [StringTable.LoadString5360()] = StringTable.LoadString5361(),
        [StringTable.TransliterationSource20()] = StringTable.LoadCachedString926(),
        [StringTable.LoadString5362()] = StringTable.LoadString5363(),
        [StringTable.TransliterationSource22()] = StringTable.TransliterationTarget22(),
        [StringTable.LoadString5364()] = StringTable.TransliterationTarget23(),
        [StringTable.TransliterationSource24()] = StringTable.LoadString5365(),
        [StringTable.LoadString5366()] = StringTable.LoadString5367(),
        [StringTable.LoadString5368()] = StringTable.LoadString5367(),
        [StringTable.TransliterationSource27()] = StringTable.LoadString5369(),
        [StringTable.LoadString5370()] = StringTable.LoadString5371(),
        [StringTable.LoadString5372()] = StringTable.LoadString5373(),
        [StringTable.LoadString5374()] = StringTable.LoadString5375(),
        [StringTable.LoadString5376()] = StringTable.LoadString5377(),
        [StringTable.LoadString5378()] = StringTable.LoadString5379(),
        [StringTable.LoadString5380()] = StringTable.TextAt11114(),
        [StringTable.LoadString5381()] = StringTable.LoadString5382(),
        [StringTable.LoadString5383()] = StringTable.LoadCachedString913(),
        [StringTable.LoadString5384()] = StringTable.LoadCachedString913(),
        [StringTable.LoadString5385()] = StringTable.LoadCachedString1073(),
        [StringTable.TransliterationSource38()] = StringTable.TransliterationTarget38(),
        [StringTable.LoadString5386()] = StringTable.LoadString5387(),
    };

    public static string Normalize(string value)
    {
        // Null, empty or whitespace-only input gives the empty string, which IsMatch treats as
        // matching anything and MatchScore scores as 0.
        if (string.IsNullOrWhiteSpace(value)) return string.Empty;
        var builder = new StringBuilder(value.Length);
        // Starting as true means leading separators add no space, and any run of separators
        // collapses to one space.
        var previousSpace = true;

        foreach (var raw in value.Trim())
        {
            // Combining marks, superscript alef and tatweel are removed outright rather than
            // turned into a space, so a word written with diacritics stays one word.
            var ignorable = (raw >= '\u064B' && raw <= '\u065F') ||
                            raw == '\u0670' || raw == '\u0640';
            if (ignorable) continue;

            var ch = raw;
            if (ch >= '\u0660' && ch <= '\u0669') ch = (char)('0' + (ch - '\u0660'));
            else if (ch >= '\u06F0' && ch <= '\u06F9') ch = (char)('0' + (ch - '\u06F0'));
            // Arabic letter forms are folded into Persian ones: yeh variants become Persian yeh,
            // Arabic kaf becomes keheh, teh marbuta and heh-with-yeh become heh, hamza and wasla
            // alefs become bare alef, and waw-with-hamza becomes waw.
            ch = ch switch
            {
                'ي' or 'ى' or 'ئ' => 'ی',
                'ك' => 'ک',
                'ة' or 'ۀ' => 'ه',
                'أ' or 'إ' or 'ٱ' => 'ا',
                'ؤ' => 'و',
                _ => ch,
            };

            // Any other character, such as punctuation or whitespace, acts only as a word
            // separator.
            if (char.IsLetterOrDigit(ch))
            {
                builder.Append(char.ToLowerInvariant(ch));
                previousSpace = false;
            }
            else if (!previousSpace)
            {
                builder.Append(' ');
                previousSpace = true;
            }
        }

        // The final Trim drops the single space left by a trailing separator, so "Hello,  World!"
        // becomes "hello world".
        return builder.ToString().Trim();
    }

    /// <summary>
    /// One character in the Arabic block U+0600 to U+06FF is enough to return true.
    /// </summary>
    public static bool HasArabicScript(string value)
        => !string.IsNullOrEmpty(value) && value.Any(ch => ch >= '\u0600' && ch <= '\u06FF');

    public static bool IsMatch(string input, string title, string artist = null, IEnumerable<string> extra = null)
    {
        var normalizedInput = Normalize(input);
        if (normalizedInput.Length == 0) return true;

        // Null title, artist or extra interpolate as empty, and Normalize collapses the resulting
        // extra spaces.
        var normalizedSource = Normalize(
            $"{title} {artist} {string.Join(' ', extra ?? Array.Empty<string>())}");
        if (normalizedSource.Contains(normalizedInput, StringComparison.Ordinal)) return true;
        // Queries without Arabic script stop here, so the fuzzy stages apply only to Arabic-script
        // input.
        if (!HasArabicScript(normalizedInput)) return false;

        var transliteratedInput = TransliterateKnownWords(normalizedInput);
        if (normalizedSource.Contains(transliteratedInput, StringComparison.Ordinal)) return true;

        // Source words that collapse to nothing, such as all-vowel words, are dropped so they
        // cannot match every query.
        var sourceWords = normalizedSource.Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Select(CollapsePhonetics)
            .Where(w => w.Length > 0)
            .ToList();
        if (sourceWords.Count == 0) return false;

        // Every query word must match somewhere. A word the table turned into Latin text needs an
        // exact substring hit, while an Arabic-script word is compared by skeleton.
        foreach (var query in transliteratedInput.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            if (!HasArabicScript(query))
            {
                if (!normalizedSource.Contains(query, StringComparison.Ordinal)) return false;
                continue;
            }

            var collapsed = CollapsePhonetics(query);
            // A query word made only of vowel letters collapses to empty and fails the whole match
            // instead of matching everything.
            if (collapsed.Length == 0) return false;
            if (!sourceWords.Any(source => ContainsOrNear(source, collapsed))) return false;
        }

        return true;
    }

    /// <summary>
    /// Returns 2 when the normalized or transliterated query equals the whole title or artist, 1
    /// when IsMatch succeeds and 0 otherwise. No extra text is passed on, so only title and artist
    /// are searched.
    /// </summary>
    public static int MatchScore(string input, string title, string artist = null)
    {
        var normalizedInput = Normalize(input);
        if (normalizedInput.Length == 0) return 0;

        var normalizedTitle = Normalize(title);
        var normalizedArtist = Normalize(artist);
        // Transliteration is applied only to Arabic-script queries, the same condition IsMatch
        // uses.
        var transliteratedInput = HasArabicScript(normalizedInput) ? TransliterateKnownWords(normalizedInput) : normalizedInput;

        if (normalizedInput == normalizedTitle || normalizedInput == normalizedArtist ||
            transliteratedInput == normalizedTitle || transliteratedInput == normalizedArtist)
            return 2;

        return IsMatch(input, title, artist) ? 1 : 0;
    }

    /// <summary>
    /// The whole phrase is looked up first, so a multi-word entry takes precedence. Otherwise each
    /// word is replaced on its own, and words with no entry are kept unchanged.
    /// </summary>
    private static string TransliterateKnownWords(string value)
    {
        if (BuiltInPersianTransliterations.TryGetValue(value, out var full)) return full;
        var words = value.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        for (var i = 0; i < words.Length; i++)
            if (BuiltInPersianTransliterations.TryGetValue(words[i], out var mapped))
                words[i] = mapped;
        return string.Join(' ', words);
    }

    /// <summary>
    /// The edit-distance fallback applies only when both skeletons have at least four characters.
    /// Shorter ones must match as substrings, which avoids loose hits on tiny words; for example,
    /// "mhmd" against "mhmt" gives distance 1 and matches.
    /// </summary>
    private static bool ContainsOrNear(string source, string target)
        => source.Contains(target, StringComparison.Ordinal) ||
           (target.Length >= 4 && source.Length >= 4 && LevenshteinDistance(source, target) <= 1);

    /// <summary>
    /// Maps Arabic-script and Latin letters onto one consonant alphabet and drops vowels and
    /// semivowels in both scripts. The uppercase C, X, J and S stand for ch, kh, zh and sh; since
    /// the input is already lowercased, they cannot collide with plain letters. For example,
    /// "khaneh" gives X, n, h, and خانه gives X, n, h as well.
    /// </summary>
    private static string CollapsePhonetics(string value)
    {
        var builder = new StringBuilder(value.Length);
        for (var i = 0; i < value.Length; i++)
        {
            var ch = value[i];
            // At the last character, next is '\0', so no digraph test can succeed and nothing past
            // the end is consumed.
            var next = i + 1 < value.Length ? value[i + 1] : '\0';
            switch (ch)
            {
                case 'a': case 'e': case 'i': case 'o': case 'u': case 'v': case 'w': case 'y':
                case 'ء': case 'آ': case 'ا': case 'ع': case 'و': case 'ی':
                    break;
                case 'ب': AppendUnique(builder, 'b'); break;
                case 'پ': AppendUnique(builder, 'p'); break;
                case 'ت': case 'ط': AppendUnique(builder, 't'); break;
                case 'ث': case 'س': case 'ص': AppendUnique(builder, 's'); break;
                case 'ج': AppendUnique(builder, 'j'); break;
                case 'چ': AppendUnique(builder, 'C'); break;
                case 'ح': case 'ه': AppendUnique(builder, 'h'); break;
                case 'خ': AppendUnique(builder, 'X'); break;
                case 'د': AppendUnique(builder, 'd'); break;
                case 'ذ': case 'ز': case 'ض': case 'ظ': AppendUnique(builder, 'z'); break;
                case 'ر': AppendUnique(builder, 'r'); break;
                case 'ژ': AppendUnique(builder, 'J'); break;
                case 'ش': AppendUnique(builder, 'S'); break;
                case 'ف': AppendUnique(builder, 'f'); break;
                case 'غ': case 'ق': case 'گ': AppendUnique(builder, 'g'); break;
                case 'ک': AppendUnique(builder, 'k'); break;
                case 'ل': AppendUnique(builder, 'l'); break;
                case 'م': AppendUnique(builder, 'm'); break;
                case 'ن': AppendUnique(builder, 'n'); break;
                // A 'c' becomes C before 'h' and k before 'k', consuming the pair in both cases.
                // Before e, i or y it becomes a soft s without consuming the next character;
                // anywhere else it becomes k.
                case 'c':
                    if (next == 'h') { AppendUnique(builder, 'C'); i++; }
                    else if (next == 'k') { AppendUnique(builder, 'k'); i++; }
                    else if (next is 'e' or 'i' or 'y') AppendUnique(builder, 's');
                    else AppendUnique(builder, 'k');
                    break;
                case 's': if (next == 'h') { AppendUnique(builder, 'S'); i++; } else AppendUnique(builder, 's'); break;
                case 'k': if (next == 'h') { AppendUnique(builder, 'X'); i++; } else AppendUnique(builder, 'k'); break;
                case 'z': if (next == 'h') { AppendUnique(builder, 'J'); i++; } else AppendUnique(builder, 'z'); break;
                // "gh" is consumed as a single g, the same code that غ maps to.
                case 'g': if (next == 'h') i++; AppendUnique(builder, 'g'); break;
                case 'p': if (next == 'h') { AppendUnique(builder, 'f'); i++; } else AppendUnique(builder, 'p'); break;
                case 'q': AppendUnique(builder, 'g'); break;
                case 'x': AppendUnique(builder, 'k'); AppendUnique(builder, 's'); break;
                // Other ASCII letters and digits pass through unchanged, and any other character,
                // such as an unlisted letter, is dropped.
                default:
                    if ((ch is >= 'a' and <= 'z') || char.IsDigit(ch)) AppendUnique(builder, ch);
                    break;
            }
        }
        return builder.ToString();
    }

    private static void AppendUnique(StringBuilder builder, char ch)
    {
        // Only the last character is checked. Because skipped vowels leave nothing behind, "bab"
        // collapses to "b".
        if (builder.Length == 0 || builder[^1] != ch) builder.Append(ch);
    }

    /// <summary>
    /// Uses two rolling rows for O(n·m) time and O(m) space. After the final swap, previous holds
    /// the last computed row, and an empty left returns right.Length.
    /// </summary>
    private static int LevenshteinDistance(string left, string right)
    {
        var previous = new int[right.Length + 1];
        var current = new int[right.Length + 1];
        for (var i = 0; i <= right.Length; i++) previous[i] = i;
        for (var row = 1; row <= left.Length; row++)
        {
            current[0] = row;
            for (var col = 1; col <= right.Length; col++)
            {
                var cost = left[row - 1] == right[col - 1] ? 0 : 1;
                // Takes the cheapest of an insertion, a deletion, or a substitution (free when the
                // characters are equal).
                current[col] = Math.Min(Math.Min(current[col - 1] + 1, previous[col] + 1), previous[col - 1] + cost);
            }
            (previous, current) = (current, previous);
        }
        return previous[right.Length];
    }
}
