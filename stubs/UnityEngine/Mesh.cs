// Stand-in for UnityEngine's Mesh and MeshFilter: vertex, triangle and uv arrays (copied in and out),
// bounds and normals. Nothing here makes a mesh unreadable, so isReadable is always true.
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        int[] tris = new int[0];

        public Mesh() { }

        public bool isReadable => true;
        public Bounds bounds { get; set; }

        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        public Vector3[] vertices { get => Copy(verts); set => verts = Copy(value); }
        public Vector2[] uv { get => Copy(uvs); set => uvs = Copy(value); }
        // Setting triangles also recalculates the bounds; indices past the vertices are refused.
        public int[] triangles
        {
            get => Copy(tris);
            set
            {
                var t = Copy(value);
                if (t.Length % 3 != 0 || t.Any(i => i < 0 || i >= verts.Length)) { Debug.LogError("Mesh.triangles: the array is not a multiple of 3 or references out of bounds vertices."); return; }
                tris = t;
                RecalculateBounds();
            }
        }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = default; return; }
            var b = new Bounds(verts[0], Vector3.zero);
            foreach (var v in verts) b.Encapsulate(v);
            bounds = b;
        }

        // Per-vertex sum of the normals of the faces using it (front faces wind clockwise).
        public void RecalculateNormals()
        {
            var n = new Vector3[verts.Length];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = verts[tris[i]], face = Vector3.Cross(verts[tris[i + 1]] - a, verts[tris[i + 2]] - a).normalized;
                n[tris[i]] += face; n[tris[i + 1]] += face; n[tris[i + 2]] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            norms = n;
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}
