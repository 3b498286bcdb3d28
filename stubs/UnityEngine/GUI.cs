// Stand-in for UnityEngine's GUI: the fixed-position IMGUI calls (Window, Box, Label, DrawTexture,
// DragWindow, FocusControl), the global tint, enabled flag and skin, and the controls GUILayout
// places. Controls answer only their own events: a button takes a left MouseDown on its rect (hot
// control) and reports the click on the MouseUp inside it; a text field is focused by a MouseDown and
// edited by KeyDown events; a slider follows MouseDown and MouseDrag. With enabled == false they
// ignore input. Everything drawn in the Repaint pass is recorded (see GUIPasses).
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class GUI
    {
        public delegate void WindowFunction(int id);

        sealed class WindowState { public Rect Rect; }

        static GUISkin current, defaultSkin;
        static readonly List<WindowState> windows = new List<WindowState>();

        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;

        // The skin set last, or the default skin when none is set (or it was destroyed).
        public static GUISkin skin
        {
            get
            {
                if (current) return current;
                if (!defaultSkin) defaultSkin = GUISkin.CreateDefault();
                return defaultSkin;
            }
            set => current = value;
        }

        internal static void BeginPass() => windows.Clear();
        internal static void ResetState()
        {
            current = null;
            if (defaultSkin) Object.Destroy(defaultSkin);
            defaultSkin = null;
            color = backgroundColor = contentColor = Color.white;
            enabled = true;
            windows.Clear();
        }

        // Draws the window, then calls func with window-local coordinates; GUILayout inside lays out in
        // the rect less the window style's padding. A MouseDown on the window that nothing inside used
        // is used by the window. Returns the rect, moved when GUI.DragWindow dragged it.
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            var e = Event.current;
            var padding = skin.window.padding;
            var window = new WindowState { Rect = clientRect };
            int depth = GUIPasses.Depth;
            GUIPasses.PushGroup(clientRect, Vector2.zero, false);
            GUIPasses.Record("window", new Rect(0, 0, clientRect.width, clientRect.height), text);
            windows.Add(window);
            GUILayoutUtility.BeginRoot(id);
            func?.Invoke(id);
            GUILayoutUtility.EndRoot(padding.Remove(new Rect(0, 0, clientRect.width, clientRect.height)));
            windows.Remove(window);
            GUIPasses.PopTo(depth);
            if (e.type == EventType.MouseDown && GUIPasses.Hit(clientRect)) e.Use();
            return window.Rect;
        }

        // Inside a window function: a left MouseDown in position (window-local) starts dragging the
        // window, each MouseDrag moves it by the mouse delta, MouseUp ends the drag (the MouseUp is
        // left unused, so the code after GUI.Window still sees it).
        public static void DragWindow(Rect position)
        {
            int id = GUIUtility.GetControlID(FocusType.Passive);
            var e = Event.current;
            if (windows.Count == 0) return;
            var window = windows[windows.Count - 1];
            if (e.type == EventType.MouseDown && e.button == 0 && GUIPasses.Hit(position)) { GUIUtility.hotControl = id; e.Use(); }
            else if (e.type == EventType.MouseDrag && GUIUtility.hotControl == id)
            {
                window.Rect = new Rect(window.Rect.position + e.delta, window.Rect.size);
                e.Use();
            }
            else if (e.type == EventType.MouseUp && GUIUtility.hotControl == id) GUIUtility.hotControl = 0;
        }

        // Control names are not tracked: any call, FocusControl(null) included, clears the keyboard focus.
        public static void FocusControl(string name) => GUIUtility.keyboardControl = 0;

        public static void Box(Rect position, string text) => Box(position, text, skin.box);
        public static void Box(Rect position, string text, GUIStyle style) => GUIPasses.Record("box", position, text);
        public static void Label(Rect position, string text, GUIStyle style) => GUIPasses.Record("label", position, text);
        public static void Label(Rect position, GUIContent content, GUIStyle style) => GUIPasses.Record("label", position, content?.text);
        public static void DrawTexture(Rect position, Texture image) => DrawTexture(position, image, ScaleMode.StretchToFill, true);
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) =>
            GUIPasses.Record("texture", position, image ? image.name : "");

        // True on the MouseUp that ends a left press which began on r, if the mouse is still on r.
        static bool Clicked(Rect r)
        {
            int id = GUIUtility.GetControlID(FocusType.Passive);
            var e = Event.current;
            if (e.type == EventType.MouseDown && enabled && e.button == 0 && GUIPasses.Hit(r)) { GUIUtility.hotControl = id; e.Use(); }
            else if (e.type == EventType.MouseUp && GUIUtility.hotControl == id)
            {
                GUIUtility.hotControl = 0;
                e.Use();
                return enabled && GUIPasses.Hit(r);
            }
            return false;
        }

        internal static bool DoButton(Rect r, string text, GUIStyle style)
        {
            bool clicked = Clicked(r);
            GUIPasses.Record("button", r, text);
            return clicked;
        }

        internal static bool DoToggle(Rect r, bool value, string text, GUIStyle style)
        {
            if (Clicked(r)) value = !value;
            GUIPasses.Record("toggle", r, text, value ? "on" : "off");
            return value;
        }

        // A MouseDown on it takes the keyboard focus; while focused, a KeyDown with a printable
        // character appends it (up to maxLength when above 0) and Backspace removes the last one.
        internal static string DoTextField(Rect r, string text, int maxLength, GUIStyle style)
        {
            int id = GUIUtility.GetControlID(FocusType.Keyboard);
            var e = Event.current;
            text = text ?? "";
            if (enabled && e.type == EventType.MouseDown && e.button == 0 && GUIPasses.Hit(r)) { GUIUtility.keyboardControl = id; e.Use(); }
            else if (enabled && e.type == EventType.KeyDown && GUIUtility.keyboardControl == id)
            {
                if (e.keyCode == KeyCode.Backspace)
                {
                    int cut = text.Length >= 2 && char.IsSurrogatePair(text[text.Length - 2], text[text.Length - 1]) ? 2 : 1;
                    if (text.Length > 0) text = text.Substring(0, text.Length - cut);
                    e.Use();
                }
                else if (e.character != '\0' && !char.IsControl(e.character))
                {
                    if (maxLength <= 0 || text.Length < maxLength) text += e.character;
                    e.Use();
                }
            }
            GUIPasses.Record("textfield", r, "", text, GUIUtility.keyboardControl == id);
            return text;
        }

        // MouseDown on it, then MouseDrag while it holds the mouse, set the value from the mouse x
        // across the rect (left edge = leftValue, right edge = rightValue).
        internal static float DoSlider(Rect r, float value, float leftValue, float rightValue)
        {
            int id = GUIUtility.GetControlID(FocusType.Passive);
            var e = Event.current;
            bool press = enabled && e.type == EventType.MouseDown && e.button == 0 && GUIPasses.Hit(r);
            if (press || (e.type == EventType.MouseDrag && GUIUtility.hotControl == id))
            {
                float t = Mathf.Clamp01((e.mousePosition.x - r.x) / Mathf.Max(1f, r.width));
                value = leftValue + t * (rightValue - leftValue);
                GUIUtility.hotControl = id;
                e.Use();
            }
            else if (e.type == EventType.MouseUp && GUIUtility.hotControl == id) { GUIUtility.hotControl = 0; e.Use(); }
            var record = GUIPasses.Record("slider", r, "", value.ToString("0.###", CultureInfo.InvariantCulture));
            if (record != null) record.Range = new Vector2(leftValue, rightValue);
            return value;
        }
    }
}
