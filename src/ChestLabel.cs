/*
 * Stacks a text and an optional icon inside a width by height area, one time, on the first
 * LateUpdate where the text mesh has height. Each item's size is its renderer's local bounds times
 * its current local scale. ChestGeometry.Stack turns those sizes into one fit factor and two
 * vertical offsets, which Place applies before the component disables itself.
 */
using UnityEngine;

namespace ContainerCustomizer
{
    internal sealed class ChestLabel : MonoBehaviour
    {
        private TextMesh _text;
        private Transform _icon;
        private float _width;
        private float _height;
        private bool _iconBelow;

        internal void Initialize(TextMesh text, Transform icon, float width, float height, bool iconBelow)
        {
            _text = text;
            _icon = icon;
            _width = width;
            _height = height;
            _iconBelow = iconBelow;
        }

        private void LateUpdate()
        {
            Bounds textBounds = _text != null ? _text.GetComponent<MeshRenderer>().localBounds : default(Bounds);
            Bounds iconBounds = _icon != null ? _icon.GetComponent<MeshRenderer>().localBounds : default(Bounds);
            // An unbuilt text mesh reports zero height. Returning keeps the component enabled, so
            // the next frame retries; a null text is not waited for.
            if (_text != null && textBounds.size.y <= 0f)
            {
                return;
            }

            Vector3 textSize = _text != null ? Vector3.Scale(textBounds.size, _text.transform.localScale) : Vector3.zero;
            Vector3 iconSize = _icon != null ? Vector3.Scale(iconBounds.size, _icon.localScale) : Vector3.zero;
            float fit, textY, iconY;
            ChestGeometry.Stack(textSize.x, textSize.y, iconSize.x, iconSize.y, _width, _height, _iconBelow, out fit, out textY, out iconY);
            if (_text != null)
            {
                Place(_text.transform, textBounds, fit, textY);
            }
            if (_icon != null)
            {
                Place(_icon, iconBounds, fit, iconY);
            }
            enabled = false;
        }

        /// <summary>
        /// Multiplies the existing scale by fit, then offsets by the rotated, scaled bounds centre,
        /// so the item's visual centre lands at (0, y, 0).
        /// </summary>
        private static void Place(Transform item, Bounds bounds, float fit, float y)
        {
            item.localScale = Vector3.Scale(item.localScale, new Vector3(fit, fit, 1f));
            item.localPosition = new Vector3(0f, y, 0f) - item.localRotation * Vector3.Scale(bounds.center, item.localScale);
        }
    }
}
