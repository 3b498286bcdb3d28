// Stand-in for UnityEngine's Renderer, MeshRenderer and TextMesh. A MeshRenderer's local bounds come from
// its GameObject's TextMesh when there is one, else from the sibling MeshFilter's mesh.
//
// TextMesh bounds rule (plain, no real glyphs): em = characterSize * (fontSize > 0 ? fontSize : 13) * 0.1;
// each character advances 0.5 em (wide ones - U+2E80 and up, symbol/dingbat emoji U+2600..U+27BF, and
// surrogate pairs counted once - advance 1 em; '\r', zero-width joiner and variation selectors advance 0);
// lines split at '\n' and each is em high; size = (widest line, lines * em * lineSpacing, 0); the anchor
// places the box around the origin (UpperLeft: x 0..w, y -h..0; UpperCenter: x centred, y -h..0;
// MiddleCenter: centred on 0). Empty or whitespace-only text has zero-size bounds at the origin.
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] materials = new Material[0];
        MaterialPropertyBlock block;

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => materials.Length > 0 ? materials[0] : null; set => materials = new[] { value }; }

        public virtual Bounds localBounds { get; }
        // The world axis-aligned box around localBounds.
        public Bounds bounds => Bounds.Transformed(localBounds, transform.localToWorldMatrix);

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null) { block = null; return; }
            if (block == null) block = new MaterialPropertyBlock();
            properties.CopyTo(block);
        }
        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            if (block != null) block.CopyTo(dest); else dest.Clear();
        }
    }

    public class MeshRenderer : Renderer
    {
        public override Bounds localBounds
        {
            get
            {
                var text = GetComponent<TextMesh>();
                if (text != null) return text.LocalBounds();
                var filter = GetComponent<MeshFilter>();
                return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : default;
            }
        }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
        public TextAlignment alignment { get; set; } = TextAlignment.Left;
        public Font font { get; set; }
        public float lineSpacing { get; } = 1f;

        internal Bounds LocalBounds()
        {
            string s = text ?? "";
            if (string.IsNullOrWhiteSpace(s)) return default;
            float em = characterSize * (fontSize > 0 ? fontSize : 13) * 0.1f;
            string[] lines = s.Split('\n');
            float w = lines.Max(l => LineWidth(l, em)), h = lines.Length * em * lineSpacing;
            int col = (int)anchor % 3, row = (int)anchor / 3;
            float x = col == 0 ? w / 2 : col == 1 ? 0 : -w / 2;
            float y = row == 0 ? -h / 2 : row == 1 ? 0 : h / 2;
            return new Bounds(new Vector3(x, y, 0), new Vector3(w, h, 0));
        }

        static float LineWidth(string line, float em)
        {
            float w = 0;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (c == '\r' || c == '\u200D' || (c >= '\uFE00' && c <= '\uFE0F')) continue;
                if (char.IsHighSurrogate(c) && i + 1 < line.Length && char.IsLowSurrogate(line[i + 1])) { i++; w += em; }
                else w += c >= '\u2E80' || (c >= '\u2600' && c <= '\u27BF') ? em : em * 0.5f;
            }
            return w;
        }
    }
}
