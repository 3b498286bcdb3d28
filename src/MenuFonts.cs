using System;
using System.Linq;
using UnityEngine;

namespace ContainerCustomizer
{
    /// <summary>
    /// GUI overlays do not use Valheim's text-mesh fonts. Menu labels are created
    /// while the GUI is living, so only those menu styles get an OS font with broad
    /// Chinese coverage. The editor and other panels retain their existing font.
    /// </summary>
    internal static class MenuFonts
    {
        private static Font _chinese;
        private static bool _attempted;
        private static bool _owned;

        internal static void Apply(GUISkin skin)
        {
            if (Translations.Language != "Chinese") return;
            // A destroyed Unity font compares equal to null while the reference is still set; the
            // search is then allowed to run again.
            if (_chinese == null && (object)_chinese != null) _attempted = false;
            // The lookup runs once per language session, so a failed search is not repeated each
            // frame.
            if (_chinese == null && !_attempted)
            {
                _attempted = true;
                // A font already loaded in the game is preferred over creating one.
                _chinese = Resources.FindObjectsOfTypeAll<Font>().FirstOrDefault(
                    f => f != null && f.HasCharacter('中'));

                if (_chinese == null)
                {
                    // Query the actual installed names rather than constructing a
                    // dynamic font against a missing one.
                    string[] preferred = {
                        "Microsoft YaHei", "Microsoft YaHei UI", "Noto Sans CJK SC",
                        "Noto Sans SC", "PingFang SC", "Heiti SC",
                        "WenQuanYi Zen Hei", "SimHei", "SimSun", "Arial Unicode MS"
                    };
                    string[] installed = Font.GetOSInstalledFontNames();
                    string[] available = preferred.Where(p => installed.Any(
                        n => string.Equals(n, p, StringComparison.OrdinalIgnoreCase))).ToArray();
                    if (available.Length != 0)
                    {
                        // A dynamic source font stays charset-capable across Valheim's
                        // varying menu point sizes. A fixed bitmap size does not scale.
                        _chinese = Font.CreateDynamicFontFromOSFont(available, 16);
                        if (_chinese != null)
                        {
                            _chinese.name = "ContainerCustomizer_ChineseFont";
                            // The font is kept across scene loads and freed only in Dispose.
                            _chinese.hideFlags = HideFlags.HideAndDontSave;
                            // Only a font made here is destroyed; fonts found among loaded assets
                            // belong to the game.
                            _owned = true;
                        }
                    }
                    if (_chinese == null)
                        Plugin.Warn("No Chinese-capable UI font found. Install a CJK font such as Noto Sans CJK SC.");
                }
            }
            if (_chinese == null) return;
            skin.font = _chinese;
            foreach (GUIStyle style in new[] { skin.window, skin.box, skin.button, skin.label, skin.toggle,
                skin.textField, skin.textArea })
                style.font = _chinese;
        }

        internal static void Dispose()
        {
            if (_owned && _chinese != null) UnityEngine.Object.Destroy(_chinese);
            // Clearing the attempt flag lets the next Apply search again.
            _chinese = null; _owned = false; _attempted = false;
        }
    }
}
