/*
 * Zeroes the mouse scroll wheel axis for camera code while Controller.Active reports an open
 * window, by rewriting IL with Harmony. TargetMethods yields each GameCamera instance method named
 * UpdateCamera that has a body. When a type named FirstPersonMode.Util.Functions resolves, it also
 * yields that type's static HandleNotFirstPersonMode and HandleScrollOutDetection methods.
 * Transpiler then redirects direct calls to Input.GetAxis and Input.GetAxisRaw in those methods to
 * ReadAxis and ReadAxisRaw. Those two return 0 for the scroll axis while the window is open and
 * otherwise read Input as before.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;
using UnityEngine;

namespace ContainerCustomizer
{
    [HarmonyPatch]
    internal static class CameraScrollInputPatch
    {
        /// <summary>
        /// Harmony calls this to collect the methods to patch. The GetMethodBody check skips
        /// methods without an IL body, because a transpiler needs IL to rewrite.
        /// </summary>
        private static IEnumerable<MethodBase> TargetMethods()
        {
            foreach (MethodInfo method in typeof(GameCamera).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (method.Name == "UpdateCamera" && method.GetMethodBody() != null)
                {
                    yield return method;
                }
            }

            // The second type is resolved by name at run time, so when it is absent only the
            // GameCamera methods are patched.
            Type compatibilityType = AccessTools.TypeByName("FirstPersonMode.Util.Functions");
            if (compatibilityType == null)
            {
                yield break;
            }

            int targets = 0;
            foreach (MethodInfo method in compatibilityType.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if ((method.Name == "HandleNotFirstPersonMode" || method.Name == "HandleScrollOutDetection") && method.GetMethodBody() != null)
                {
                    targets++;
                    yield return method;
                }
            }

            // Fewer than two matches means at least one of the two names was not found. This check
            // runs only after Harmony has enumerated every yield above, and any methods that were
            // found are still patched.
            if (targets < 2)
            {
                Plugin.Warn("FirstPersonMode camera input methods changed; menu wheel compatibility needs verification.");
            }
        }

        /// <summary>
        /// Only plain Call opcodes whose operand equals one of the single-string Input overloads
        /// are swapped, so other opcodes and overloads pass through untouched. Instructions are
        /// yielded lazily, so the count and the logging after the loop run only once Harmony has
        /// consumed the whole sequence.
        /// </summary>
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions, MethodBase __originalMethod)
        {
            MethodInfo axis = typeof(Input).GetMethod("GetAxis", new[] { typeof(string) });
            MethodInfo raw = typeof(Input).GetMethod("GetAxisRaw", new[] { typeof(string) });
            BindingFlags flags = BindingFlags.Static | BindingFlags.NonPublic;
            // The replacements take the same string argument and return float, so swapping the
            // operand leaves the evaluation stack unchanged.
            MethodInfo filteredAxis = typeof(CameraScrollInputPatch).GetMethod("ReadAxis", flags);
            MethodInfo filteredRaw = typeof(CameraScrollInputPatch).GetMethod("ReadAxisRaw", flags);
            int replacements = 0;

            foreach (CodeInstruction instruction in instructions)
            {
                if (instruction.opcode == OpCodes.Call && instruction.operand is MethodInfo method)
                {
                    if (method == axis)
                    {
                        instruction.operand = filteredAxis;
                        replacements++;
                    }
                    else if (method == raw)
                    {
                        instruction.operand = filteredRaw;
                        replacements++;
                    }
                }

                yield return instruction;
            }

            if (replacements > 0)
            {
                Plugin.LogInfo("Menu wheel guard: " + __originalMethod.DeclaringType.FullName + "." + __originalMethod.Name + " (" + replacements + " direct input reads).");
            }
            else if (__originalMethod.DeclaringType != typeof(GameCamera))
            {
                Plugin.Warn("No direct camera input reads found in " + __originalMethod.Name + "; FirstPersonMode menu compatibility needs verification.");
            }
        }

        /// <summary>
        /// Only the exact axis name "Mouse ScrollWheel" can be blocked, for example "Mouse X"
        /// always passes. The null check lets input through when there is no active controller.
        /// </summary>
        private static bool BlockAxis(string axisName)
        {
            return axisName == "Mouse ScrollWheel" && Controller.Active != null && Controller.Active.IsWindowOpen;
        }

        private static float ReadAxis(string axisName)
        {
            return BlockAxis(axisName) ? 0f : Input.GetAxis(axisName);
        }

        private static float ReadAxisRaw(string axisName)
        {
            return BlockAxis(axisName) ? 0f : Input.GetAxisRaw(axisName);
        }
    }
}
