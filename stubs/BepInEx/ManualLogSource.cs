// Stand-in for BepInEx's ManualLogSource: a named log source. Every line goes to the static event
// ManualLogSource.Written, which the host subscribes to (nothing is written when nobody listens).
using System;

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        // Host-only: receives (level, source, text) for every line; Format makes the printed form.
        public static event Action<string, string, string> Written;

        public ManualLogSource(string sourceName) { SourceName = sourceName; }

        public string SourceName { get; }

        // "[Info   :Container Customizer] text": the level padded to 7 characters, then the source.
        public static string Format(string level, string source, string text) => "[" + level.PadRight(7) + ":" + source + "] " + text;

        public void Log(string level, object data) => Written?.Invoke(level, SourceName, data?.ToString() ?? "");
        public void LogInfo(object data) => Log("Info", data);
        public void LogWarning(object data) => Log("Warning", data);
    }
}
