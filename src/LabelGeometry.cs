using System;

namespace ContainerCustomizer
{
    /// <summary>
    /// Layout maths for container labels: letter gaps, arc placement, and vertical stacking of text
    /// over an icon.
    /// </summary>
    internal static class LabelGeometry
    {
        internal static float TrackingGap(float textHeight, float fontScale)
        {
            // Keep the old air-path gap for reading-size letters while closing it in
            // proportion as glyphs become larger.
            float factor = Math.Max(0f, Math.Min(1f, (fontScale - 0.5f) / 2.5f));
            // The factor runs 0 at fontScale 0.5 to 1 at 3.0, so the gap falls from 7.5% to 2.5%
            // of text height, never below 0.004.
            return Math.Max(0.004f, textHeight * (0.075f - 0.05f * factor));
        }

        internal static float WordSpace(float textHeight, float fontScale)
        {
            // Reading-size letters keep their original gap. MAX enlarges both glyphs and
            // the space between neighbours so a large title arc remains readable in air.
            float factor = Math.Max(0f, Math.Min(1f, (fontScale - 0.5f) / 2.5f));
            // Same 0..1 factor: space falls from 32% to 22% of text height, floored at 0.012.
            return Math.Max(0.012f, textHeight * (0.32f - 0.1f * factor));
        }

        internal static void ArrangeArc(
            float[] widths, float radius, float gap,
            out float horizontalScale, out float span, float[] angles)
        {
            // Gaps only between letters, so an empty or single-letter array adds none.
            float requested = gap * Math.Max(0, widths.Length - 1);
            foreach (float width in widths) requested += width;

            // The arc may use the full circumference less 0.16, so the first and last letters
            // never meet.
            float maximum = (float)(2 * Math.PI * radius) - 0.16f;
            // Only shrinks, never stretches; the 0.001 floor avoids dividing by zero for empty
            // input.
            horizontalScale = Math.Min(1f, maximum / Math.Max(0.001f, requested));
            float scaledGap = gap * horizontalScale / radius;
            span = scaledGap * Math.Max(0, widths.Length - 1);
            foreach (float width in widths) span += 2f * (float)Math.Atan(width * horizontalScale / (2f * radius));

            // Letters are laid from +span/2 downward, centring the word on angle zero; angles must
            // be at least widths.Length long.
            float angle = span * 0.5f;
            for (int i = 0; i < widths.Length; i++)
            {
                float chord = (float)Math.Atan(widths[i] * horizontalScale / (2f * radius));
                angles[i] = angle - chord;
                angle -= chord * 2f + scaledGap;
            }
        }

        internal static float FitIconScale(float textHeight, float requested)
        {
            // With no text the requested icon scale is returned unchanged.
            if (textHeight <= 0f) return requested;

            // Font scale changes live glyph height but not a built icon's scale.
            // Leave generous separation from the text and shrink the icon so it fits
            // in the height that remains.
            float gap = Math.Max(0.035f, textHeight * 0.12f);
            float allowed = Math.Max(0.095f, 0.68f - textHeight - gap);
            // 0.19 is the icon's full height at scale 1, so this converts the remaining height
            // into a scale, never above the request.
            return Math.Min(requested, allowed / 0.19f);
        }

        internal static void Stack(
            float textHeight, bool hasIcon,
            out float textCenter, out float iconCenter, float iconScale = 1f)
        {
            // No text: both centres sit at the default 0.56.
            if (textHeight <= 0f) { textCenter = iconCenter = 0.56f; return; }
            float iconHalf = 0.19f * iconScale;

            // Keep a clear gap after the lowest letter when a larger title becomes long.
            float gap = Math.Max(0.035f, textHeight * 0.12f);
            float group = textHeight + (hasIcon ? gap + iconHalf : 0f);
            // Long groups are pushed up so the group's half-height stays under 0.84; e.g.
            // textHeight 0.4, no icon gives top 0.56.
            float top = Math.Min(0.56f, 0.84f - group * 0.5f);
            textCenter = top - (hasIcon ? (gap + iconHalf) * 0.5f : 0f);
            iconCenter = textCenter + textHeight * 0.5f + gap + iconHalf * 0.5f;
        }
    }
}
