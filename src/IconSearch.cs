/*
 * Filters Emoji indices for the icon picker by group, type, favorites, recent history and a
 * free-text query. Matches compares accent- and case-folded query terms against one search text
 * per icon, and both are cached until the language or the query changes. ReadHistory and Remember
 * keep the recent list as a comma-separated string of at most 12 known ids.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ContainerCustomizer
{
    internal static class IconSearch
    {
        private static string[] _documents;
        private static string _documentLanguage;
        private static string _lastQuery;
        private static string[] _terms = new string[0];

        /// <summary>
        /// Drops combining accents after FormD decomposition, lowercases letters and digits, and
        /// turns every other character into a space. œ and æ do not decompose, so they are spelled
        /// out. Example: "Peau d’ours" becomes "peau d ours" and "Œufs" becomes "oeufs".
        /// </summary>
        internal static string Normalize(string value)
        {
            StringBuilder result = new StringBuilder();
            string decomposed = (value ?? "").Normalize(NormalizationForm.FormD);
            for (int i = 0; i < decomposed.Length; i++)
            {
                char current = decomposed[i];
                if (CharUnicodeInfo.GetUnicodeCategory(current) == UnicodeCategory.NonSpacingMark) continue;
                if (char.IsLetterOrDigit(current)) result.Append(char.ToLowerInvariant(current));
                else result.Append(' ');
            }

            return result.ToString().Replace("œ", "oe").Replace("æ", "ae");
        }

        internal static bool Matches(int index, string query)
        {
            if (index < 0 || index >= IconAtlas.Emoji.Length) return false;
            string language = Translations.Language;
            if (_documents == null || _documentLanguage != language)
            {
                _documentLanguage = language;
                _documents = new string[IconAtlas.Emoji.Length];
                for (int i = 0; i < _documents.Length; i++)
                    _documents[i] = Normalize(IconAtlas.EmojiNamesFr[i] + " " + IconAtlas.EmojiNamesEn[i] +
                                              " " + IconAtlas.EmojiAliases[i] + " " +
                                              Translations.SearchNames(language, IconAtlas.Emoji[i]));
            }

            if (_lastQuery != query)
            {
                _lastQuery = query;
                _terms = Normalize(query).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            }

            // Each term must occur as a substring; an empty or blank query gives no terms, so
            // every icon matches.
            return _terms.All(term => _documents[index].IndexOf(term, StringComparison.Ordinal) >= 0);
        }

        /// <summary>
        /// Keeps only ids still present in Emoji, drops later duplicates, and stops at 12.
        /// </summary>
        internal static string[] ReadHistory(string stored)
        {
            return (stored ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                                  .Where(id => Array.IndexOf(IconAtlas.Emoji, id) >= 0)
                                  .Distinct()
                                  .Take(12)
                                  .ToArray();
        }

        /// <summary>
        /// Moves the selection to the front and caps the list at 12; for stored ids x,y,z that are
        /// all in Emoji, selecting y gives y,x,z. An unknown selection only cleans the stored list.
        /// </summary>
        internal static string Remember(string stored, string selected)
        {
            if (Array.IndexOf(IconAtlas.Emoji, selected) < 0) return string.Join(",", ReadHistory(stored));
            return string.Join(",", new[] { selected }.Concat(ReadHistory(stored).Where(id => id != selected))
                                                      .Take(12));
        }

        internal static IEnumerable<int> Select(string group, string type, string query, bool favoritesOnly,
            ISet<string> favorites, bool recentOnly, string recent)
        {
            // Recent mode keeps history order, and ReadHistory has already removed unknown ids, so
            // IndexOf never yields -1 here. favorites is read only when favoritesOnly is true.
            IEnumerable<int> source = recentOnly
                ? ReadHistory(recent).Select(id => Array.IndexOf(IconAtlas.Emoji, id))
                : Enumerable.Range(0, IconAtlas.Emoji.Length);
            foreach (int index in source)
            {
                if (group != "all" && IconAtlas.EmojiGroups[index] != group) continue;
                if (type != "all" && IconAtlas.EmojiTypes[index] != type) continue;
                if (favoritesOnly && !favorites.Contains(IconAtlas.Emoji[index])) continue;
                if (!Matches(index, query)) continue;
                yield return index;
            }
        }
    }
}
