/*
 * Decides whether keyboard shortcuts should be ignored because something is taking input.
 * BlockingReason asks Active about each game UI type in a fixed order and returns a short label
 * for the first that reports itself open; BlocksShortcuts only checks that a label came back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace ContainerCustomizer
{
    internal static class GameUiFocus
    {
        /// <summary>
        /// Caches type lookups by name, including failed ones stored as null, so a missing type is
        /// searched for only once.
        /// </summary>
        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();

        private static bool Active(string typeName, string methodName)
        {
            try
            {
                if (!Types.TryGetValue(typeName, out Type type))
                {
                    Types[typeName] = type = AppDomain.CurrentDomain.GetAssemblies()
                        .Select(a => a.GetType(typeName, false)).FirstOrDefault(t => t != null);
                }

                if (type == null) return false;
                MethodInfo method = type.GetMethod(methodName,
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance,
                    null, Type.EmptyTypes, null);
                if (method == null) return false;

                object instance = null;
                if (!method.IsStatic)
                {
                    instance = type
                        .GetField("instance", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
                        ?.GetValue(null) ?? type
                        .GetProperty("instance", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
                        ?.GetValue(null, null);
                    // Instance methods need a live singleton; Unity's null comparison also rejects
                    // objects that were destroyed but are still referenced.
                    if (!(instance is UnityEngine.Object unityObject) || unityObject == null) return false;
                }

                // Any non-bool result, or an exception thrown by the call, is read as not active.
                return method.Invoke(instance, null) is bool value && value;
            }
            catch
            {
                return false;
            }
        }

        internal static bool BlocksShortcuts()
        {
            return BlockingReason() != null;
        }

        internal static string BlockingReason()
        {
            if (Active("Chat", "HasFocus")) return "chat";
            if (Active("Console", "IsVisible")) return "console";
            if (Active("TextInput", "IsVisible")) return "text input";
            if (Active("Menu", "IsVisible")) return "menu";
            if (Active("InventoryGui", "IsVisible")) return "inventory";
            // keyboardControl is 0 when no IMGUI control holds keyboard focus, so this catches a
            // focused IMGUI field while the cursor is shown.
            if (Cursor.visible && GUIUtility.keyboardControl != 0) return "IMGUI text field";
            return null;
        }
    }
}
