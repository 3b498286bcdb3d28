/*
 * Fits a TextMesh and an optional icon into a width by height area, one time, once the text mesh
 * has been built. Initialize may shrink the icon and pushes it out along its forward axis. It then
 * hides the text by zeroing its alpha and deactivates the icon, so neither shows at the wrong
 * size. The first LateUpdate with usable bounds scales and centres the text, puts the icon below
 * it, restores the colour and disables the component.
 */
using UnityEngine;

namespace ContainerCustomizer
{
    internal sealed class ChestEndLabel : MonoBehaviour
    {
        private TextMesh _text;
        private MeshRenderer _renderer;
        private Transform _icon;
        private Color _color;
        private float _iconSize = 0.11f;
        private float _width;
        private float _height;
        private const float Gap = 0.025f;

        internal void Initialize(TextMesh text, Transform icon, float width, float height, float iconSurfaceOffset, float iconScale = 1f)
        {
            _text = text;
            _icon = icon;
            _width = width;
            _height = height;
            _iconSize = 0.11f * iconScale;
            if (_icon != null && iconScale != 1f)
            {
                // The icon can only shrink, because fit is capped at 1. The limits are 90% of the
                // width and 40% of the height when text shares the area, or 90% of the height when
                // the icon is alone. E.g. iconScale 2 gives size 0.22; with width 0.2, height 0.3
                // and text, min(0.18, 0.12) / 0.22 ≈ 0.545, so the size becomes 0.12.
                float fit = Mathf.Min(1f, Mathf.Min(width * 0.9f, height * (text != null ? 0.4f : 0.9f)) / _iconSize);
                _icon.localScale = Vector3.Scale(_icon.localScale, new Vector3(fit, fit, 1f));
                _iconSize *= fit;
            }
            if (_icon != null)
            {
                _icon.localPosition += Vector3.forward * iconSurfaceOffset;
            }
            // With no text there is nothing to measure, so the icon keeps its state and per-frame
            // updates stop.
            if (text == null)
            {
                enabled = false;
                return;
            }
            _renderer = text.GetComponent<MeshRenderer>();
            _color = text.color;
            Color color = _color;
            color.a = 0f;
            text.color = color;
            if (_icon != null)
            {
                _icon.gameObject.SetActive(false);
            }
        }

        private void LateUpdate()
        {
            if (_text == null)
            {
                enabled = false;
                return;
            }

            // Blank text has no bounds to fit, so only the icon is shown and the text stays
            // transparent.
            if (string.IsNullOrWhiteSpace(_text.text))
            {
                if (_icon != null)
                {
                    _icon.gameObject.SetActive(true);
                }
                enabled = false;
                return;
            }

            Bounds bounds = _renderer.localBounds;
            // Zero-size bounds mean the text mesh is not built yet. Returning without disabling
            // makes the next frame retry.
            if (bounds.size.x <= 0f || bounds.size.y <= 0f)
            {
                return;
            }

            // With an icon, room for one icon plus gap is reserved on both sides of the centred
            // text, so the icon below stays inside the height. The reserve is floored at 0.02.
            // E.g. height 0.4 with icon 0.11 and gap 0.025 leaves 0.4 - 0.27 = 0.13 for text.
            float textReserve = _icon != null ? _height - 2f * (_iconSize + Gap) : _height;
            float fit = Mathf.Min(1f, Mathf.Min(_width / bounds.size.x, Mathf.Max(0.02f, textReserve) / bounds.size.y));
            Vector3 scale = new Vector3(fit, fit, 1f);
            _text.transform.localScale = scale;
            // Subtracting the rotated, scaled bounds centre puts the text's visual centre, not its
            // pivot, at the origin, 0.005 forward.
            _text.transform.localPosition = new Vector3(0f, 0f, 0.005f) - _text.transform.localRotation * Vector3.Scale(bounds.center, scale);
            _text.color = _color;
            if (_icon != null)
            {
                // The icon centre goes half the fitted text height, plus the gap, plus half the
                // icon size below the origin, and keeps the z offset added in Initialize.
                _icon.localPosition = new Vector3(0f, -(bounds.size.y * fit * 0.5f + Gap + _iconSize * 0.5f), _icon.localPosition.z);
                _icon.gameObject.SetActive(true);
            }
            enabled = false;
        }
    }
}
