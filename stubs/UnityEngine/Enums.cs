// Stand-in for UnityEngine's small enums: TextAnchor, TextAlignment, KeyCode, CursorLockMode, QueryTriggerInteraction.
namespace UnityEngine
{
    /// <summary>
    /// Only three of Unity's nine anchors are defined, with values in Unity's order.
    /// </summary>
    public enum TextAnchor { UpperLeft, UpperCenter, MiddleCenter = 4 }
    public enum TextAlignment { Left, Center }
    public enum CursorLockMode { None, Locked }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        RightApple = 309, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
    }
}
