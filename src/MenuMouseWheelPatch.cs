using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;

namespace ContainerCustomizer
{
    /// <summary>
    /// Valheim has several game-camera systems and InputPackage dispatch points.
    /// The menu hierarchy uses this central GetMouseScrollWheel accessor, so the
    /// wheel is suppressed there while the window is open. If an accessor is missing
    /// in a future build, the mod still loads and the menu simply retains its
    /// original input behavior.
    /// </summary>
    [HarmonyPatch]
    internal static class MenuMouseWheelPatch
    {
        /// <summary>
        /// Yields every static float GetMouseScrollWheel overload on ZInput; yields nothing if the
        /// type is missing.
        /// </summary>
        private static IEnumerable<MethodBase> TargetMethods()
        {
            // Harmony's TargetMethods hook must still supply the target.
            Type zInput = AccessTools.TypeByName("ZInput");
            bool found = false;
            if (zInput != null)
                foreach (MethodInfo method in zInput.GetMethods(
                    BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (method.Name == "GetMouseScrollWheel" && method.ReturnType == typeof(float))
                    { found = true; yield return method; }
            if (!found)
                Plugin.Warn("Mouse wheel input method unavailable; menu camera zoom suppression could not be installed.");
        }

        /// <summary>
        /// Runs after other postfixes so their results are still overwritten with zero.
        /// </summary>
        [HarmonyPostfix, HarmonyPriority(Priority.Last)]
        private static void Postfix(ref float __result)
        {
            // Zero only while the window is open; otherwise the game's value passes through.
            if (Controller.Active != null && Controller.Active.IsWindowOpen) __result = 0f;
        }
    }
}
