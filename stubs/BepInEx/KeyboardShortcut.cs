// Stand-in for BepInEx's KeyboardShortcut: a main key plus modifier keys, written as text
// ("L + LeftAlt": main key first, then modifiers) and read back with Deserialize.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BepInEx.Configuration
{
    public struct KeyboardShortcut : IEquatable<KeyboardShortcut>
    {
        public static readonly KeyboardShortcut Empty = new KeyboardShortcut(KeyCode.None);

        private readonly KeyCode[] m_modifiers;

        public KeyboardShortcut(KeyCode mainKey, params KeyCode[] modifiers)
        {
            MainKey = mainKey;
            m_modifiers = mainKey == KeyCode.None ? new KeyCode[0]
                : (modifiers ?? new KeyCode[0]).Where(k => k != KeyCode.None && k != mainKey).Distinct().ToArray();
        }

        public KeyCode MainKey { get; }
        public IEnumerable<KeyCode> Modifiers => m_modifiers ?? Enumerable.Empty<KeyCode>();

        public override string ToString() => string.Join(" + ", new[] { MainKey }.Concat(Modifiers).Select(k => k.ToString()).ToArray());

        // Unreadable text gives Empty.
        public static KeyboardShortcut Deserialize(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return Empty;
            var keys = new List<KeyCode>();
            foreach (string part in text.Split('+'))
            {
                string name = part.Trim();
                if (name.Length == 0 || char.IsDigit(name[0]) || name[0] == '-' || !Enum.IsDefined(typeof(KeyCode), name)) return Empty;
                keys.Add((KeyCode)Enum.Parse(typeof(KeyCode), name));
            }
            return new KeyboardShortcut(keys[0], keys.Skip(1).ToArray());
        }

        public bool Equals(KeyboardShortcut other) =>
            MainKey == other.MainKey && new HashSet<KeyCode>(Modifiers).SetEquals(other.Modifiers);
    }
}
