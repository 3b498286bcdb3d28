// Stand-in for UnityEngine's GUILayout, GUILayoutOption and GUILayoutUtility, with plain rules.
// In the Layout pass each call adds an entry to a tree (groups: vertical by default, horizontal,
// scroll views; one tree per window and one for the screen); after the pass the tree is measured
// and placed. In the other passes each call takes the next entry's rect (past the end: an empty rect
// at the group's end). Rules: a control's size is its style's CalcSize, or fixedWidth/fixedHeight
// when above 0, or the Width/Height options. Vertical groups stack their entries 4 px apart, full
// width unless fixed; horizontal groups put them 4 px apart and share the width left by fixed-width
// entries and Space equally among the others (at least their MinWidth). A scroll view with a Height
// option has that height; one without, like FlexibleSpace in a vertical group, shares the height
// left over in its group (content that does not fit is clipped). Scroll content is laid out at full
// height at the view's width.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal enum Kind { Width, Height, MinWidth, ExpandWidth }
        internal readonly Kind kind;
        internal readonly float value;
        internal GUILayoutOption(Kind kind, float value) { this.kind = kind; this.value = value; }
    }

    // One laid-out control or space.
    internal class LayoutEntry
    {
        public Rect Rect;
        public float MinW, MinH, FixedW = -1, FixedH = -1, MinWidthOption;
        public bool ExpandW = true, ExpandH, IsSpace;
        public float W => FixedW >= 0 ? FixedW : Math.Max(MinW, MinWidthOption);
        public float H => FixedH >= 0 ? FixedH : MinH;
        public bool Stretches => FixedW < 0 && ExpandW;
        public bool Fills => FixedH < 0 && ExpandH;

        public LayoutEntry With(GUIStyle style, GUILayoutOption[] options)
        {
            if (style != null && style.fixedWidth > 0) FixedW = style.fixedWidth;
            if (style != null && style.fixedHeight > 0) FixedH = style.fixedHeight;
            foreach (var o in options ?? new GUILayoutOption[0])
            {
                if (o.kind == GUILayoutOption.Kind.Width) FixedW = o.value;
                else if (o.kind == GUILayoutOption.Kind.Height) FixedH = o.value;
                else if (o.kind == GUILayoutOption.Kind.MinWidth) MinWidthOption = o.value;
                else ExpandW = o.value != 0;
            }
            return this;
        }
        public virtual void Measure() { }
        public virtual void Place(Rect r) => Rect = r;
    }

    internal class LayoutGroup : LayoutEntry
    {
        const float Gap = 4;
        public bool Horizontal;
        public RectOffset Padding = new RectOffset();
        public readonly List<LayoutEntry> Children = new List<LayoutEntry>();
        public int Cursor;

        float GapBefore(int i) => i == 0 || Children[i - 1].IsSpace || Children[i].IsSpace ? 0 : Gap;

        public override void Measure()
        {
            float sum = 0, max = 0;
            for (int i = 0; i < Children.Count; i++)
            {
                var c = Children[i];
                c.Measure();
                sum += GapBefore(i) + (Horizontal ? c.W : c.H);
                max = Math.Max(max, Horizontal ? c.H : c.W);
            }
            MinW = (Horizontal ? sum : max) + Padding.horizontal;
            MinH = (Horizontal ? max : sum) + Padding.vertical;
        }

        public override void Place(Rect r)
        {
            Rect = r;
            var inner = Padding.Remove(r);
            float used = 0;
            for (int i = 0; i < Children.Count; i++)
                used += GapBefore(i) + (Horizontal ? (Children[i].Stretches ? 0 : Children[i].W) : Children[i].H);
            int sharing = Children.Count(c => Horizontal ? c.Stretches : c.Fills);
            float share = sharing > 0 ? Math.Max(0, (Horizontal ? inner.width : inner.height) - used) / sharing : 0;
            float pos = Horizontal ? inner.x : inner.y;
            for (int i = 0; i < Children.Count; i++)
            {
                var c = Children[i];
                pos += GapBefore(i);
                if (Horizontal)
                {
                    float w = c.Stretches ? Math.Max(share, c.MinWidthOption) : c.W;
                    c.Place(new Rect(pos, inner.y, w, c.Fills ? inner.height : c.H));
                    pos += w;
                }
                else
                {
                    float h = c.H + (c.Fills ? share : 0);
                    c.Place(new Rect(inner.x, pos, c.Stretches ? inner.width : Math.Min(c.W, inner.width), h));
                    pos += h;
                }
            }
        }

        // The next entry, or an empty rect at the end of the group when the code asks for more.
        public LayoutEntry Next()
        {
            if (Cursor < Children.Count) return Children[Cursor++];
            var inner = Padding.Remove(Rect);
            var last = Children.Count > 0 ? Children[Children.Count - 1].Rect : new Rect(inner.x, inner.y, 0, 0);
            return new LayoutEntry { Rect = Horizontal ? new Rect(last.xMax, inner.y, 0, inner.height) : new Rect(inner.x, last.yMax, inner.width, 0) };
        }
    }

    internal sealed class ScrollEntry : LayoutEntry
    {
        public readonly LayoutGroup Content = new LayoutGroup();
        public ScrollEntry() { ExpandH = true; }
        public float MaxScroll => Math.Max(0, Content.Rect.height - Rect.height);
        public override void Measure() { Content.Measure(); MinW = MinH = 0; }
        public override void Place(Rect r)
        {
            Rect = r;
            Content.Place(new Rect(0, 0, r.width, Math.Max(Content.H, r.height)));
        }
        // True when p (content coordinates) is over a scroll view nested in this one.
        public bool OverInner(Vector2 p) => OverInner(Content, p);
        static bool OverInner(LayoutGroup g, Vector2 p) =>
            g.Children.Any(c => c is ScrollEntry s ? s.Rect.Contains(p) : c is LayoutGroup inner && OverInner(inner, p));
    }

    public static class GUILayoutUtility
    {
        static readonly Dictionary<int, LayoutGroup> roots = new Dictionary<int, LayoutGroup>();
        static readonly List<LayoutGroup> stack = new List<LayoutGroup>();
        static readonly List<int> rootDepths = new List<int>();
        static Rect lastRect;

        static bool IsLayout => GUIPasses.PassType == EventType.Layout;
        static LayoutGroup Top => stack[stack.Count - 1];
        internal static bool Horizontal => Top.Horizontal;

        // Reserves an entry at least width x height (stretching to the group's width unless told not to).
        public static Rect GetRect(float width, float height, params GUILayoutOption[] options) =>
            Take(new LayoutEntry { MinW = width, MinH = height }.With(null, options));

        // The rect of the last GUILayout entry (a placeholder during the Layout pass).
        public static Rect GetLastRect() => lastRect;

        // A window's (or the screen's) tree: rebuilt in the Layout pass, reused in the others.
        internal static void BeginRoot(int id)
        {
            if (IsLayout || !roots.TryGetValue(id, out var root)) roots[id] = root = new LayoutGroup();
            root.Cursor = 0;
            rootDepths.Add(stack.Count);
            stack.Add(root);
        }

        internal static void EndRoot(Rect area)
        {
            int depth = rootDepths[rootDepths.Count - 1];
            rootDepths.RemoveAt(rootDepths.Count - 1);
            var root = stack[depth];
            stack.RemoveRange(depth, stack.Count - depth);
            if (!IsLayout) return;
            root.Measure();
            root.Place(area);
        }

        internal static void ResetState() { roots.Clear(); stack.Clear(); rootDepths.Clear(); lastRect = Rect.zero; }

        internal static Rect Take(LayoutEntry created)
        {
            if (IsLayout) { Top.Children.Add(created); return lastRect = new Rect(0, 0, 1, 1); }
            return lastRect = Top.Next().Rect;
        }

        internal static LayoutGroup BeginGroup(LayoutGroup created)
        {
            var group = created;
            if (IsLayout) Top.Children.Add(created);
            else
            {
                var next = Top.Next();
                group = next as LayoutGroup ?? new LayoutGroup { Rect = next.Rect, Horizontal = created.Horizontal };
            }
            group.Cursor = 0;
            stack.Add(group);
            return group;
        }

        internal static void EndGroup()
        {
            if (rootDepths.Count == 0 || stack.Count <= rootDepths[rootDepths.Count - 1] + 1) return;
            lastRect = Top.Rect;
            stack.RemoveAt(stack.Count - 1);
        }

        internal static ScrollEntry BeginScroll(GUILayoutOption[] options)
        {
            ScrollEntry scroll;
            if (IsLayout) Top.Children.Add(scroll = (ScrollEntry)new ScrollEntry().With(null, options));
            else
            {
                var next = Top.Next();
                scroll = next as ScrollEntry ?? new ScrollEntry { Rect = next.Rect };
            }
            scroll.Content.Cursor = 0;
            stack.Add(scroll.Content);
            return scroll;
        }
    }

    public static class GUILayout
    {
        static LayoutEntry Sized(string text, GUIStyle style, GUILayoutOption[] options)
        {
            var size = style.CalcSize(new GUIContent(text));
            return new LayoutEntry { MinW = size.x, MinH = size.y }.With(style, options);
        }

        public static void Label(string text, params GUILayoutOption[] options) => Label(text, GUI.skin.label, options);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) =>
            GUI.Label(GUILayoutUtility.Take(Sized(text, style, options)), text, style);

        public static bool Button(string text, params GUILayoutOption[] options) => Button(text, GUI.skin.button, options);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) =>
            GUI.DoButton(GUILayoutUtility.Take(Sized(text, style, options)), text, style);

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => Toggle(value, text, GUI.skin.toggle, options);
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) =>
            GUI.DoToggle(GUILayoutUtility.Take(Sized(text, style, options)), value, text, style);

        public static string TextField(string text, int maxLength, params GUILayoutOption[] options)
        {
            var style = GUI.skin.textField;
            return GUI.DoTextField(GUILayoutUtility.Take(Sized(text, style, options)), text, maxLength, style);
        }

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            var style = GUI.skin.horizontalSlider;
            var entry = new LayoutEntry { MinW = 20, MinH = style.fixedHeight > 0 ? style.fixedHeight : 12 }.With(style, options);
            return GUI.DoSlider(GUILayoutUtility.Take(entry), value, leftValue, rightValue);
        }

        // A fixed gap along the current group's direction.
        public static void Space(float pixels) => GUILayoutUtility.Take(GUILayoutUtility.Horizontal
            ? new LayoutEntry { FixedW = pixels, ExpandW = false, IsSpace = true }
            : new LayoutEntry { FixedH = pixels, ExpandW = false, IsSpace = true });

        public static void FlexibleSpace() => GUILayoutUtility.Take(new LayoutEntry { ExpandH = true, IsSpace = true });

        public static void BeginHorizontal(params GUILayoutOption[] options) => BeginHorizontal(null, options);
        // A style draws a background box behind the group, and its padding insets the entries.
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options)
        {
            var group = new LayoutGroup { Horizontal = true, Padding = style != null ? style.padding.Copy() : new RectOffset() };
            group = GUILayoutUtility.BeginGroup((LayoutGroup)group.With(style, options));
            if (style != null) GUIPasses.Record("box", group.Rect, "");
        }
        public static void EndHorizontal() => GUILayoutUtility.EndGroup();

        public static void BeginVertical(params GUILayoutOption[] options) =>
            GUILayoutUtility.BeginGroup((LayoutGroup)new LayoutGroup().With(null, options));
        public static void EndVertical() => GUILayoutUtility.EndGroup();

        // Returns the scroll position, clamped to the content, after a ScrollWheel over the view
        // (20 px per wheel unit; a scroll view nested inside takes the wheel first). The content
        // inside is in scrolled coordinates and clipped to the view.
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            var scroll = GUILayoutUtility.BeginScroll(options);
            var e = Event.current;
            if (GUIPasses.PassType != EventType.Layout)
            {
                if (e.type == EventType.ScrollWheel && GUIPasses.Hit(scroll.Rect) &&
                    !scroll.OverInner(e.mousePosition - scroll.Rect.position + scrollPosition))
                {
                    scrollPosition.y += e.delta.y * 20f;
                    e.Use();
                }
                scrollPosition = new Vector2(0, Mathf.Clamp(scrollPosition.y, 0, scroll.MaxScroll));
            }
            GUIPasses.Record("scrollview", scroll.Rect, "", scrollPosition.y.ToString("0.##", CultureInfo.InvariantCulture));
            GUIPasses.PushGroup(scroll.Rect, scrollPosition, true);
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            GUILayoutUtility.EndGroup();
            GUIPasses.PopScroll();
        }

        public static GUILayoutOption Width(float width) => new GUILayoutOption(GUILayoutOption.Kind.Width, width);
        public static GUILayoutOption Height(float height) => new GUILayoutOption(GUILayoutOption.Kind.Height, height);
        public static GUILayoutOption MinWidth(float minWidth) => new GUILayoutOption(GUILayoutOption.Kind.MinWidth, minWidth);
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption(GUILayoutOption.Kind.ExpandWidth, expand ? 1 : 0);
    }
}
