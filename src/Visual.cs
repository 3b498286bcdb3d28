using UnityEngine;

namespace ContainerCustomizer
{
    /// <summary>World labels of one container: its stored style shown on the container.</summary>
    internal sealed class Visual : MonoBehaviour
    {
        internal void Render(ContainerHandle handle) { }
        internal void SetHighlight(bool on) { }
    }
}
