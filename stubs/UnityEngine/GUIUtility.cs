// Stand-in for UnityEngine's GUIUtility and FocusType: control ids numbered from 1 in call order,
// restarted at every pass so a control keeps its id across the passes of a frame; the hot control
// (the one holding the mouse) and the keyboard control (the focused field) are plain statics, 0 = none.
namespace UnityEngine
{
    public enum FocusType { Passive, Keyboard }

    public static class GUIUtility
    {
        static int lastId;

        public static int hotControl { get; set; }
        public static int keyboardControl { get; set; }

        public static int GetControlID(int hint, FocusType focus) => ++lastId;
        public static int GetControlID(FocusType focus) => ++lastId;

        internal static void ResetIds() => lastId = 0;
    }
}
