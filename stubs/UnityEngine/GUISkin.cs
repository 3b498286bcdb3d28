// Stand-in for UnityEngine's GUISkin: the set of styles IMGUI controls draw with. GUI.skin starts as
// a default skin made here (label 13 px, window padding 8 all round and 20 at the top, buttons sized
// from their font and padding); Object.Instantiate copies every style deeply.
namespace UnityEngine
{
    /// <summary>
    /// Only ten styles are kept here. The engine's GUISkin also has others, such as verticalSlider,
    /// scrollView and customStyles, and offers FindStyle.
    /// </summary>
    public sealed class GUISkin : ScriptableObject
    {
        public Font font { get; set; }
        public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
        public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
        public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
        public GUIStyle toggle { get; set; } = new GUIStyle { name = "toggle" };
        public GUIStyle textField { get; set; } = new GUIStyle { name = "textfield" };
        public GUIStyle textArea { get; set; } = new GUIStyle { name = "textarea" };
        public GUIStyle window { get; set; } = new GUIStyle { name = "window" };
        public GUIStyle horizontalSlider { get; set; } = new GUIStyle { name = "horizontalslider" };
        public GUIStyle horizontalScrollbarThumb { get; set; } = new GUIStyle { name = "horizontalscrollbarthumb" };
        public GUIStyle verticalScrollbarThumb { get; set; } = new GUIStyle { name = "verticalscrollbarthumb" };

        protected override Object Clone()
        {
            var copy = (GUISkin)base.Clone();
            copy.box = new GUIStyle(box); copy.label = new GUIStyle(label); copy.button = new GUIStyle(button);
            copy.toggle = new GUIStyle(toggle); copy.textField = new GUIStyle(textField); copy.textArea = new GUIStyle(textArea);
            copy.window = new GUIStyle(window); copy.horizontalSlider = new GUIStyle(horizontalSlider);
            copy.horizontalScrollbarThumb = new GUIStyle(horizontalScrollbarThumb);
            copy.verticalScrollbarThumb = new GUIStyle(verticalScrollbarThumb);
            return copy;
        }

        // The skin GUI.skin returns until another is set.
        internal static GUISkin CreateDefault()
        {
            var skin = new GUISkin { name = "DefaultSkin", hideFlags = HideFlags.HideAndDontSave };
            var text = new Color(0.9f, 0.9f, 0.9f, 1f);
            void Set(GUIStyle s, int size, RectOffset padding)
            {
                s.fontSize = size; s.padding = padding;
                foreach (var state in new[] { s.normal, s.hover, s.active, s.focused, s.onNormal, s.onHover, s.onActive, s.onFocused })
                    state.textColor = text;
            }
            Set(skin.label, 13, new RectOffset(2, 2, 2, 2)); skin.label.wordWrap = true;
            Set(skin.button, 13, new RectOffset(6, 6, 3, 3)); skin.button.alignment = TextAnchor.MiddleCenter;
            Set(skin.toggle, 13, new RectOffset(18, 2, 2, 2));
            Set(skin.textField, 13, new RectOffset(3, 3, 3, 3));
            Set(skin.textArea, 13, new RectOffset(3, 3, 3, 3)); skin.textArea.wordWrap = true;
            Set(skin.box, 13, new RectOffset(4, 4, 4, 4)); skin.box.alignment = TextAnchor.UpperCenter;
            Set(skin.window, 13, new RectOffset(8, 8, 20, 8)); skin.window.alignment = TextAnchor.UpperCenter;
            skin.horizontalSlider.fixedHeight = 12;
            return skin;
        }
    }
}
