/*
 * Fits a container label's icon and optional text into a fixed box, and decides whether a
 * configured keyboard shortcut was pressed this frame. ScaledPlaneLabel runs one layout pass in
 * LateUpdate and then disables itself. ShortcutInput gets key state from one of three sources:
 * per-frame native samples that BeginFrame gathers, the Unity Input System reached through
 * reflection, or the legacy Input API. BeginFrame has to run each frame before IsDown, because it
 * clears the native samples and refills them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

namespace ContainerCustomizer
{
    internal sealed class ScaledPlaneLabel : MonoBehaviour
    {
        private TextMesh _text;
        private Transform _icon;
        private float _width;
        private float _height;

        internal void Initialize(TextMesh text, Transform icon, float width, float height)
        {
            _text = text; _icon = icon; _width = width; _height = height;
        }

        private void LateUpdate()
        {
            // A missing or destroyed icon leaves nothing to lay out, so the component turns itself
            // off.
            if (_icon == null) { enabled = false; return; }
            var iconBounds = _icon.GetComponent<MeshRenderer>().localBounds;
            var iconSize = Vector3.Scale(iconBounds.size, _icon.localScale);
            var textBounds = _text != null ? _text.GetComponent<MeshRenderer>().localBounds : default;
            var textSize = _text != null ? Vector3.Scale(textBounds.size, _text.transform.localScale) : Vector3.zero;
            // Text bounds with zero height mean the mesh has not been built yet, so the method
            // returns without disabling and tries again next frame.
            if (_text != null && textSize.y <= 0f) return;
            var gap = _text != null ? 0.035f : 0f;
            // The uniform shrink factor is capped at 1, so labels are never enlarged. For a 1×0.5
            // box, a 0.4×0.4 icon and 0.8×0.1 text, the candidates are 1/0.8 = 1.25 and 0.5/0.535
            // ≈ 0.935, so the scale is 0.935.
            var scale = Mathf.Min(1f, Mathf.Min(_width / Mathf.Max(0.001f, Mathf.Max(iconSize.x, textSize.x)),
                                                _height / Mathf.Max(0.001f, iconSize.y + textSize.y + gap)));
            _icon.localScale = Vector3.Scale(_icon.localScale, new Vector3(scale, scale, 1f));
            // The icon is raised by half of the scaled text-plus-gap height and the text is
            // lowered by half of the scaled icon-plus-gap height, which centres the stacked pair
            // on the origin.
            var groupY = _text != null ? (textSize.y + gap) * scale * 0.5f : 0f;
            var scaledIconCenter = Vector3.Scale(iconBounds.center, _icon.localScale);
            // Subtracting the scaled bounds centre puts the mesh's visual centre at the target
            // point, whatever the mesh pivot is.
            _icon.localPosition = new Vector3(-scaledIconCenter.x, groupY - scaledIconCenter.y, _icon.localPosition.z);
            if (_text != null)
            {
                _text.transform.localScale = Vector3.Scale(_text.transform.localScale, new Vector3(scale, scale, 1f));
                var target = new Vector3(0f, -(iconSize.y + gap) * scale * 0.5f, _text.transform.localPosition.z);
                // The bounds-centre offset is rotated by the text's local rotation, so rotated
                // text still lands centred on its target.
                _text.transform.localPosition = target - _text.transform.localRotation * Vector3.Scale(textBounds.center, _text.transform.localScale);
            }
            enabled = false;
        }
    }

    internal static class ShortcutInput
    {
        /// <summary>
        /// These keys are sampled every frame and are also used to reject shortcuts when an extra
        /// modifier is held.
        /// </summary>
        private static readonly KeyCode[] ModifierKeys = { KeyCode.LeftAlt, KeyCode.RightAlt, KeyCode.LeftControl,
            KeyCode.RightControl, KeyCode.LeftShift, KeyCode.RightShift, KeyCode.LeftWindows, KeyCode.RightWindows,
            KeyCode.LeftApple, KeyCode.RightApple };
        private static Type _keyboardType;
        private static bool _resolved;
        private static PropertyInfo _current;
        private static readonly Dictionary<KeyCode, PropertyInfo> Controls = new();
        /// <summary>
        /// Edge trackers persist across frames, unlike the two sample dictionaries below, which are
        /// cleared each frame.
        /// </summary>
        private static readonly Dictionary<KeyCode, ShortcutEdge> Edges = new();
        private static readonly Dictionary<KeyCode, bool> NativeHeld = new();
        private static readonly Dictionary<KeyCode, bool> NativeDown = new();

        internal static void BeginFrame(params KeyboardShortcut[] shortcuts)
        {
            NativeHeld.Clear(); NativeDown.Clear();
            // When the native backend is unavailable, the dictionaries stay empty and IsDown falls
            // back to Unity input.
            if (!WindowsShortcutInput.BeginFrame()) return;
            // Every key named by any shortcut is sampled, along with every modifier, so that
            // Matches can detect stray modifiers.
            foreach (var key in shortcuts.SelectMany(s => s.Modifiers.Concat(new[] { s.MainKey })).Concat(ModifierKeys).Distinct())
            {
                var vk = WindowsShortcutInput.VirtualKey(key);
                // Keys without a virtual-key mapping stay absent, which steers IsDown away from
                // the native path for any shortcut that uses them.
                if (vk == 0) continue;
                var held = WindowsShortcutInput.Held(vk);
                if (!Edges.TryGetValue(key, out var edge)) Edges[key] = edge = new ShortcutEdge();
                NativeHeld[key] = held;
                NativeDown[key] = edge.Sample(WindowsShortcutInput.Focused, held);
            }
        }

        /// <summary>
        /// A shortcut matches only when the main key went down, every required modifier is held,
        /// and no other modifier is held. For example, Ctrl+S with LeftShift also held fails. Left
        /// and right sides count as different keys.
        /// </summary>
        internal static bool Matches(KeyboardShortcut shortcut, Func<KeyCode, bool> down, Func<KeyCode, bool> held)
        {
            if (shortcut.MainKey == KeyCode.None || !down(shortcut.MainKey)) return false;
            var modifiers = shortcut.Modifiers.ToArray();
            if (modifiers.Any(key => !held(key))) return false;
            return !ModifierKeys.Any(key => key != shortcut.MainKey &&
                !modifiers.Any(required => SameModifier(key, required)) && held(key));
        }

        private static bool SameModifier(KeyCode a, KeyCode b)
        {
            if (a == b) return true;
            // Apple and Windows keys on the same side are treated as the same modifier.
            return (a == KeyCode.LeftApple || a == KeyCode.LeftWindows) && (b == KeyCode.LeftApple || b == KeyCode.LeftWindows) ||
                (a == KeyCode.RightApple || a == KeyCode.RightWindows) && (b == KeyCode.RightApple || b == KeyCode.RightWindows);
        }

        internal static bool IsDown(KeyboardShortcut shortcut)
        {
            // The native samples are used only when the main key and every modifier were sampled
            // this frame.
            if (NativeDown.ContainsKey(shortcut.MainKey) && shortcut.Modifiers.All(NativeHeld.ContainsKey))
                return Matches(shortcut, key => NativeDown.TryGetValue(key, out var value) && value,
                    key => NativeHeld.TryGetValue(key, out var value) && value);
            if (!Application.isFocused) return false;
            // The Input System is tried first, and the legacy Input API is used if it does not
            // report a match.
            if (Matches(shortcut, key => Read(key, true), key => Read(key, false))) return true;
            return Matches(shortcut, key => ReadLegacy(key, true), key => ReadLegacy(key, false));
        }

        /// <summary>
        /// Reports which path IsDown would take for this shortcut, using the same test as IsDown.
        /// </summary>
        internal static string Backend(KeyboardShortcut shortcut)
        {
            return NativeDown.ContainsKey(shortcut.MainKey) && shortcut.Modifiers.All(NativeHeld.ContainsKey)
                ? "Windows foreground keyboard" : "Unity keyboard";
        }

        private static object Control(KeyCode key)
        {
            // The Keyboard type and its static current property are looked up once across all
            // loaded assemblies. If none is found, every later call returns null.
            if (!_resolved)
            {
                _resolved = true;
                _keyboardType = AppDomain.CurrentDomain.GetAssemblies()
                    .Select(a => a.GetType("UnityEngine.InputSystem.Keyboard", false))
                    .FirstOrDefault(t => t != null);
                _current = _keyboardType?.GetProperty("current", BindingFlags.Static | BindingFlags.Public);
            }
            var keyboard = _current?.GetValue(null, null);
            if (keyboard == null) return null;
            if (!Controls.TryGetValue(key, out var property))
            {
                var name = key.ToString();
                // KeyCode names are mapped to Input System property names. For example, Alpha1
                // becomes digit1Key and LeftControl becomes leftCtrlKey.
                if (name.StartsWith("Alpha", StringComparison.Ordinal)) name = "digit" + name.Substring(5);
                else if (name.StartsWith("Keypad", StringComparison.Ordinal)) name = "numpad" + name.Substring(6);
                else if (name == "Return") name = "enter";
                else if (name == "LeftControl") name = "leftCtrl";
                else if (name == "RightControl") name = "rightCtrl";
                else if (name == "LeftWindows" || name == "LeftCommand") name = "leftMeta";
                else if (name == "RightWindows" || name == "RightCommand") name = "rightMeta";
                else if (name.EndsWith("Arrow", StringComparison.Ordinal)) name = name.Substring(0, name.Length - 5) + "Arrow";
                // The first letter is lowercased and "Key" appended, so Space becomes spaceKey.
                name = char.ToLowerInvariant(name[0]) + name.Substring(1) + "Key";
                property = _keyboardType.GetProperty(name, BindingFlags.Instance |
                    BindingFlags.Public);
                // Null results are cached too, so a key with no matching property is not looked up
                // again.
                Controls[key] = property;
            }
            return property?.GetValue(keyboard, null);
        }

        private static bool Read(KeyCode key, bool down)
        {
            try
            {
                var control = Control(key);
                // Reflection failures and a missing property end in the catch and read as not
                // pressed.
                return control != null && (bool)control.GetType().GetProperty(down ? "wasPressedThisFrame" : "isPressed").GetValue(control, null);
            }
            catch { return false; }
        }
        private static bool ReadLegacy(KeyCode key, bool down)
        {
            try { return down ? Input.GetKeyDown(key) : Input.GetKey(key); }
            catch { return false; }
        }

        /// <summary>
        /// Modifiers are listed first and the main key last, joined by " + ". Modifiers get
        /// localized names, other keys use the Input System display name when it is non-blank, and
        /// otherwise the enum name.
        /// </summary>
        internal static string Describe(KeyboardShortcut shortcut)
        {
            return string.Join(" + ", shortcut.Modifiers.Concat(new[] { shortcut.MainKey }).Select(key =>
            {
                if (ModifierKeys.Contains(key)) return Strings.Get("key_" + key.ToString().ToLowerInvariant());
                try
                {
                    var control = Control(key);
                    if (control?.GetType().GetProperty("displayName")?.GetValue(control, null) is string name && !string.IsNullOrWhiteSpace(name)) return name;
                }
                catch { }
                return key.ToString();
            }));
        }
    }
}
