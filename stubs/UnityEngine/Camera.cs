// Stand-in for UnityEngine's Camera: a perspective camera at its transform; Screen gives the viewport.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; } = 60f;

        // The first enabled camera on an active GameObject tagged "MainCamera".
        public static Camera main => Object.Live.OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        // Pixels from the bottom-left; z is the depth along the camera's forward in world units.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = Screen.height * 0.5f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float z = System.Math.Abs(p.z) < 1e-6f ? 1e-6f : p.z;
            return new Vector3(Screen.width * 0.5f + p.x * f / z, Screen.height * 0.5f + p.y * f / z, p.z);
        }
    }
}
