/*
 * Builds and caches a restyled copy of an IMGUI skin, with generated textures for windows, boxes,
 * buttons, text fields and scrollbar thumbs. Get returns the cached skin while it and all its
 * textures are still alive. Otherwise it disposes whatever remains and builds a fresh skin from
 * the one it is given. MakeTexture records each texture it creates in a shared list, so Dispose
 * can destroy the skin and every texture together. DrawingScope swaps this skin and white tint
 * colours in for a block of GUI drawing and restores the earlier values when disposed, which suits
 * a using statement.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ContainerCustomizer
{
    internal static class VikingSkin
    {
        /// <summary>
        /// Cached clone; null until Build runs and again after Dispose.
        /// </summary>
        private static GUISkin _skin;
        /// <summary>
        /// Holds every texture MakeTexture has created since the last Dispose. IsValid and Dispose
        /// walk this list, and a nonzero count tells Get that an earlier build existed.
        /// </summary>
        private static readonly List<Texture2D> Textures = new List<Texture2D>();
        private static readonly Color ParchmentInk = new Color(0.20f, 0.12f, 0.075f);
        private static readonly Color LightInk = new Color(0.98f, 0.88f, 0.68f);

        internal static GUISkin Get(GUISkin original)
        {
            if (IsValid())
            {
                return _skin;
            }

            // Read before Dispose clears the list, so the log line appears only when an earlier
            // build's objects were lost, not on the first build.
            bool hadResources = Textures.Count > 0;
            Dispose();
            try
            {
                GUISkin rebuilt = Build(original);
                if (hadResources)
                {
                    Plugin.LogInfo("Rebuilt missing menu textures.");
                }

                return rebuilt;
            }
            catch
            {
                // Destroys the clone and any textures already made, so a failed build leaves
                // nothing behind and the next Get starts clean.
                Dispose();
                throw;
            }
        }

        private static bool IsValid()
        {
            // Unity's overloaded == reports destroyed objects as null, so these checks also catch
            // a skin or texture destroyed behind the cache.
            if (_skin == null || Textures.Count == 0 || _skin.window.normal.background == null)
            {
                return false;
            }

            foreach (Texture2D texture in Textures)
            {
                if (texture == null)
                {
                    return false;
                }
            }

            return true;
        }

        private static GUISkin Build(GUISkin original)
        {
            // Cloning leaves the caller's skin untouched. HideAndDontSave keeps the clone out of
            // the hierarchy, out of saved data and out of unused-asset unloading.
            _skin = Object.Instantiate(original);
            _skin.name = "ContainerCustomizer_MenuSkin";
            _skin.hideFlags = HideFlags.HideAndDontSave;
            // One 64-pixel texture serves all eight window states, so focus never changes the
            // frame. The 9-pixel border covers its dark band of 5 pixels and gold band of 3, so
            // those bands are not stretched.
            Texture2D background = MakeTexture(64, 0);
            _skin.window.normal.background = background;
            _skin.window.hover.background = background;
            _skin.window.active.background = background;
            _skin.window.focused.background = background;
            _skin.window.onNormal.background = background;
            _skin.window.onHover.background = background;
            _skin.window.onActive.background = background;
            _skin.window.onFocused.background = background;
            _skin.window.border = new RectOffset(9, 9, 9, 9);
            _skin.window.padding = new RectOffset(13, 13, 15, 12);
            _skin.window.alignment = TextAnchor.MiddleCenter;
            _skin.window.fontSize = 15;
            SetText(_skin.window, ParchmentInk);

            _skin.box.normal.background = MakeTexture(32, 1);
            _skin.box.border = new RectOffset(5, 5, 5, 5);
            _skin.box.padding = new RectOffset(8, 8, 4, 4);
            _skin.box.fontSize = 14;
            _skin.box.wordWrap = true;
            _skin.box.alignment = TextAnchor.UpperLeft;
            SetText(_skin.box, ParchmentInk);

            // Kinds 2, 3 and 4 differ only in brightness. The toggled-on states reuse pressed kind
            // 4, and each call makes its own texture even when the kind repeats.
            _skin.button.normal.background = MakeTexture(32, 2);
            _skin.button.hover.background = MakeTexture(32, 3);
            _skin.button.active.background = MakeTexture(32, 4);
            _skin.button.onNormal.background = MakeTexture(32, 4);
            _skin.button.onHover.background = MakeTexture(32, 4);
            _skin.button.border = new RectOffset(6, 6, 6, 6);
            _skin.button.fontSize = 14;
            _skin.button.fixedHeight = 24;
            SetText(_skin.button, LightInk);

            _skin.textField.normal.background = MakeTexture(32, 1);
            _skin.textField.focused.background = MakeTexture(32, 1);
            _skin.textField.border = new RectOffset(5, 5, 5, 5);
            _skin.textField.padding = new RectOffset(7, 7, 4, 4);
            _skin.textField.fontSize = 14;
            _skin.textField.fixedHeight = 26;
            SetText(_skin.textField, ParchmentInk);

            _skin.label.fontSize = 14;
            SetText(_skin.label, ParchmentInk);
            _skin.toggle.fontSize = 14;
            SetText(_skin.toggle, ParchmentInk);
            _skin.verticalScrollbarThumb.normal.background = MakeTexture(32, 2);
            _skin.horizontalScrollbarThumb.normal.background = MakeTexture(32, 2);

            return _skin;
        }

        /// <summary>
        /// Can be called any number of times. The null checks skip objects already gone, and
        /// clearing the list makes the next Get rebuild.
        /// </summary>
        internal static void Dispose()
        {
            if (_skin != null)
            {
                Object.Destroy(_skin);
            }

            _skin = null;
            foreach (Texture2D texture in Textures)
            {
                if (texture != null)
                {
                    Object.Destroy(texture);
                }
            }

            Textures.Clear();
        }

        /// <summary>
        /// Setting all eight states keeps the ink colour from shifting on hover, press or focus.
        /// </summary>
        private static void SetText(GUIStyle style, Color color)
        {
            style.normal.textColor = color;
            style.hover.textColor = color;
            style.active.textColor = color;
            style.focused.textColor = color;
            style.onNormal.textColor = color;
            style.onHover.textColor = color;
            style.onActive.textColor = color;
            style.onFocused.textColor = color;
        }

        private static Texture2D MakeTexture(int size, int kind)
        {
            Color32[] pixels = new Color32[size * size];
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    // Distance to the nearest border. For size 64, pixel (2,40) gives
                    // min(min(2,61),min(40,23)) = 2.
                    int edge = System.Math.Min(System.Math.Min(x, size - 1 - x), System.Math.Min(y, size - 1 - y));
                    // The sum is never negative, so grain lies in -8..8. For x=1, y=1: 113 % 17 =
                    // 11, and 11 - 8 = 3. The extreme sums stay within a byte, e.g. 202+8 = 210
                    // and 29-8 = 21.
                    int grain = ((x * 39) + (y * 71) + ((x * y) * 3)) % 17 - 8;
                    Color32 color;
                    if (kind == 0)
                    {
                        color = edge < 5
                            ? new Color32(64, 36, 21, 255)
                            : edge < 8
                                ? new Color32(196, 143, 69, 255)
                                : new Color32((byte)(202 + grain), (byte)(170 + grain), (byte)(114 + grain), 255);
                    }
                    else if (kind == 1)
                    {
                        color = edge < 3
                            ? new Color32(110, 68, 35, 255)
                            : new Color32((byte)(227 + grain), (byte)(204 + grain), (byte)(154 + grain), 255);
                    }
                    else
                    {
                        // Kind 3 adds 27 and kind 4 adds 48 to red, half that to green and a third
                        // to blue. Kind 4 red is therefore 84+48+grain. Kind 2, and any other
                        // kind, adds nothing.
                        int hover = kind == 3 ? 27 : kind == 4 ? 48 : 0;
                        color = edge < 3
                            ? new Color32(201, 153, 72, 255)
                            : new Color32((byte)(84 + hover + grain), (byte)(50 + (hover / 2) + grain), (byte)(29 + (hover / 3) + grain), 255);
                    }

                    pixels[(y * size) + x] = color;
                }
            }

            Texture2D texture = new Texture2D(size, size, TextureFormat.RGBA32, false);
            texture.name = "ContainerCustomizer_Menu_" + kind;
            texture.hideFlags = HideFlags.HideAndDontSave;
            // Added before the pixel upload, so Dispose in Get's catch still finds the texture if
            // a later call throws.
            Textures.Add(texture);
            texture.SetPixels32(pixels);
            // No mipmaps, and the CPU-side copy is released, so the pixels cannot be read or
            // changed afterwards.
            texture.Apply(false, true);
            // Clamp stops bilinear sampling from wrapping the opposite edge's colour onto the
            // frame.
            texture.wrapMode = TextureWrapMode.Clamp;
            texture.filterMode = FilterMode.Bilinear;
            return texture;
        }

        internal struct DrawingScope : System.IDisposable
        {
            private readonly GUISkin _previousSkin;
            private readonly Color _previousColor;
            private readonly Color _previousBackground;
            private readonly Color _previousContent;

            internal DrawingScope(GUISkin original)
            {
                // Dispose restores this argument rather than whatever GUI.skin held before, so
                // callers should pass the current GUI.skin.
                _previousSkin = original;
                _previousColor = GUI.color;
                _previousBackground = GUI.backgroundColor;
                _previousContent = GUI.contentColor;
                GUI.skin = VikingSkin.Get(original);
                // White tints keep any caller's GUI colour from recolouring the generated textures
                // and ink.
                GUI.color = Color.white;
                GUI.backgroundColor = Color.white;
                GUI.contentColor = Color.white;
            }

            public void Dispose()
            {
                GUI.skin = _previousSkin;
                GUI.color = _previousColor;
                GUI.backgroundColor = _previousBackground;
                GUI.contentColor = _previousContent;
            }
        }
    }
}
