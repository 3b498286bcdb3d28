/*
 * Clamps editor window heights to the screen, leaving a 56 margin and never going below 100 of
 * available height.
 */
using System;

namespace ContainerCustomizer
{
    internal static class EditorSizing
    {
        internal const float CompactHeight = 580f;

        internal static float DisplayHeight(float preferred, float screenHeight)
        {
            if (float.IsNaN(preferred) || float.IsInfinity(preferred))
            {
                preferred = CompactHeight;
            }
            float availableHeight = Math.Max(100f, screenHeight - 56f);
            // The result is CompactHeight when it fits and the preference is smaller, else the
            // preference capped at the available height. E.g. screen 1080 and preferred 900:
            // available 1024, result max(580, 900) = 900.
            return Math.Max(Math.Min(CompactHeight, availableHeight), Math.Min(preferred, availableHeight));
        }

        internal static float DragHeight(float initial, float deltaY, float top, float screenHeight)
        {
            // Dragging also keeps the window bottom 8 above the screen edge for the given top.
            float availableHeight = Math.Max(100f, Math.Min(screenHeight - 56f, screenHeight - top - 8f));
            return Math.Max(Math.Min(CompactHeight, availableHeight), Math.Min(initial + deltaY, availableHeight));
        }

        internal static float GridHeight(float windowHeight)
        {
            // The grid gets the window height minus 540, and never less than 210.
            return Math.Max(210f, windowHeight - 540f);
        }
    }
}
