// Stand-in for the game's Localization: word tables per language (the game loads them from its data,
// here the host adds them) and "$token" replacement in the selected language, falling back to English.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class Localization
{
    private static Localization s_instance;
    private static readonly Regex Token = new Regex(@"\$([A-Za-z0-9_]+)");

    private readonly Dictionary<string, Dictionary<string, string>> m_words = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
    private string m_language = "English";

    public static Localization instance => s_instance ?? (s_instance = new Localization());

    public string GetSelectedLanguage() => m_language;

    // Host/game: selects the language used by Localize (e.g. "English", "German", "Chinese").
    public void SetLanguage(string language) => m_language = string.IsNullOrEmpty(language) ? "English" : language;

    // Host/game: adds one word; the key is the token without or with its leading '$'.
    public void AddWord(string language, string key, string value)
    {
        if (!m_words.TryGetValue(language, out Dictionary<string, string> table)) m_words[language] = table = new Dictionary<string, string>();
        table[key.TrimStart('$')] = value;
    }

    public string Localize(string text)
    {
        if (string.IsNullOrEmpty(text)) return text ?? "";
        return Token.Replace(text, match =>
        {
            string key = match.Groups[1].Value;
            return Find(m_language, key) ?? Find("English", key) ?? match.Value;
        });
    }

    private string Find(string language, string key) =>
        m_words.TryGetValue(language, out Dictionary<string, string> table) && table.TryGetValue(key, out string value) ? value : null;
}
