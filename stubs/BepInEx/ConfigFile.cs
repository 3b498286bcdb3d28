// Stand-in for BepInEx's ConfigFile: binds typed entries to "[Section] Key = value" lines of an INI-like
// .cfg file. A value found in the file wins over the default; the file is written when an entry is first
// bound and whenever a value changes. Values the file holds for entries not (yet) bound are kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly List<ConfigEntryBase> m_entries = new List<ConfigEntryBase>();
        // (section, key) -> text read from the file, kept for entries not yet bound
        private readonly Dictionary<(string, string), string> m_orphans = new Dictionary<(string, string), string>();

        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            if (File.Exists(configPath)) Read();
            if (saveOnInit) Save();
        }

        public string ConfigFilePath { get; }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description ?? ""));

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null)
        {
            ConfigEntryBase existing = m_entries.FirstOrDefault(e => e.Section == section && e.Key == key);
            if (existing != null)
                return existing as ConfigEntry<T> ?? throw new ArgumentException("[" + section + "] " + key + " is already bound as " + existing.SettingType.Name);
            if (!TomlText.Supports(typeof(T))) throw new ArgumentException("Setting type not supported: " + typeof(T).Name);
            var entry = new ConfigEntry<T>(this, section, key, defaultValue, configDescription ?? new ConfigDescription(""));
            if (m_orphans.TryGetValue((section, key), out string text))
            {
                m_orphans.Remove((section, key));
                try { entry.Load((T)TomlText.Parse(text, typeof(T))); } catch (FormatException) { } catch (ArgumentException) { } catch (OverflowException) { }
            }
            m_entries.Add(entry);
            Save();
            return entry;
        }

        public void Save()
        {
            var text = new StringBuilder();
            var sections = m_entries.Select(e => e.Section).Concat(m_orphans.Keys.Select(k => k.Item1)).Distinct().OrderBy(s => s, StringComparer.Ordinal);
            foreach (string section in sections)
            {
                text.Append('[').Append(section).Append("]\n");
                foreach (ConfigEntryBase entry in m_entries.Where(e => e.Section == section).OrderBy(e => e.Key, StringComparer.Ordinal))
                {
                    text.Append('\n');
                    foreach (string line in entry.Description.Description.Split('\n'))
                        if (line.Trim().Length > 0) text.Append("## ").Append(line.TrimEnd('\r')).Append('\n');
                    text.Append("# Setting type: ").Append(entry.SettingType.Name).Append('\n');
                    text.Append("# Default value: ").Append(TomlText.Write(entry.DefaultValue)).Append('\n');
                    if (entry.Description.AcceptableValues != null) text.Append("# ").Append(entry.Description.AcceptableValues.ToDescriptionString()).Append('\n');
                    text.Append(entry.Key).Append(" = ").Append(TomlText.Write(entry.BoxedValue)).Append('\n');
                }
                foreach (var orphan in m_orphans.Where(o => o.Key.Item1 == section).OrderBy(o => o.Key.Item2, StringComparer.Ordinal))
                    text.Append('\n').Append(orphan.Key.Item2).Append(" = ").Append(orphan.Value).Append('\n');
                text.Append('\n');
            }
            string directory = Path.GetDirectoryName(ConfigFilePath);
            if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
            File.WriteAllText(ConfigFilePath, text.ToString(), new UTF8Encoding(false));
        }

        private void Read()
        {
            string section = "";
            foreach (string raw in File.ReadAllLines(ConfigFilePath))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]")) { section = line.Substring(1, line.Length - 2).Trim(); continue; }
                int equals = line.IndexOf('=');
                if (equals <= 0) continue;
                m_orphans[(section, line.Substring(0, equals).Trim())] = line.Substring(equals + 1).Trim();
            }
        }
    }

    // The text form of each supported setting type: string (escaped), bool, int, float (invariant
    // culture), enums by name, KeyboardShortcut ("L + LeftAlt").
    internal static class TomlText
    {
        internal static bool Supports(Type type) =>
            type == typeof(string) || type == typeof(bool) || type == typeof(int) || type == typeof(float) || type.IsEnum || type == typeof(KeyboardShortcut);

        internal static string Write(object value)
        {
            switch (value)
            {
                case null: return "";
                case string s: return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");
                case bool b: return b ? "true" : "false";
                case int i: return i.ToString(System.Globalization.CultureInfo.InvariantCulture);
                case float f: return f.ToString(System.Globalization.CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        internal static object Parse(string text, Type type)
        {
            var invariant = System.Globalization.CultureInfo.InvariantCulture;
            if (type == typeof(string)) return Unescape(text);
            if (type == typeof(bool)) return bool.Parse(text);
            if (type == typeof(int)) return int.Parse(text, System.Globalization.NumberStyles.Integer, invariant);
            if (type == typeof(float)) return float.Parse(text, System.Globalization.NumberStyles.Float, invariant);
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(KeyboardShortcut)) return KeyboardShortcut.Deserialize(text);
            throw new ArgumentException("Setting type not supported: " + type.Name);
        }

        private static string Unescape(string text)
        {
            var result = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c != '\\' || i + 1 == text.Length) { result.Append(c); continue; }
                char next = text[++i];
                result.Append(next == 'n' ? '\n' : next == 'r' ? '\r' : next == 't' ? '\t' : next);
            }
            return result.ToString();
        }
    }
}
