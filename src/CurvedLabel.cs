/*
 * Wraps a row of TextMesh pieces around a vertical circle and shows only the pieces that face a
 * camera. Initialize records each piece's renderer and colour, hides the text by zeroing alpha and
 * disables the icon renderer. LateUpdate retries TryArrange until every non-blank piece has
 * measurable bounds. TryArrange gets advances, arc angles, a horizontal scale and stack offsets
 * from LabelGeometry, places the pieces on the circle, and may shrink the icon mesh. After that,
 * and once SetCamera has supplied a camera, each frame toggles renderers by which side the camera
 * is on.
 */
using UnityEngine;

namespace ContainerCustomizer
{
    internal sealed class CurvedLabel : MonoBehaviour
    {
        private TextMesh[] _text;
        private MeshRenderer[] _renderers;
        private Bounds[] _bounds;
        private Color[] _colors;
        private float[] _angles;
        private Transform _icon;
        private Renderer _iconRenderer;
        private Camera _camera;
        private bool _ready;
        private float _fontScale = 1f;
        private float _iconScale = 1f;
        private float _radius = 0.452f;
        private float _span;
        private int _measurementAttempts;

        /// <summary>
        /// True until the pieces are arranged, and afterwards only while the text spans at most 162
        /// degrees of arc; _span is compared in radians.
        /// </summary>
        internal bool FollowsView { get { return !_ready || _span <= 162f * Mathf.Deg2Rad; } }

        internal void Initialize(TextMesh[] text, Transform icon, float fontScale, bool hasBackground, float iconScale = 1f)
        {
            _fontScale = fontScale;
            _iconScale = iconScale;
            _radius = hasBackground ? 0.467f : 0.452f;
            _text = text;
            _icon = icon;
            _iconRenderer = icon != null ? icon.GetComponent<Renderer>() : null;
            _renderers = new MeshRenderer[text.Length];
            _bounds = new Bounds[text.Length];
            _colors = new Color[text.Length];
            _angles = new float[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                _renderers[i] = text[i].GetComponent<MeshRenderer>();
                _colors[i] = text[i].color;
                Color hidden = _colors[i];
                hidden.a = 0f;
                text[i].color = hidden;
            }
            if (_iconRenderer != null)
            {
                _iconRenderer.enabled = false;
            }
        }

        internal void SetCamera(Camera camera)
        {
            _camera = camera;
        }

        private void LateUpdate()
        {
            if (_text == null)
            {
                return;
            }
            if (!_ready && !TryArrange())
            {
                return;
            }
            if (_camera == null)
            {
                return;
            }
            for (int i = 0; i < _renderers.Length; i++)
            {
                Vector3 localNormal = new Vector3(Mathf.Sin(_angles[i]), 0f, Mathf.Cos(_angles[i]));
                Vector3 position = transform.TransformPoint(localNormal * _radius);
                // A piece is drawn only if it has width and the camera lies on the outer side of
                // the plane through its arc position, facing along its outward normal, i.e. the
                // dot product with the vector to the camera is positive.
                _renderers[i].enabled = _bounds[i].size.x > 0f && Vector3.Dot(transform.TransformDirection(localNormal), _camera.transform.position - position) > 0f;
            }
            if (_iconRenderer != null)
            {
                // The icon uses the label's forward axis and a point 0.484 forward, so it shows
                // only from the front.
                _iconRenderer.enabled = Vector3.Dot(transform.forward, _camera.transform.position - transform.TransformPoint(Vector3.forward * 0.484f)) > 0f;
            }
        }

        private bool TryArrange()
        {
            // From the third attempt on, a piece that still has no bounds is replaced by "?",
            // giving the next attempt something to measure.
            _measurementAttempts++;
            float minY = float.PositiveInfinity;
            float maxY = float.NegativeInfinity;
            for (int i = 0; i < _text.Length; i++)
            {
                if (string.IsNullOrWhiteSpace(_text[i].text))
                {
                    continue;
                }
                Bounds bounds = _renderers[i].localBounds;
                if (bounds.size.x <= 0f || bounds.size.y <= 0f)
                {
                    if (_measurementAttempts >= 3 && _text[i].text != "?")
                    {
                        _text[i].text = "?";
                    }
                    return false;
                }
                _bounds[i] = bounds;
                minY = Mathf.Min(minY, bounds.min.y);
                maxY = Mathf.Max(maxY, bounds.max.y);
            }

            // If every piece is blank, minY stays infinite, so the height and the middle both
            // become 0.
            float textHeight = float.IsInfinity(minY) ? 0f : maxY - minY;
            float middle = textHeight > 0f ? (minY + maxY) * 0.5f : 0f;
            float[] advances = new float[_text.Length];
            for (int i = 0; i < advances.Length; i++)
            {
                // Blank pieces advance by a word space from LabelGeometry instead of their
                // zero-size bounds.
                advances[i] = string.IsNullOrWhiteSpace(_text[i].text) ? LabelGeometry.WordSpace(textHeight, _fontScale) : _bounds[i].size.x;
            }

            float scale;
            LabelGeometry.ArrangeArc(advances, _radius, LabelGeometry.TrackingGap(textHeight, _fontScale), out scale, out _span, _angles);
            float fittedIconScale = LabelGeometry.FitIconScale(textHeight, _iconScale);
            // The icon is only ever shrunk. Each vertex's angle around Y and its height offset
            // from 0.54 are multiplied by ratio, and the vertex is put back at radius 0.484. E.g.
            // ratio 0.5 moves a vertex at 20 degrees to 10 degrees. The shared mesh itself is
            // rewritten.
            if (_icon != null && fittedIconScale < _iconScale)
            {
                Mesh mesh = _icon.GetComponent<MeshFilter>().sharedMesh;
                Vector3[] vertices = mesh.vertices;
                float ratio = fittedIconScale / _iconScale;
                for (int i = 0; i < vertices.Length; i++)
                {
                    float angle = Mathf.Atan2(vertices[i].x, vertices[i].z) * ratio;
                    vertices[i] = new Vector3(Mathf.Sin(angle) * 0.484f, 0.54f + (vertices[i].y - 0.54f) * ratio, Mathf.Cos(angle) * 0.484f);
                }
                mesh.vertices = vertices;
                mesh.RecalculateBounds();
            }
            float textY;
            float iconY;
            LabelGeometry.Stack(textHeight, _icon != null, out textY, out iconY, fittedIconScale);
            for (int i = 0; i < _text.Length; i++)
            {
                float angle = _angles[i];
                // Adding 180 degrees makes each piece's local forward point toward the circle's
                // centre.
                Quaternion rotation = Quaternion.Euler(0f, angle * Mathf.Rad2Deg + 180f, 0f);
                Vector3 position = new Vector3(Mathf.Sin(angle) * _radius, textY, Mathf.Cos(angle) * _radius);
                Transform textTransform = _text[i].transform;
                _text[i].color = _colors[i];
                // Only X is scaled, so the arc scale narrows or widens the pieces without changing
                // their height.
                textTransform.localScale = new Vector3(scale, 1f, 1f);
                textTransform.localRotation = rotation;
                // Subtracting the rotated centre, with X scaled and Y at the shared middle,
                // centres each piece on its arc point. Pieces of different heights therefore share
                // one middle line at textY.
                textTransform.localPosition = position - rotation * new Vector3(_bounds[i].center.x * scale, middle, 0f);
            }
            if (_icon != null)
            {
                // The icon vertices are arranged around y 0.54, so subtracting it puts the icon's
                // middle at iconY.
                _icon.localPosition = new Vector3(0f, iconY - 0.54f, 0f);
            }
            // _ready is never cleared here, so later text changes are not measured again by this
            // component.
            _ready = true;
            return true;
        }
    }
}
