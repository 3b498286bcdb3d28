// Stand-in for UnityEngine's Screen, Cursor, Application, Time and Input. Their state is set by the host
// and advanced by Frame.Run; Frame.Reset restores the defaults.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Screen
    {
        // Host-settable: the window size in pixels (default 1920x1080).
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        internal static void Reset() { width = 1920; height = 1080; }
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
        internal static void Reset() { lockState = CursorLockMode.None; visible = true; }
    }

    public static class Application
    {
        // Host-settable flags.
        public static bool isBatchMode { get; set; }
        public static bool isFocused { get; set; } = true;
        internal static void Reset() { isBatchMode = false; isFocused = true; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        internal static void Advance(float dt)
        {
            frameCount++; deltaTime = dt; time += dt; unscaledTime += dt;
        }
        internal static void Reset() { time = unscaledTime = deltaTime = 0; frameCount = 0; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), prevHeld = new HashSet<KeyCode>(), frameStart = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        // True during the frame in which the key turned held.
        public static bool GetKeyDown(KeyCode key) => frameStart.Contains(key) && !prevHeld.Contains(key);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
        // Host-settable: pixels from the bottom-left of the screen.
        public static Vector3 mousePosition { get; set; }

        // Host-only: press or release a key; takes effect at the next Frame.Run.
        public static void SetKey(KeyCode key, bool isHeld) { if (isHeld) held.Add(key); else held.Remove(key); }
        // Host-only: an axis value, kept until set again.
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        // Frame start: the key edges are those between the previous frame and now.
        internal static void Advance()
        {
            prevHeld.Clear(); prevHeld.UnionWith(frameStart);
            frameStart.Clear(); frameStart.UnionWith(held);
        }
        internal static void Reset() { held.Clear(); prevHeld.Clear(); frameStart.Clear(); axes.Clear(); mousePosition = Vector3.zero; }
    }
}
