// Stand-in for UnityEngine's Shader, Material and MaterialPropertyBlock: named property stores
// ("_Color" is Material.color, "_MainTex" is Material.mainTexture).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();
        Shader(string name) { this.name = name; hideFlags = HideFlags.HideAndDontSave; }

        // One shared shader per name.
        public static Shader Find(string name)
        {
            if (name == null) return null;
            // Any name yields a shader in this stub, unlike Unity, where Shader.Find returns null
            // for a shader it cannot find.
            if (!byName.TryGetValue(name, out var s) || !s) byName[name] = s = new Shader(name);
            return s;
        }
    }

    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader) { this.shader = shader; name = shader ? shader.name : ""; }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public void SetColor(string name, Color value) => colors[name] = value;
        // Unset colours read as white for "_Color", else clear.
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : name == "_Color" ? Color.white : Color.clear;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public bool isEmpty => colors.Count == 0;
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.clear;
        public void Clear() => colors.Clear();

        internal void CopyTo(MaterialPropertyBlock other)
        {
            other.Clear();
            foreach (var kv in colors) other.colors[kv.Key] = kv.Value;
        }
    }
}
