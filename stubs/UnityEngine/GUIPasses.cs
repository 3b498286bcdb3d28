// Stand-in for the engine's IMGUI event loop, host side: input queued by the host is delivered to the
// OnGUI code in passes the way the engine does it, and what the Repaint pass draws is recorded.
// Per frame, Run gives every queued event a Layout pass and then its own pass, then one more Layout
// pass and a Repaint pass. Inside GUI.Window and GUILayout.BeginScrollView rects and the event's
// mousePosition are local to that window / scroll content, and clicks and drawing are clipped to it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Host-only: one control drawn in the last Repaint pass, in screen coordinates.
    public sealed class GUIRecord
    {
        public int Index { get; internal set; }
        // "window", "box", "label", "button", "toggle", "textfield", "slider", "texture" or "scrollview".
        public string Kind { get; internal set; }
        // The caption (a texture's name for "texture"; "" for text fields, sliders and scroll views).
        public string Text { get; internal set; }
        // Toggle "on"/"off", slider value, text field text, scroll view's vertical scroll; null otherwise.
        public string Value { get; internal set; }
        public Rect Rect { get; internal set; }
        public bool Enabled { get; internal set; }
        // False when the rect lies wholly outside its window or scroll view.
        public bool Visible { get; internal set; }
        // A text field holding the keyboard focus.
        public bool Focused { get; internal set; }
        // Host-only: a slider's (leftValue, rightValue), so the host can drag it to a value; zero otherwise.
        public Vector2 Range { get; internal set; }
    }

    public static class GUIPasses
    {
        struct Group { public Vector2 Origin; public Rect Clip; public bool Scroll; }

        static readonly List<Event> queue = new List<Event>();
        static readonly List<Group> groups = new List<Group>();
        static List<GUIRecord> records = new List<GUIRecord>();
        static Vector2 mouse, passMouse;

        // Host-only: what the last Repaint pass drew, numbered from 1 in drawing order.
        public static IReadOnlyList<GUIRecord> LastFrame { get; private set; } = new GUIRecord[0];

        // The kind of the running pass (Layout, Repaint or the delivered event's type).
        internal static EventType PassType { get; private set; }

        // Host-only (the frame runner): runs the OnGUI code, drawAll, through this frame's passes.
        public static void Run(Action drawAll)
        {
            var events = queue.ToArray();
            queue.Clear();
            try
            {
                foreach (var e in events)
                {
                    Pass(drawAll, new Event { type = EventType.Layout, mousePosition = e.mousePosition });
                    Pass(drawAll, new Event(e));
                }
                Pass(drawAll, new Event { type = EventType.Layout, mousePosition = mouse });
                records = new List<GUIRecord>();
                Pass(drawAll, new Event { type = EventType.Repaint, mousePosition = mouse });
                LastFrame = records.AsReadOnly();
            }
            finally { Event.current = null; }
        }

        static void Pass(Action drawAll, Event e)
        {
            Event.current = e;
            PassType = e.type;
            passMouse = e.mousePosition;
            GUIUtility.ResetIds();
            groups.Clear();
            groups.Add(new Group { Origin = Vector2.zero, Clip = ScreenRect });
            GUI.BeginPass();
            GUILayoutUtility.BeginRoot(int.MinValue);
            drawAll?.Invoke();
            GUILayoutUtility.EndRoot(ScreenRect);
        }

        // Host-only input, delivered at the next Run. Positions are IMGUI screen coordinates (y down).
        public static void MouseDown(Vector2 screenPos, int button = 0) => Enqueue(EventType.MouseDown, screenPos, button);
        public static void MouseUp(Vector2 screenPos, int button = 0) => Enqueue(EventType.MouseUp, screenPos, button);
        // Host-only: delta is the move from the previous mouse position.
        public static void MouseDrag(Vector2 screenPos) => Enqueue(EventType.MouseDrag, screenPos, 0);
        // Host-only: MouseDown then MouseUp at one point, two events in the same frame.
        public static void Click(Vector2 screenPos) { MouseDown(screenPos); MouseUp(screenPos); }
        // Host-only: one KeyDown per character, for the focused text field.
        public static void Type(string text)
        {
            foreach (char c in text ?? "") queue.Add(new Event { type = EventType.KeyDown, character = c, mousePosition = mouse });
        }
        // Host-only: a KeyDown with keyCode and no character (Backspace, Return, Escape...).
        public static void Key(KeyCode key) => queue.Add(new Event { type = EventType.KeyDown, keyCode = key, mousePosition = mouse });
        // Host-only: a wheel turn over pos; a scroll view moves 20 px per unit, positive is down.
        public static void ScrollWheel(Vector2 pos, float delta)
        {
            mouse = pos;
            queue.Add(new Event { type = EventType.ScrollWheel, mousePosition = pos, delta = new Vector2(0, delta) });
        }

        // Host-only: clears queued input, records, hot and keyboard control, GUI colours, skin and layouts.
        public static void Reset()
        {
            queue.Clear(); records = new List<GUIRecord>(); LastFrame = new GUIRecord[0];
            mouse = passMouse = Vector2.zero; groups.Clear(); Event.current = null;
            GUIUtility.hotControl = 0; GUIUtility.keyboardControl = 0; GUIUtility.ResetIds();
            GUI.ResetState(); GUILayoutUtility.ResetState();
        }

        static void Enqueue(EventType type, Vector2 pos, int button)
        {
            queue.Add(new Event { type = type, mousePosition = pos, button = button, delta = pos - mouse });
            mouse = pos;
        }

        static Rect ScreenRect => new Rect(0, 0, Screen.width, Screen.height);
        static Group Top => groups[groups.Count - 1];
        internal static int Depth => groups.Count;
        internal static Rect ToScreen(Rect local) => new Rect(local.x + Top.Origin.x, local.y + Top.Origin.y, local.width, local.height);

        // Enters a window or scroll view at a rect of the current group: inside, (0, 0) is the rect's
        // corner moved by -scroll, and clicks and drawing are clipped to the rect.
        internal static void PushGroup(Rect local, Vector2 scroll, bool isScroll)
        {
            var screen = ToScreen(local);
            groups.Add(new Group { Origin = screen.position - scroll, Clip = Rect.Intersect(Top.Clip, screen), Scroll = isScroll });
            UpdateMouse();
        }
        internal static void PopTo(int depth)
        {
            if (depth >= 1 && depth < groups.Count) groups.RemoveRange(depth, groups.Count - depth);
            UpdateMouse();
        }
        internal static void PopScroll() { if (groups.Count > 1 && Top.Scroll) PopTo(groups.Count - 1); }
        static void UpdateMouse() { if (Event.current != null) Event.current.mousePosition = passMouse - Top.Origin; }

        // True when the mouse is over the (local) rect and within the visible area.
        internal static bool Hit(Rect local) => local.Contains(Event.current.mousePosition) && Top.Clip.Contains(passMouse);

        // Adds a record when this is the Repaint pass.
        internal static GUIRecord Record(string kind, Rect local, string text, string value = null, bool focused = false)
        {
            if (PassType != EventType.Repaint) return null;
            var screen = ToScreen(local);
            var record = new GUIRecord
            {
                Index = records.Count + 1, Kind = kind, Text = text ?? "", Value = value, Rect = screen, Enabled = GUI.enabled,
                Visible = screen.Overlaps(Top.Clip), Focused = focused
            };
            records.Add(record);
            return record;
        }
    }
}
