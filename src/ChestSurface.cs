/*
 * Collects a chest's visible mesh surface in the anchor's local space so that labels can be placed
 * just outside it. The constructor turns each enabled, active mesh outside generatedRoot into
 * anchor-space triangles. A mesh whose data is not readable on the CPU becomes a box around its
 * transformed bounds instead. Depth looks along one anchor axis and returns the outermost triangle
 * hit, then tries the anchor's colliders, then falls back to the given bounds. LidSurfaceDepth
 * raises a depth to the highest triangle or box point inside a footprint.
 */
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace ContainerCustomizer
{
    internal sealed class ChestSurface
    {
        private readonly Transform _anchor;
        private readonly Collider[] _colliders;
        private readonly Bounds _bounds;
        /// <summary>
        /// Each entry holds three vertices already in anchor space, so later queries need no
        /// transforms.
        /// </summary>
        private readonly List<Vector3[]> _triangles = new List<Vector3[]>();
        /// <summary>
        /// Anchor-space boxes for meshes whose vertices cannot be read. Only LidSurfaceDepth
        /// consults them.
        /// </summary>
        private readonly List<Bounds> _unreadable = new List<Bounds>();

        internal ChestSurface(Transform anchor, Transform generatedRoot, Bounds bounds)
        {
            _anchor = anchor;
            _bounds = bounds;
            _colliders = anchor.GetComponentsInChildren<Collider>();
            foreach (MeshRenderer renderer in anchor.GetComponentsInChildren<MeshRenderer>())
            {
                // Meshes under generatedRoot are excluded, so they never count as chest surface.
                if (!renderer.enabled || !renderer.gameObject.activeInHierarchy || renderer.transform.IsChildOf(generatedRoot))
                {
                    continue;
                }
                MeshFilter filter = renderer.GetComponent<MeshFilter>();
                Mesh mesh = filter != null ? filter.sharedMesh : null;
                if (mesh == null)
                {
                    continue;
                }
                if (!mesh.isReadable)
                {
                    // Transforming all eight corners of the mesh bounds and encapsulating them
                    // gives a box that contains the rotated mesh. Transforming only min and max
                    // could miss corners once rotation is involved.
                    Bounds unreadable = new Bounds(anchor.InverseTransformPoint(filter.transform.TransformPoint(mesh.bounds.center)), Vector3.zero);
                    for (int x = -1; x <= 1; x += 2)
                    {
                        for (int y = -1; y <= 1; y += 2)
                        {
                            for (int z = -1; z <= 1; z += 2)
                            {
                                unreadable.Encapsulate(anchor.InverseTransformPoint(filter.transform.TransformPoint(mesh.bounds.center + Vector3.Scale(mesh.bounds.extents, new Vector3(x, y, z)))));
                            }
                        }
                    }
                    _unreadable.Add(unreadable);
                    continue;
                }
                // The vertex array is rewritten into anchor space before the triangles index into
                // it.
                Vector3[] vertices = mesh.vertices;
                for (int i = 0; i < vertices.Length; i++)
                {
                    vertices[i] = anchor.InverseTransformPoint(filter.transform.TransformPoint(vertices[i]));
                }
                int[] triangles = mesh.triangles;
                // The i + 2 bound drops any trailing incomplete triple.
                for (int i = 0; i + 2 < triangles.Length; i += 3)
                {
                    _triangles.Add(new[] { vertices[triangles[i]], vertices[triangles[i + 1]], vertices[triangles[i + 2]] });
                }
            }
        }

        /// <summary>
        /// Samples along the given anchor axis at the point's position on the other two axes, u and
        /// v in cyclic order. E.g. axis 1 (Y) gives u = 2 (Z) and v = 0 (X). The result is the
        /// outermost surface: the maximum depth on the positive side and the minimum on the
        /// negative side.
        /// </summary>
        internal float Depth(Vector3 point, int axis, bool positive, bool includeColliders = false)
        {
            int u = (axis + 1) % 3;
            int v = (axis + 2) % 3;
            float sampled = positive ? float.NegativeInfinity : float.PositiveInfinity;
            foreach (Vector3[] vertices in _triangles)
            {
                float depth;
                if (ChestGeometry.Intersect(point[u], point[v], vertices[0][u], vertices[0][v], vertices[0][axis], vertices[1][u], vertices[1][v], vertices[1][axis], vertices[2][u], vertices[2][v], vertices[2][axis], out depth))
                {
                    sampled = positive ? Mathf.Max(sampled, depth) : Mathf.Min(sampled, depth);
                }
            }
            // A triangle hit is returned directly unless includeColliders asks for colliders too.
            // Colliders are also tried when no triangle covers the point.
            if (!float.IsInfinity(sampled) && !includeColliders)
            {
                return sampled;
            }

            // The ray starts 1 unit beyond the bounds on the chosen side and points back toward
            // the chest, so each collider's first hit is its outer face. Origin and direction are
            // converted to world space for Collider.Raycast, and hit points are converted back to
            // anchor space.
            Vector3 direction = Vector3.zero;
            direction[axis] = positive ? -1f : 1f;
            Vector3 origin = point;
            origin[axis] = positive ? _bounds.max[axis] + 1f : _bounds.min[axis] - 1f;
            Ray ray = new Ray(_anchor.TransformPoint(origin), _anchor.TransformDirection(direction));
            foreach (Collider collider in _colliders)
            {
                RaycastHit hit;
                // Destroyed, disabled, trigger and inactive colliders are skipped, as are hits
                // beyond 100 world units.
                if (collider == null || !collider.enabled || collider.isTrigger || !collider.gameObject.activeInHierarchy || !collider.Raycast(ray, out hit, 100f))
                {
                    continue;
                }
                float depth = _anchor.InverseTransformPoint(hit.point)[axis];
                sampled = positive ? Mathf.Max(sampled, depth) : Mathf.Min(sampled, depth);
            }
            // When neither triangles nor colliders are hit, the bounds face on that side serves as
            // the depth.
            if (float.IsInfinity(sampled))
            {
                return positive ? _bounds.max[axis] : _bounds.min[axis];
            }
            return sampled;
        }

        /// <summary>
        /// Always measures upward along anchor Y over the footprint's X-Z extent, whatever axis
        /// produced sampledDepth. Triangles whose X-Z box misses the footprint are skipped, and the
        /// rest are clipped to the footprint by MaxDepth. The result never drops below
        /// sampledDepth.
        /// </summary>
        internal float LidSurfaceDepth(Bounds footprint, float sampledDepth)
        {
            float surface = sampledDepth;
            foreach (Vector3[] vertices in _triangles)
            {
                if (Mathf.Max(vertices[0].x, Mathf.Max(vertices[1].x, vertices[2].x)) < footprint.min.x ||
                    Mathf.Min(vertices[0].x, Mathf.Min(vertices[1].x, vertices[2].x)) > footprint.max.x ||
                    Mathf.Max(vertices[0].z, Mathf.Max(vertices[1].z, vertices[2].z)) < footprint.min.z ||
                    Mathf.Min(vertices[0].z, Mathf.Min(vertices[1].z, vertices[2].z)) > footprint.max.z)
                {
                    continue;
                }
                surface = Mathf.Max(surface, ChestGeometry.MaxDepth(
                    footprint.min.x,
                    footprint.min.z,
                    footprint.max.x,
                    footprint.max.z,
                    new ChestGeometry.Point(vertices[0].x, vertices[0].z, vertices[0].y),
                    new ChestGeometry.Point(vertices[1].x, vertices[1].z, vertices[1].y),
                    new ChestGeometry.Point(vertices[2].x, vertices[2].z, vertices[2].y)));
            }
            // An unreadable mesh counts with its box top wherever its X-Z extent overlaps the
            // footprint, since no finer shape is known.
            foreach (Bounds bounds in _unreadable)
            {
                if (bounds.max.x < footprint.min.x || bounds.min.x > footprint.max.x || bounds.max.z < footprint.min.z || bounds.min.z > footprint.max.z)
                {
                    continue;
                }
                surface = Mathf.Max(surface, bounds.max.y);
            }
            return surface;
        }
    }
}
