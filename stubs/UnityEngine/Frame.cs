// Host-only frame runner (no engine counterpart): one frame advances Time and the Input key edges, calls
// Update, then LateUpdate, on every live, active and enabled MonoBehaviour (creation order, skipping ones
// destroyed meanwhile), then the OnGUI passes through GUIPasses. Reset starts a clean world.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Frame
    {
        // Host-only: exceptions thrown by behaviour messages (logged and skipped, as the engine does).
        public static readonly List<Exception> Errors = new List<Exception>();

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogException(e);
        }

        // Host-only: runs one frame.
        public static void Run(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            Input.Advance();
            Send("Update");
            Send("LateUpdate");
            GUIPasses.Run(() => Send("OnGUI"));
        }

        static void Send(string message)
        {
            foreach (var b in Object.Live.OfType<MonoBehaviour>().ToArray())
                if (b.isActiveAndEnabled && MonoBehaviour.FindMessage(b.GetType(), message) != null) b.Send(message);
        }

        // Host-only: destroys every live GameObject and restores the engine's static state (IMGUI's too).
        public static void Reset()
        {
            foreach (var go in Object.Live.OfType<GameObject>().ToArray())
                if (go && go.transform.parent == null) Object.Destroy(go);
            foreach (var go in Object.Live.OfType<GameObject>().ToArray()) Object.Destroy(go);
            Time.Reset(); Input.Reset(); Cursor.Reset(); Screen.Reset(); Application.Reset();
            Physics.queriesHitTriggers = true;
            Font.InstalledFontNames.Clear();
            Errors.Clear();
            GUIPasses.Reset();
        }
    }
}
