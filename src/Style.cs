/*
 * Holds a container's appearance settings, stores them as compact Base64 text, and provides
 * translated strings. StyleCodec writes a Style as versioned binary and picks the smallest version
 * that can hold the scales. TryDecode rejects any value that is out of range, has the wrong size
 * or has trailing data. TranslationStore loads per-language JSON dictionaries, preferring a file
 * in its directory over an embedded resource, caches them by canonical language name, and falls
 * back to English and then to the raw key. Translations wires a store to the assembly's folder and
 * resources and to the game's selected language.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using UnityEngine;

namespace ContainerCustomizer
{
    internal sealed class Style
    {
        internal string Name = "", Icon = "";
        internal IconMode IconMode;
        internal BackgroundMode Background;
        internal Color32 Wood = new Color32(255, 255, 255, 255);
        internal Color32 Text = new Color32(255, 255, 255, 255);
        internal Color32 IconColor = new Color32(255, 255, 255, 255);
        internal float TextScale = 1f;
        internal float IconScale = 1f;
        internal bool Faces = true;
        internal bool Lid = true;

        /// <summary>
        /// Every field is a string, enum, struct or primitive, so the shallow copy shares no
        /// mutable state with the original.
        /// </summary>
        internal Style Clone() { return (Style)MemberwiseClone(); }
        /// <summary>
        /// Only the name, icon, background and wood RGB are checked. Text and icon colours, scales,
        /// icon mode, wood alpha, faces and lid do not affect emptiness.
        /// </summary>
        internal bool IsEmpty { get { return Name.Length == 0 && Icon.Length == 0 && Background == BackgroundMode.Transparent && Wood.r == 255 && Wood.g == 255 && Wood.b == 255; } }
    }

    internal static class StyleCodec
    {
        internal const string ZdoKey = "ellavex_cc_style_v1";
        private const byte Version = 4;
        internal const int MaxName = 64, MaxIcon = 12;

        internal static string Encode(Style style)
        {
            using (var ms = new MemoryStream())
            using (var w = new BinaryWriter(ms, Encoding.UTF8))
            {
                // Scales are stored as whole percentages clamped to 50–300, so 1.234 becomes 123
                // and 5 becomes 300.
                var text = Mathf.Clamp(Mathf.RoundToInt(style.TextScale * 100), 50, 300);
                var icon = Mathf.Clamp(Mathf.RoundToInt(style.IconScale * 100), 50, 300);
                // A non-default icon scale needs version 4. Otherwise text up to 160% fits in a
                // single byte as version 2, and anything larger takes a ushort as version 3.
                // Version 1 is never written but is still accepted when decoding.
                byte version = icon != 100 ? (byte)4 : text <= 160 ? (byte)2 : (byte)3;
                w.Write(version);
                // Names and icons lose angle brackets and are cut to their character limits before
                // being written as length-prefixed UTF-8.
                w.Write(Trim(style.Name, MaxName)); w.Write(Trim(style.Icon, MaxIcon));
                w.Write((byte)style.IconMode); w.Write((byte)style.Background);
                WriteColor(w, style.Wood); WriteColor(w, style.Text); WriteColor(w, style.IconColor);
                w.Write(style.Faces); w.Write(style.Lid);
                // The field order here must match TryDecode exactly, since the format carries no
                // field tags.
                if (version == 2) w.Write((byte)text); else w.Write((ushort)text);
                if (version >= 4) w.Write((ushort)icon);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        internal static bool TryDecode(string value, out Style style)
        {
            style = null;
            // Oversized input is rejected before any Base64 decoding or allocation.
            if (string.IsNullOrEmpty(value) || value.Length > 1024) return false;
            try
            {
                var bytes = Convert.FromBase64String(value);
                if (bytes.Length > 768) return false;
                using (var ms = new MemoryStream(bytes))
                using (var r = new BinaryReader(ms, Encoding.UTF8))
                {
                    var version = r.ReadByte();
                    if (version < 1 || version > 4) return false;
                    var s = new Style { Name = r.ReadString(), Icon = r.ReadString() };
                    if (s.Name.Length > MaxName || s.Icon.Length > MaxIcon) return false;
                    s.IconMode = (IconMode)r.ReadByte(); s.Background = (BackgroundMode)r.ReadByte();
                    // Enum bytes above 2 are refused, so no undefined mode reaches the Style.
                    if ((byte)s.IconMode > 2 || (byte)s.Background > 2) return false;
                    s.Wood = ReadColor(r); s.Text = ReadColor(r); s.IconColor = ReadColor(r);
                    s.Faces = r.ReadBoolean(); s.Lid = r.ReadBoolean();
                    if (version >= 2)
                    {
                        var text = version >= 3 ? r.ReadUInt16() : r.ReadByte();
                        // Version 2 caps text at 160%, matching the range Encode writes as a byte.
                        if (text < 50 || text > (version >= 3 ? 300 : 160)) return false;
                        s.TextScale = text / 100f;
                    }
                    if (version >= 4)
                    {
                        var icon = r.ReadUInt16();
                        if (icon < 50 || icon > 300) return false;
                        s.IconScale = icon / 100f;
                    }
                    // Leftover bytes mean the data does not match the declared version, so it is
                    // rejected.
                    if (ms.Position != ms.Length) return false;
                    style = s;
                    return true;
                }
            }
            catch (Exception) { return false; }
        }

        private static string Trim(string text, int max)
        {
            // A null value becomes empty, and the cut counts UTF-16 characters, not bytes.
            text = (text ?? "").Replace("<", "").Replace(">", "");
            return text.Length <= max ? text : text.Substring(0, max);
        }
        private static void WriteColor(BinaryWriter writer, Color32 color)
        {
            writer.Write(color.r); writer.Write(color.g); writer.Write(color.b); writer.Write(color.a);
        }
        private static Color32 ReadColor(BinaryReader reader)
        {
            return new Color32(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
        }
    }

    internal sealed class TranslationStore
    {
        private readonly string _directory;
        private readonly Func<string, Stream> _embedded;
        /// <summary>
        /// Keyed by canonical language name, ignoring case. A dictionary that failed to load is
        /// cached as empty.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> _loaded = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        internal TranslationStore(string directory, Func<string, Stream> embedded)
        {
            _directory = directory; _embedded = embedded;
        }

        /// <summary>
        /// Known aliases map to canonical names. Other values are kept only if they contain
        /// letters, digits, spaces, underscores, hyphens or parentheses, so the name used to build
        /// file and resource names cannot contain slashes or dots.
        /// </summary>
        internal static string LanguageName(string language)
        {
            var value = (language ?? "").Trim();
            switch (value.ToLowerInvariant())
            {
                case "": case "en": case "english": return "English";
                case "fr": case "french": return "French";
                case "ru": case "russian": return "Russian";
                case "zh-cn": case "zh-hans": case "zh": case "chinese_simplified":
                case "chinese (simplified)": case "chinese": return "Chinese";
                default: return value.All(c => char.IsLetterOrDigit(c) || c == ' ' || c == '_' || c == '-' ||
                    c == '(' || c == ')') ? value : "English";
            }
        }

        private static Dictionary<string, string> Read(Stream stream)
        {
            if (stream == null) return new Dictionary<string, string>();
            using (stream)
            {
                var serializer = new DataContractJsonSerializer(typeof(Dictionary<string, string>),
                    new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true });
                var dictionary = serializer.ReadObject(stream) as Dictionary<string, string>;
                var result = new Dictionary<string, string>();
                // Keys already beginning with cc_ are kept as they are; all others are converted
                // to token form, so lookups can use tokens throughout.
                if (dictionary != null) foreach (var pair in dictionary)
                    result[pair.Key.StartsWith("cc_", StringComparison.Ordinal) ? pair.Key : Token(pair.Key)] = pair.Value;
                return result;
            }
        }

        private Dictionary<string, string> Load(string language)
        {
            language = LanguageName(language);
            Dictionary<string, string> selected;
            if (_loaded.TryGetValue(language, out selected)) return selected;
            var result = new Dictionary<string, string>();
            try
            {
                var file = Path.Combine(_directory, language + ".json");
                // A file in the override directory wins over the embedded resource. Any failure
                // leaves an empty dictionary, which is cached and not retried for this store's
                // lifetime.
                result = File.Exists(file) ? Read(File.OpenRead(file)) : Read(_embedded(language));
            }
            catch (Exception) { }
            // For English, missing or blank entries are filled from the embedded English file, so
            // a partial override still has every key.
            if (language == "English")
                foreach (var pair in Read(_embedded("English")))
                {
                    string existing;
                    if (!result.TryGetValue(pair.Key, out existing) || string.IsNullOrWhiteSpace(existing)) result[pair.Key] = pair.Value;
                }
            _loaded[language] = result;
            return result;
        }

        /// <summary>
        /// Letters, digits and underscores are kept, dots and colons become underscores, and
        /// anything else becomes _u plus four hex digits. For example, "icon.Big box" becomes
        /// "cc_icon_Big_u0020box".
        /// </summary>
        internal static string Token(string key)
        {
            var builder = new StringBuilder("cc_");
            foreach (var c in key)
            {
                if  (c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z' || c >= '0' && c <= '9' || c == '_') builder.Append(c);
                else if (c == '.' || c == ':') builder.Append('_');
                else builder.Append("_u").Append(((int)c).ToString("x4"));
            }
            return builder.ToString();
        }

        private static bool Lookup(Dictionary<string, string> values, string key, out string value)
        {
            // The raw-key lookup covers callers that already pass a cc_ key, which Token would
            // otherwise turn into cc_cc_.
            return values.TryGetValue(Token(key), out value) || values.TryGetValue(key, out value);
        }

        internal string Get(string language, string key)
        {
            string value;
            if (Lookup(Load(language), key, out value) && !string.IsNullOrWhiteSpace(value)) return value;
            // Blank values in the requested language fall through to English, and the key itself
            // is returned when neither language has an entry.
            return Lookup(Load("English"), key, out value) ? value : key;
        }

        internal string SearchNames(string language, string icon)
        {
            // Joins the icon's name in the four built-in languages plus the requested one, with
            // duplicates removed ignoring case. Untranslated names contribute the raw key.
            return string.Join(" ", new[] { "English", "French", "Russian", "Chinese", language }
                .Distinct(StringComparer.OrdinalIgnoreCase).Select(name => Get(name, "icon." + icon)));
        }
    }

    internal static class Translations
    {
        /// <summary>
        /// Re-evaluated on every access, so a language change in the game takes effect immediately.
        /// The cache is per language and is not cleared.
        /// </summary>
        internal static string Language { get { return TranslationStore.LanguageName(GameLocalization.SelectedLanguage()); } }
        private static readonly TranslationStore Store = new TranslationStore(
            Path.Combine(Path.GetDirectoryName(typeof(Translations).Assembly.Location), "Translations", "ContainerCustomizer"),
            language => typeof(Translations).Assembly.GetManifestResourceStream("ContainerCustomizer.Translations." + language + ".json"));

        internal static string Get(string key) { return Store.Get(Language, key); }
        internal static string SearchNames(string language, string icon) { return Store.SearchNames(language, icon); }
    }
}
