// Stand-in for UnityEngine's Mesh and MeshFilter: vertex, triangle, uv and normal arrays (copied in and
// out), bounds, and a readable flag that UploadMeshData(true) clears.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        Color[] cols = new Color[0];
        int[] tris = new int[0];
        bool readable = true;

        public Mesh() { }

        public bool isReadable => readable;
        public int vertexCount => verts.Length;
        public Bounds bounds { get; set; }

        void CheckReadable()
        {
            if (!readable) throw new UnityException($"Not allowed to access vertices on mesh '{name}' (isReadable is false; Read/Write must be enabled in import settings)");
        }
        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        public Vector3[] vertices { get { CheckReadable(); return Copy(verts); } set { CheckReadable(); verts = Copy(value); } }
        public Vector3[] normals { get { CheckReadable(); return Copy(norms); } set { CheckReadable(); norms = Copy(value); } }
        public Vector2[] uv { get { CheckReadable(); return Copy(uvs); } set { CheckReadable(); uvs = Copy(value); } }
        public Color[] colors { get { CheckReadable(); return Copy(cols); } set { CheckReadable(); cols = Copy(value); } }
        // Setting triangles also recalculates the bounds; indices past the vertices are refused.
        public int[] triangles
        {
            get { CheckReadable(); return Copy(tris); }
            set
            {
                CheckReadable();
                var t = Copy(value);
                if (t.Length % 3 != 0 || t.Any(i => i < 0 || i >= verts.Length)) { Debug.LogError("Mesh.triangles: the array is not a multiple of 3 or references out of bounds vertices."); return; }
                tris = t;
                RecalculateBounds();
            }
        }

        public void Clear() { CheckReadable(); verts = new Vector3[0]; norms = new Vector3[0]; uvs = new Vector2[0]; cols = new Color[0]; tris = new int[0]; bounds = default; }

        public void RecalculateBounds()
        {
            CheckReadable();
            if (verts.Length == 0) { bounds = default; return; }
            var b = new Bounds(verts[0], Vector3.zero);
            foreach (var v in verts) b.Encapsulate(v);
            bounds = b;
        }

        // Per-vertex sum of the normals of the faces using it (front faces wind clockwise).
        public void RecalculateNormals()
        {
            CheckReadable();
            var n = new Vector3[verts.Length];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = verts[tris[i]], face = Vector3.Cross(verts[tris[i + 1]] - a, verts[tris[i + 2]] - a).normalized;
                n[tris[i]] += face; n[tris[i + 1]] += face; n[tris[i + 2]] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            norms = n;
        }

        public void UploadMeshData(bool markNoLongerReadable) { if (markNoLongerReadable) readable = false; }

        protected override Object Clone()
        {
            var m = (Mesh)base.Clone();
            m.verts = Copy(verts); m.norms = Copy(norms); m.uvs = Copy(uvs); m.cols = Copy(cols); m.tris = Copy(tris);
            return m;
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh shared;
        bool instanced;

        public Mesh sharedMesh { get => shared; set { shared = value; instanced = false; } }
        // The filter's own copy of the shared mesh, made on first use.
        public Mesh mesh
        {
            get
            {
                if (!instanced && shared != null) { var name = shared.name; shared = Instantiate(shared); shared.name = name + " Instance"; instanced = true; }
                else if (shared == null) { shared = new Mesh(); instanced = true; }
                return shared;
            }
            set => sharedMesh = value;
        }
    }
}
