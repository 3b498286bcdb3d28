// Stand-in for UnityEngine's physics queries: Collider, BoxCollider (an oriented box in its transform's
// space, scale included), RaycastHit and Physics.Raycast / RaycastAll over every live collider.
// A ray that starts inside a box does not hit it, as with the engine's convex colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // Tests this collider alone (ignores layers and triggers); false when disabled or inactive.
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!enabled || !gameObject.activeInHierarchy || !Cast(ray, maxDistance, out hitInfo)) return false;
            hitInfo.collider = this;
            return true;
        }
        internal abstract bool Cast(Ray ray, float maxDistance, out RaycastHit hit);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        // World axis-aligned box.
        public Bounds bounds => Bounds.Transformed(new Bounds(center, size), transform.localToWorldMatrix);

        // Slab test in the box's local space; the line parameter is the same in both spaces.
        internal override bool Cast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            var toWorld = transform.localToWorldMatrix;
            var toLocal = toWorld.inverse;
            Vector3 o = toLocal.MultiplyPoint3x4(ray.origin), d = toLocal.MultiplyVector(ray.direction);
            Vector3 lo = center - size * 0.5f, hi = center + size * 0.5f;
            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
            int axis = -1; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                float s = -1;
                if (t1 > t2) { var tmp = t1; t1 = t2; t2 = tmp; s = 1; }
                if (t1 > tNear) { tNear = t1; axis = i; sign = s; }
                if (t2 < tFar) tFar = t2;
                if (tNear > tFar) return false;
            }
            if (axis < 0 || tNear < 0 || tNear > maxDistance) return false;
            var localNormal = Vector3.zero; localNormal[axis] = sign;
            Vector3 scale = transform.lossyScale;
            localNormal[axis] *= Math.Sign(scale[axis]) == 0 ? 1 : Math.Sign(scale[axis]);
            hit.point = ray.GetPoint(tNear);
            hit.distance = tNear;
            hit.normal = (transform.rotation * localNormal).normalized;
            return true;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        // Whether UseGlobal queries hit triggers (engine default true).
        public static bool queriesHitTriggers { get; set; } = true;

        // Every hit on a live, enabled collider of an active object whose layer is in the mask.
        static IEnumerable<RaycastHit> Hits(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            if (direction.sqrMagnitude == 0) yield break;
            var ray = new Ray(origin, direction);
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (var c in Object.Live.OfType<Collider>().ToArray())
            {
                if (!c || (layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !triggers)) continue;
                if (c.Raycast(ray, out var hit, maxDistance)) yield return hit;
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            bool any = false;
            foreach (var h in Hits(origin, direction, maxDistance, layerMask, queryTriggerInteraction))
                if (!any || h.distance < hitInfo.distance) { hitInfo = h; any = true; }
            return any;
        }

        // All hits, in no particular order.
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Hits(origin, direction, maxDistance, layerMask, queryTriggerInteraction).ToArray();
    }
}
