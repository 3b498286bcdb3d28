// Stand-in for UnityEngine's GUIStyle, GUIStyleState and GUIContent: plain data for the IMGUI
// stand-in. Text is measured by a fixed rule (no font metrics): see GUIStyle.CalcSize.
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text { get; set; } = "";
        public GUIContent(string text) { this.text = text ?? ""; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }
        internal GUIStyleState Copy() => new GUIStyleState { textColor = textColor, background = background };
    }

    public class GUIStyle
    {
        // Font size used when fontSize is 0.
        internal const int DefaultFontSize = 13;

        public string name { get; set; } = "";
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public GUIStyleState focused { get; set; } = new GUIStyleState();
        public GUIStyleState onNormal { get; set; } = new GUIStyleState();
        public GUIStyleState onHover { get; set; } = new GUIStyleState();
        public GUIStyleState onActive { get; set; } = new GUIStyleState();
        public GUIStyleState onFocused { get; set; } = new GUIStyleState();
        public RectOffset border { get; set; } = new RectOffset();
        public RectOffset padding { get; set; } = new RectOffset();
        public Font font { get; set; }
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; } = true;
        // A value above 0 fixes the control's size in GUILayout.
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }

        public GUIStyle() { }
        // A deep copy: states and offsets are new objects, textures and font are shared.
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name; font = other.font; fontSize = other.fontSize; alignment = other.alignment;
            wordWrap = other.wordWrap; richText = other.richText; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
            normal = other.normal.Copy(); hover = other.hover.Copy(); active = other.active.Copy(); focused = other.focused.Copy();
            onNormal = other.onNormal.Copy(); onHover = other.onHover.Copy(); onActive = other.onActive.Copy(); onFocused = other.onFocused.Copy();
            border = other.border.Copy(); padding = other.padding.Copy();
        }

        internal float EffectiveFontSize => fontSize > 0 ? fontSize : DefaultFontSize;

        // The stand-in's text measure, the same for every font: each line is (text elements x
        // fontSize x 0.55) wide and fontSize x 1.3 high; the size is the widest line by the line count,
        // plus the padding. No word wrapping is simulated.
        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = (content?.text ?? "").Split('\n');
            int longest = lines.Max(l => new StringInfo(l).LengthInTextElements);
            float size = EffectiveFontSize;
            return new Vector2(longest * size * 0.55f + padding.horizontal, lines.Length * size * 1.3f + padding.vertical);
        }

    }
}
