/*
 * Plain-float geometry helpers that treat X and Y as a plane and Z as depth. MaxDepth clips a
 * triangle to an axis-aligned rectangle and returns the greatest Z of what is left. Intersect
 * finds where the depth line through a plane point meets a triangle. Stack lays out a text and an
 * icon one above the other inside a box with one shared scale.
 */
using System;
using System.Collections.Generic;

namespace ContainerCustomizer
{
    internal static class ChestGeometry
    {
        internal struct Point
        {
            internal float X;
            internal float Y;
            internal float Z;

            internal Point(float x, float y, float z)
            {
                X = x;
                Y = y;
                Z = z;
            }
        }

        /// <summary>
        /// Clips the triangle against the four rectangle edges in turn, using Distance as the
        /// signed inside distance. When consecutive vertices straddle an edge, the crossing point
        /// is added, and inside vertices are kept. Depth is linear over a triangle, so the maximum
        /// over the clipped polygon's vertices is the maximum over the whole overlap. A triangle
        /// fully outside empties the list, stops the loop early and returns negative infinity.
        /// </summary>
        internal static float MaxDepth(float minX, float minY, float maxX, float maxY, Point a, Point b, Point c)
        {
            List<Point> vertices = new List<Point> { a, b, c };
            for (int edge = 0; edge < 4 && vertices.Count > 0; edge++)
            {
                List<Point> clipped = new List<Point>();
                Point previous = vertices[vertices.Count - 1];
                float previousDistance = Distance(previous, edge, minX, minY, maxX, maxY);
                foreach (Point current in vertices)
                {
                    float currentDistance = Distance(current, edge, minX, minY, maxX, maxY);
                    if ((previousDistance >= 0f) != (currentDistance >= 0f))
                    {
                        // The signs differ here, so the denominator cannot be zero. E.g. distances
                        // 0.2 and -0.6 give 0.2 / 0.8 = 0.25, a quarter of the way from previous
                        // to current.
                        float fraction = previousDistance / (previousDistance - currentDistance);
                        clipped.Add(new Point(
                            previous.X + (current.X - previous.X) * fraction,
                            previous.Y + (current.Y - previous.Y) * fraction,
                            previous.Z + (current.Z - previous.Z) * fraction));
                    }
                    if (currentDistance >= 0f)
                    {
                        clipped.Add(current);
                    }
                    previous = current;
                    previousDistance = currentDistance;
                }
                vertices = clipped;
            }

            float depth = float.NegativeInfinity;
            foreach (Point vertex in vertices)
            {
                depth = Math.Max(depth, vertex.Z);
            }
            return depth;
        }

        /// <summary>
        /// Zero or positive means inside. Edges 0 to 3 are the min X, max X, min Y and max Y sides.
        /// </summary>
        private static float Distance(Point p, int edge, float minX, float minY, float maxX, float maxY)
        {
            switch (edge)
            {
                case 0:
                    return p.X - minX;
                case 1:
                    return maxX - p.X;
                case 2:
                    return p.Y - minY;
                default:
                    return maxY - p.Y;
            }
        }

        /// <summary>
        /// Text and icon share one scale factor: the wider item must fit the width, and both
        /// heights plus the gap must fit the height, with no enlarging. Text moves down and the
        /// icon up by half of the other's height plus gap, so the pair is centred, and iconBelow
        /// mirrors both. E.g. text 1x0.2, icon 0.5x0.3, box 2x1: gap 0.06, fit = min(1, 2, 1/0.56)
        /// = 1, textY = -0.18, iconY = 0.13.
        /// </summary>
        internal static void Stack(float textWidth, float textHeight, float iconWidth, float iconHeight, float width, float height, bool iconBelow, out float fit, out float textY, out float iconY)
        {
            float gap = textHeight > 0f && iconHeight > 0f ? height * 0.06f : 0f;
            // The 0.001 floors avoid division by zero when both items are empty.
            fit = Math.Min(1f, Math.Min(width / Math.Max(0.001f, Math.Max(textWidth, iconWidth)), height / Math.Max(0.001f, textHeight + iconHeight + gap)));
            textY = iconHeight > 0f ? -(iconHeight + gap) * fit * 0.5f : 0f;
            iconY = textHeight > 0f ? (textHeight + gap) * fit * 0.5f : 0f;
            if (iconBelow)
            {
                textY = -textY;
                iconY = -iconY;
            }
        }

        /// <summary>
        /// Solves for the barycentric weights b and c of (x, y) in the triangle's XY projection. A
        /// near-zero denominator means the triangle is edge-on in that projection and cannot be
        /// hit. The small tolerances accept points on shared edges, so adjacent triangles leave no
        /// gaps. The depth interpolates the vertex Z values with those weights.
        /// </summary>
        internal static bool Intersect(float x, float y, float ax, float ay, float az, float bx, float by, float bz, float cx, float cy, float cz, out float depth)
        {
            depth = 0f;
            float denominator = (bx - ax) * (cy - ay) - (by - ay) * (cx - ax);
            if (Math.Abs(denominator) < 0.000001f)
            {
                return false;
            }
            float b = ((x - ax) * (cy - ay) - (y - ay) * (cx - ax)) / denominator;
            float c = ((bx - ax) * (y - ay) - (by - ay) * (x - ax)) / denominator;
            if (b < -0.0001f || c < -0.0001f || b + c > 1.0001f)
            {
                return false;
            }
            depth = az + b * (bz - az) + c * (cz - az);
            return true;
        }
    }
}
