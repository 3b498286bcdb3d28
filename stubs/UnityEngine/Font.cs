// Stand-in for UnityEngine's Font. The host declares the installed OS fonts (InstalledFontNames).
// A builtin font (Resources.GetBuiltinResource) covers characters below U+2E80; an OS font covers every character.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Font : Object
    {
        // Host-only: the OS fonts the machine has; default none.
        public static List<string> InstalledFontNames = new List<string>();

        internal bool builtin;
        Material fontMaterial;

        public Font(string name) { this.name = name; }

        public string[] fontNames { get; set; } = new string[0];

        // The font's texture material, made on first use.
        public Material material =>
            fontMaterial ?? (fontMaterial = new Material(Shader.Find("GUI/Text Shader")) { name = "Font Material", mainTexture = new Texture2D(1, 1) });

        public bool HasCharacter(char c) => !builtin || c < '\u2E80';

        public static string[] GetOSInstalledFontNames() => InstalledFontNames.ToArray();

        // A font for the first installed name, else null.
        public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size)
        {
            var found = fontnames?.FirstOrDefault(n => InstalledFontNames.Contains(n));
            if (found == null) return null;
            return new Font(found) { fontNames = fontnames.ToArray() };
        }
    }
}
