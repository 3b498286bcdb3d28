// Stand-in for UnityEngine's Matrix4x4: affine transforms (translation, rotation, scale) as used by Transform.
using System;

namespace UnityEngine
{
    public struct Matrix4x4
    {
        /// <summary>
        /// Only the top three rows are stored, so every matrix here is affine with an implied
        /// bottom row of 0, 0, 0, 1, whereas Unity's Matrix4x4 keeps all sixteen elements, m30 to
        /// m33 included.
        /// </summary>
        public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23;

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 r = q * Vector3.right * s.x, u = q * Vector3.up * s.y, f = q * Vector3.forward * s.z;
            return new Matrix4x4
            {
                m00 = r.x, m01 = u.x, m02 = f.x, m03 = pos.x,
                m10 = r.y, m11 = u.y, m12 = f.y, m13 = pos.y,
                m20 = r.z, m21 = u.z, m22 = f.z, m23 = pos.z
            };
        }

        public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(
            m00 * p.x + m01 * p.y + m02 * p.z + m03,
            m10 * p.x + m11 * p.y + m12 * p.z + m13,
            m20 * p.x + m21 * p.y + m22 * p.z + m23);
        public Vector3 MultiplyVector(Vector3 v) => new Vector3(
            m00 * v.x + m01 * v.y + m02 * v.z,
            m10 * v.x + m11 * v.y + m12 * v.z,
            m20 * v.x + m21 * v.y + m22 * v.z);

        // Inverse of the affine part (a singular matrix gives zero linear part).
        public Matrix4x4 inverse
        {
            get
            {
                float c00 = m11 * m22 - m12 * m21, c01 = m02 * m21 - m01 * m22, c02 = m01 * m12 - m02 * m11;
                float det = m00 * c00 + m10 * c01 + m20 * c02;
                float id = Math.Abs(det) < 1e-20f ? 0f : 1f / det;
                var r = new Matrix4x4
                {
                    m00 = c00 * id, m01 = c01 * id, m02 = c02 * id,
                    m10 = (m12 * m20 - m10 * m22) * id, m11 = (m00 * m22 - m02 * m20) * id, m12 = (m02 * m10 - m00 * m12) * id,
                    m20 = (m10 * m21 - m11 * m20) * id, m21 = (m01 * m20 - m00 * m21) * id, m22 = (m00 * m11 - m01 * m10) * id
                };
                Vector3 t = r.MultiplyVector(new Vector3(m03, m13, m23));
                r.m03 = -t.x; r.m13 = -t.y; r.m23 = -t.z;
                return r;
            }
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Vector3 c0 = a.MultiplyVector(new Vector3(b.m00, b.m10, b.m20)), c1 = a.MultiplyVector(new Vector3(b.m01, b.m11, b.m21));
            Vector3 c2 = a.MultiplyVector(new Vector3(b.m02, b.m12, b.m22)), t = a.MultiplyPoint3x4(new Vector3(b.m03, b.m13, b.m23));
            return new Matrix4x4
            {
                m00 = c0.x, m01 = c1.x, m02 = c2.x, m03 = t.x,
                m10 = c0.y, m11 = c1.y, m12 = c2.y, m13 = t.y,
                m20 = c0.z, m21 = c1.z, m22 = c2.z, m23 = t.z
            };
        }
    }
}
