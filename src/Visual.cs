using System.Collections.Generic;
using UnityEngine;

namespace ContainerCustomizer
{
    /// <summary>
    /// World labels of one container: tints its wood and builds its name, icon and plate from the
    /// stored style, on chest faces and lid or around a barrel, hidden beyond the label distance.
    /// </summary>
    internal sealed class Visual : MonoBehaviour
    {
        private const float IconHeight = 0.19f, EndIconHeight = 0.11f, BarrelIconRadius = 0.484f, BarrelIconY = 0.54f;
        private static readonly Color Gold = new Color(1f, 0.8f, 0.25f);
        private static readonly Color DarkPlate = new Color(0.06f, 0.045f, 0.035f);
        private readonly List<Renderer> _tinted = new List<Renderer>();
        private readonly List<Object> _made = new List<Object>();
        private Transform _anchor;
        private GameObject _root, _highlight;
        private Transform _ring;
        private CurvedLabel _curved;
        private string _built;

        internal void Render(ContainerHandle handle)
        {
            Style style = handle.Read();
            bool tint = Plugin.EnableWoodTint.Value;
            // The encoded style and the tint setting name what is shown, so an unchanged style
            // keeps its labels and their one-time layouts.
            string key = StyleCodec.Encode(style) + (tint ? "|tint" : "|plain");
            if (key == _built && _anchor != null) return;
            Clear();
            _built = key;
            _anchor = handle.Piece.transform;
            if (style.IsEmpty) return;
            Color wood = style.Wood;
            if (tint && wood != Color.white)
            {
                MaterialPropertyBlock block = new MaterialPropertyBlock();
                foreach (Renderer renderer in _anchor.GetComponentsInChildren<Renderer>(true))
                {
                    renderer.GetPropertyBlock(block);
                    block.SetColor("_Color", wood);
                    renderer.SetPropertyBlock(block);
                    _tinted.Add(renderer);
                }
            }
            Bounds bounds = LocalBounds(_anchor);
            _root = Make("ContainerCustomizer_Labels", _anchor).gameObject;
            ChestSurface surface = new ChestSurface(_anchor, _root.transform, bounds);
            if (handle.Barrel)
            {
                if (style.Faces) BuildRing(style, bounds);
            }
            else if (style.Faces)
            {
                Vector3 c = bounds.center, s = bounds.size;
                BuildFace(style, surface, "Side", new Vector3(c.x, c.y, bounds.max.z), Quaternion.identity, s.x, s.y);
                BuildFace(style, surface, "Side", new Vector3(c.x, c.y, bounds.min.z), Quaternion.Euler(0f, 180f, 0f), s.x, s.y);
                BuildFace(style, surface, "End", new Vector3(bounds.max.x, c.y, c.z), Quaternion.Euler(0f, 90f, 0f), s.z, s.y);
                BuildFace(style, surface, "End", new Vector3(bounds.min.x, c.y, c.z), Quaternion.Euler(0f, -90f, 0f), s.z, s.y);
            }
            if (style.Lid)
                BuildFace(style, surface, "Lid", new Vector3(bounds.center.x, bounds.max.y, bounds.center.z), Quaternion.Euler(-90f, 0f, 0f), bounds.size.x, bounds.size.z);
            Update();
        }

        internal void SetHighlight(bool on)
        {
            if (_highlight == null && on && _anchor != null)
            {
                Bounds bounds = LocalBounds(_anchor);
                TextMesh mark = Text(_anchor, "▼", "Highlight", Gold, 0.04f);
                mark.transform.localPosition = new Vector3(bounds.center.x, bounds.max.y + 0.35f, bounds.center.z);
                _highlight = mark.gameObject;
            }
            if (_highlight != null) _highlight.SetActive(on);
        }

        private void Update()
        {
            if (_root == null) return;
            Player player = Player.m_localPlayer;
            bool near = player != null && Vector3.Distance(player.transform.position, _anchor.position) <= Plugin.LabelDistance.Value;
            if (_root.activeSelf != near) _root.SetActive(near);
        }

        private void LateUpdate()
        {
            // The ring turns to the camera about the barrel's axis while CurvedLabel allows it.
            Camera camera = Camera.main;
            if (_ring == null || camera == null || !_curved.FollowsView) return;
            Vector3 toCamera = camera.transform.position - _ring.position;
            toCamera.y = 0f;
            if (toCamera.sqrMagnitude > 0.0001f) _ring.rotation = Quaternion.LookRotation(toCamera, Vector3.up);
        }

        private void OnDestroy() { Clear(); }

        private void Clear()
        {
            foreach (Renderer renderer in _tinted) if (renderer != null) renderer.SetPropertyBlock(null);
            _tinted.Clear();
            // Destroy takes effect at the end of the frame, so the old labels are hidden first and a
            // rebuild in this frame does not measure them as part of the container.
            if (_root != null) _root.SetActive(false);
            foreach (Object made in _made) if (made != null) Destroy(made);
            _made.Clear();
            _root = _highlight = null; _ring = null; _curved = null; _built = null;
        }

        /// <summary>One face of a chest or the lid: plate, name and icon laid out on the face, then
        /// pushed out onto the container's surface. Ends get the end-face layout, long sides the
        /// stacked one, and the lid fits an icon with the name under it.</summary>
        private void BuildFace(Style style, ChestSurface surface, string kind, Vector3 position, Quaternion rotation, float faceWidth, float faceHeight)
        {
            Transform face = Make(kind, _root.transform);
            face.localPosition = position; face.localRotation = rotation;
            float width = faceWidth * 0.8f, height = faceHeight * 0.7f;
            bool lid = kind == "Lid";
            Plate(style, face, width, height);
            TextMesh text = Name(style, face);
            Transform icon = Icon(style, face, (kind == "End" ? EndIconHeight : IconHeight) * style.IconScale);
            if (kind == "End") face.gameObject.AddComponent<ChestEndLabel>().Initialize(text, icon, width, height, 0.002f, style.IconScale);
            else if (lid && icon != null) face.gameObject.AddComponent<ScaledPlaneLabel>().Initialize(text, icon, width, height);
            // A side, or a lid with no icon, stacks what it has as one block.
            else face.gameObject.AddComponent<ChestLabel>().Initialize(text, icon, width, height, false);
            face.gameObject.AddComponent<ChestSurfaceLabel>().Initialize(_anchor, surface, lid, lid);
        }

        /// <summary>The barrel's ring: one glyph object a character, the icon and plate bent onto the
        /// staves, laid out by CurvedLabel.</summary>
        private void BuildRing(Style style, Bounds bounds)
        {
            _ring = Make("Ring", _root.transform);
            _ring.localPosition = new Vector3(bounds.center.x, bounds.min.y, bounds.center.z);
            // CurvedLabel works on a barrel 0.9 across and about 1.1 high; other sizes are scaled to it.
            _ring.localScale = new Vector3(bounds.size.x / 0.9f, bounds.size.y / 1.1f, bounds.size.z / 0.9f);
            bool plate = style.Background != BackgroundMode.Transparent;
            if (plate)
            {
                Transform band = Bent("Background", _ring, 0.46f, 1.2f, 0.3f, 0.8f);
                band.GetComponent<MeshRenderer>().sharedMaterial = LabelMaterial(null, PlateColor(style));
            }
            List<TextMesh> glyphs = new List<TextMesh>();
            for (int i = 0; i < style.Name.Length; i++)
                glyphs.Add(Text(_ring, style.Name[i].ToString(), "Char " + i, style.Text, 0.025f * style.TextScale));
            Transform icon = null;
            Texture2D texture = IconAtlas.Get(style.Icon, style.IconMode);
            if (texture != null)
            {
                float half = IconHeight * 0.5f * style.IconScale;
                icon = Bent("Icon", _ring, BarrelIconRadius, half / BarrelIconRadius, BarrelIconY - half, BarrelIconY + half);
                icon.GetComponent<MeshRenderer>().sharedMaterial = LabelMaterial(texture, IconColor(style));
            }
            _curved = _ring.gameObject.AddComponent<CurvedLabel>();
            _curved.Initialize(glyphs.ToArray(), icon, style.TextScale, plate, style.IconScale);
            _curved.SetCamera(Camera.main);
        }

        private void Plate(Style style, Transform face, float width, float height)
        {
            if (style.Background == BackgroundMode.Transparent) return;
            Transform plate = Quad("Background", face, width, height);
            plate.GetComponent<MeshRenderer>().sharedMaterial = LabelMaterial(null, PlateColor(style));
        }

        /// <summary>The name on a face, or null with no name, so the layouts place the icon alone.</summary>
        private TextMesh Name(Style style, Transform face) =>
            style.Name.Length == 0 ? null : Text(face, style.Name, "Name", style.Text, 0.025f * style.TextScale);

        private TextMesh Text(Transform parent, string value, string name, Color color, float characterSize)
        {
            Transform item = Make(name, parent);
            // Labels face out of the face's +z, where the viewer stands.
            item.localRotation = Quaternion.Euler(0f, 180f, 0f);
            TextMesh text = item.gameObject.AddComponent<TextMesh>();
            text.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            text.GetComponent<MeshRenderer>().sharedMaterial = text.font.material;
            text.fontSize = 48;
            text.characterSize = characterSize;
            text.anchor = TextAnchor.MiddleCenter;
            text.alignment = TextAlignment.Center;
            text.color = color;
            text.text = value;
            return text;
        }

        private Transform Icon(Style style, Transform face, float size)
        {
            Texture2D texture = IconAtlas.Get(style.Icon, style.IconMode);
            if (texture == null) return null;
            Transform icon = Quad("Icon", face, size, size);
            icon.localRotation = Quaternion.Euler(0f, 180f, 0f);
            icon.GetComponent<MeshRenderer>().sharedMaterial = LabelMaterial(texture, IconColor(style));
            return icon;
        }

        private Transform Quad(string name, Transform parent, float width, float height)
        {
            Mesh mesh = new Mesh { name = name };
            mesh.vertices = new[] { new Vector3(-width / 2f, -height / 2f, 0f), new Vector3(width / 2f, -height / 2f, 0f), new Vector3(-width / 2f, height / 2f, 0f), new Vector3(width / 2f, height / 2f, 0f) };
            mesh.uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
            mesh.triangles = new[] { 0, 2, 1, 2, 3, 1 };
            return Shape(name, parent, mesh);
        }

        /// <summary>A strip on the cylinder of the given radius about the ring's axis, from -halfAngle
        /// to +halfAngle radians and from y bottom to top, facing out.</summary>
        private Transform Bent(string name, Transform parent, float radius, float halfAngle, float bottom, float top)
        {
            const int Steps = 8;
            Vector3[] vertices = new Vector3[(Steps + 1) * 2];
            Vector2[] uv = new Vector2[vertices.Length];
            int[] triangles = new int[Steps * 6];
            for (int i = 0; i <= Steps; i++)
            {
                float t = i / (float)Steps, angle = Mathf.Lerp(halfAngle, -halfAngle, t);
                vertices[i * 2] = new Vector3(Mathf.Sin(angle) * radius, bottom, Mathf.Cos(angle) * radius);
                vertices[i * 2 + 1] = new Vector3(Mathf.Sin(angle) * radius, top, Mathf.Cos(angle) * radius);
                uv[i * 2] = new Vector2(t, 0f); uv[i * 2 + 1] = new Vector2(t, 1f);
                if (i == Steps) break;
                int v = i * 2;
                triangles[i * 6] = v; triangles[i * 6 + 1] = v + 1; triangles[i * 6 + 2] = v + 2;
                triangles[i * 6 + 3] = v + 1; triangles[i * 6 + 4] = v + 3; triangles[i * 6 + 5] = v + 2;
            }
            Mesh mesh = new Mesh { name = name, vertices = vertices, uv = uv, triangles = triangles };
            return Shape(name, parent, mesh);
        }

        private Transform Shape(string name, Transform parent, Mesh mesh)
        {
            mesh.RecalculateBounds();
            _made.Add(mesh);
            Transform item = Make(name, parent);
            item.gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
            item.gameObject.AddComponent<MeshRenderer>();
            return item;
        }

        private Material LabelMaterial(Texture2D texture, Color color)
        {
            Material material = new Material(Shader.Find("Sprites/Default")) { color = color };
            if (texture != null) material.mainTexture = texture;
            _made.Add(material);
            return material;
        }

        private Transform Make(string name, Transform parent)
        {
            GameObject item = new GameObject(name);
            // Ignore Raycast, so labels never block the crosshair or the search's line of sight.
            item.layer = 2;
            item.transform.SetParent(parent, false);
            if (parent == _anchor) _made.Add(item);
            return item.transform;
        }

        private static Color PlateColor(Style style) => style.Background == BackgroundMode.White ? Color.white : DarkPlate;
        // Original emoji keep their own colours; only pictograms and the monochrome form are tinted.
        private static Color IconColor(Style style) => style.IconMode == IconMode.EmojiOriginal ? Color.white : (Color)style.IconColor;

        /// <summary>The container's own meshes measured in the anchor's space.</summary>
        private Bounds LocalBounds(Transform anchor)
        {
            bool any = false;
            Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
            foreach (MeshFilter filter in anchor.GetComponentsInChildren<MeshFilter>())
            {
                if (filter.sharedMesh == null || (_root != null && filter.transform.IsChildOf(_root.transform))) continue;
                Bounds mesh = filter.sharedMesh.bounds;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = anchor.InverseTransformPoint(filter.transform.TransformPoint(mesh.center + Vector3.Scale(mesh.extents, new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f))));
                    if (!any) { bounds = new Bounds(corner, Vector3.zero); any = true; }
                    else bounds.Encapsulate(corner);
                }
            }
            return bounds;
        }
    }
}
