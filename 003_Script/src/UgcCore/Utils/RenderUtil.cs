using System;
using System.Collections.Generic;
using UnityEngine;

namespace UgcCore.Utils
{
    /// <summary>
    /// Grid cells along a straight line, by Bresenham's algorithm.
    /// </summary>
    public static class RenderUtil
    {
        public static void LinePath(Vector2 start, Vector2 end, ref List<Vector2> locations)
        {
            LinePath((int)start.x, (int)start.y, (int)end.x, (int)end.y, ref locations);
        }

        /// <summary>
        /// Replaces the list's contents with every cell from (x0, y0) to (x1, y1), both ends
        /// included, one cell per step along the longer axis: (0,0) to (3,1) gives (0,0) (1,0)
        /// (2,1) (3,1).
        /// </summary>
        public static void LinePath(int x0, int y0, int x1, int y1, ref List<Vector2> locations)
        {
            locations.Clear();
            int dx = Math.Abs(x1 - x0);
            int dy = -Math.Abs(y1 - y0);
            int sx = x0 < x1 ? 1 : -1;
            int sy = y0 < y1 ? 1 : -1;
            int err = dx + dy;
            while (true)
            {
                locations.Add(new Vector2(x0, y0));
                if (x0 == x1 && y0 == y1)
                {
                    break;
                }

                int e2 = 2 * err;
                if (e2 >= dy)
                {
                    err += dy;
                    x0 += sx;
                }

                if (e2 <= dx)
                {
                    err += dx;
                    y0 += sy;
                }
            }
        }
    }
}
