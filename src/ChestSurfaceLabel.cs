/*
 * Moves each renderer under a label so it sits just outside a chest surface along the label's
 * facing axis. Initialize picks the axis closest to the label's forward direction and hides all
 * renderers. After two frames, LateUpdate samples a 5 by 5 grid over each renderer through
 * ChestSurface.Depth. It then moves each renderer to that depth plus a small gap and shows it. A
 * pass that met unbuilt non-blank text repeats, and lid labels also repeat after their rotation
 * changes by 2 degrees or more.
 */
using UnityEngine;

namespace ContainerCustomizer
{
    internal sealed class ChestSurfaceLabel : MonoBehaviour
    {
        private Transform _chest;
        private ChestSurface _surface;
        private Renderer[] _renderers;
        private int _axis;
        private int _settleFrames;
        private bool _positive;
        private bool _lid;
        private Quaternion _lastRotation;
        private bool _ready;
        private bool _guardLidSurface;

        internal void Initialize(Transform chest, ChestSurface surface, bool lid, bool guardLidSurface = false)
        {
            _chest = chest;
            _surface = surface;
            _lid = lid;
            _guardLidSurface = lid && guardLidSurface;
            Vector3 outward = transform.localRotation * Vector3.forward;
            // A component above 0.9 on Y, then on X, picks that axis, otherwise Z. E.g. outward
            // (0, 0.95, 0.3) picks axis 1, and its positive Y component makes the label measure
            // the positive side.
            _axis = Mathf.Abs(outward.y) > 0.9f ? 1 : (Mathf.Abs(outward.x) > 0.9f ? 0 : 2);
            _positive = outward[_axis] > 0f;
            _renderers = GetComponentsInChildren<Renderer>(true);
            foreach (Renderer renderer in _renderers)
            {
                renderer.enabled = false;
            }
        }

        private void LateUpdate()
        {
            // _settleFrames counts every call, so the first two frames are skipped while meshes
            // build. A ready non-lid label is never measured again. A ready lid label is measured
            // again only when its local rotation has moved 2 degrees or more since the last pass.
            if (_settleFrames++ < 2 || (_ready && (!_lid || Quaternion.Angle(_lastRotation, transform.localRotation) < 2f)))
            {
                return;
            }

            bool measured = true;
            float[] depths = new float[_renderers.Length];
            float background = _positive ? float.NegativeInfinity : float.PositiveInfinity;
            for (int i = 0; i < _renderers.Length; i++)
            {
                Renderer renderer = _renderers[i];
                if (renderer == null)
                {
                    continue;
                }
                Bounds local = renderer.localBounds;
                if (local.size.x <= 0f || local.size.y <= 0f)
                {
                    TextMesh text = renderer.GetComponent<TextMesh>();
                    // Zero-size bounds on a non-text renderer, or on non-blank text, mean the mesh
                    // is not built. The others are still placed, but the pass is marked unfinished
                    // so it runs again. Blank text is simply skipped.
                    if (text == null || !string.IsNullOrWhiteSpace(text.text))
                    {
                        measured = false;
                    }
                    continue;
                }
                float depth = _positive ? float.NegativeInfinity : float.PositiveInfinity;
                bool lidSurface = _guardLidSurface;
                // The footprint starts at the renderer centre in chest space and grows to cover
                // every grid point. It matters only for the lid surface check.
                Bounds footprint = new Bounds(_chest.InverseTransformPoint(renderer.transform.TransformPoint(local.center)), Vector3.zero);
                for (int x = 0; x <= 4; x++)
                {
                    for (int y = 0; y <= 4; y++)
                    {
                        // Points sit at quarter steps across the bounds at the bounds' centre
                        // depth, and the outermost sampled depth wins.
                        Vector3 point = new Vector3(Mathf.Lerp(local.min.x, local.max.x, x / 4f), Mathf.Lerp(local.min.y, local.max.y, y / 4f), local.center.z);
                        Vector3 world = renderer.transform.TransformPoint(point);
                        Vector3 chestPoint = _chest.InverseTransformPoint(world);
                        footprint.Encapsulate(chestPoint);
                        float sampled = _surface.Depth(chestPoint, _axis, _positive, lidSurface);
                        depth = _positive ? Mathf.Max(depth, sampled) : Mathf.Min(depth, sampled);
                    }
                }
                // A renderer named Background records its depth as a floor that the second pass
                // applies to every renderer, so the other parts never end up behind it.
                depths[i] = lidSurface ? _surface.LidSurfaceDepth(footprint, depth) : depth;
                if (renderer.name == "Background")
                {
                    background = depths[i];
                }
            }

            for (int i = 0; i < _renderers.Length; i++)
            {
                Renderer renderer = _renderers[i];
                if (renderer == null)
                {
                    continue;
                }
                Bounds local = renderer.localBounds;
                if (local.size.x <= 0f || local.size.y <= 0f)
                {
                    continue;
                }
                float depth = depths[i];
                if (!float.IsInfinity(background))
                {
                    depth = _positive ? Mathf.Max(depth, background) : Mathf.Min(depth, background);
                }
                Vector3 chestLocal = _chest.InverseTransformPoint(renderer.transform.TransformPoint(local.center));
                // Background gets 0.003 and the other parts get 0.007 beyond their depth. Since
                // their depth is at least the background's, they sit at least 0.004 in front of
                // it.
                float gap = renderer.name == "Background" ? 0.003f : 0.007f;
                Vector3 chestOffset = Vector3.zero;
                // Moves only along the axis: target depth plus gap minus the current centre depth.
                // E.g. positive side, depth 0.5, centre at 0.48: offset 0.5 + 0.007 - 0.48 =
                // 0.027.
                chestOffset[_axis] = depth + (_positive ? gap : -gap) - chestLocal[_axis];
                // TransformVector keeps the chest's scale. Because the offset comes from the
                // current centre, a repeat pass moves each renderer to the new depth instead of
                // adding to the earlier shift.
                renderer.transform.position += _chest.TransformVector(chestOffset);
                renderer.enabled = true;
            }

            _lastRotation = transform.localRotation;
            _ready = measured;
        }
    }
}
