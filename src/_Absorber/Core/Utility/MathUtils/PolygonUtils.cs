/*
 * Computes a label point for a polygon given as rings of [x, y] arrays. PolyLabel covers the outer
 * ring's bounding box with square cells and scores each by signed distance to the nearest edge of
 * any ring. It then keeps splitting the most promising cell, taken from a max-first priority
 * queue, until no cell can beat the best point by more than the precision. CentroidCell and the
 * box centre give the starting guesses, and PointToPolygonDistance and SegmentDistanceSquared do
 * the geometry.
 */
using System;
using System.Collections.Generic;

namespace _Absorber.Core.Utility.MathUtils
{
    /// <summary>
    /// Polygon helpers on plain coordinate rings ([x, y] pairs).
    /// </summary>
    public static class PolygonUtils
    {
        /// <summary>
        /// The pole of inaccessibility: the point inside the polygon farthest from its edges, found
        /// to within the given precision by refining square cells. The first ring is the outer
        /// boundary, later rings are holes. A label placed there stays inside even for concave
        /// shapes, where the centroid may fall outside.
        /// </summary>
        public static double[] PolyLabel(List<List<double[]>> polygon, double precision = 1.0)
        {
            // Null, empty or vertex-less input yields the origin instead of throwing, which
            // CentroidCell needs because it indexes ring[0][0].
            if (polygon == null || polygon.Count == 0 || polygon[0].Count == 0)
                return new[] { 0d, 0d };

            var outer = polygon[0];
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            foreach (var p in outer)
            {
                minX = Math.Min(minX, p[0]);
                minY = Math.Min(minY, p[1]);
                maxX = Math.Max(maxX, p[0]);
                maxY = Math.Max(maxY, p[1]);
            }

            var width = maxX - minX;
            var height = maxY - minY;
            // The first cells are squares as wide as the shorter box side. A zero-width or
            // zero-height box, such as a single point or points on one axis-aligned line, returns
            // its corner here, because the grid loops below would never advance with a zero step.
            var cellSize = Math.Min(width, height);
            if (cellSize <= 0) return new[] { minX, minY };
            var h = cellSize / 2;

            // PriorityQueue dequeues the lowest priority first, so negating Max brings out first
            // the cell that could hold the largest distance.
            var queue = new PriorityQueue<Cell, double>();
            void Push(Cell cell) => queue.Enqueue(cell, -cell.Max);

            // Example: a 10 by 4 box from (0,0) gives cellSize 4 and h 2, so cells are centred at
            // (2,2), (6,2) and (10,2). The last cell reaches past the box but is still scored,
            // since points outside simply get negative distances.
            for (var x = minX; x < maxX; x += cellSize)
            for (var y = minY; y < maxY; y += cellSize)
                Push(new Cell(x + h, y + h, h, polygon));

            var best = CentroidCell(polygon);
            // The bounding-box centre is a second starting guess and replaces the centroid when it
            // lies deeper inside.
            var boxCell = new Cell(minX + width / 2, minY + height / 2, 0, polygon);
            if (boxCell.Distance > best.Distance) best = boxCell;

            while (queue.Count > 0)
            {
                var cell = queue.Dequeue();
                if (cell.Distance > best.Distance) best = cell;
                // If even the best point this cell could hold beats the current best by at most
                // precision, splitting it cannot improve the answer enough. A smaller precision
                // means more splits and a closer result.
                if (cell.Max - best.Distance <= precision) continue;

                // The cell is split into four quarter cells whose centres sit half the parent's
                // half-size away from its centre on each axis.
                h = cell.HalfSize / 2;
                Push(new Cell(cell.X - h, cell.Y - h, h, polygon));
                Push(new Cell(cell.X + h, cell.Y - h, h, polygon));
                Push(new Cell(cell.X - h, cell.Y + h, h, polygon));
                Push(new Cell(cell.X + h, cell.Y + h, h, polygon));
            }

            return new[] { best.X, best.Y };
        }

        private readonly struct Cell
        {
            public readonly double X;
            public readonly double Y;
            public readonly double HalfSize;
            /// <summary>Signed distance from the cell centre to the polygon (negative outside).</summary>
            public readonly double Distance;
            /// <summary>Largest distance any point of the cell can have.</summary>
            public readonly double Max;

            public Cell(double x, double y, double halfSize, List<List<double[]>> polygon)
            {
                X = x;
                Y = y;
                HalfSize = halfSize;
                Distance = PointToPolygonDistance(x, y, polygon);
                // This adds half the cell diagonal. Every point of the cell lies within
                // halfSize·√2 of the centre, and distance to the boundary changes no faster than
                // position, so no point in the cell can exceed this bound. For halfSize 2 the
                // bound is Distance + 2.83.
                Max = Distance + halfSize * Math.Sqrt(2);
            }
        }

        /// <summary>
        /// Area-weighted centroid of the outer ring from the shoelace sums. area accumulates three
        /// times the summed cross products, which equals the usual 6A divisor, so x / area and y /
        /// area are the centroid; either winding works because the sign cancels. A zero-area ring
        /// falls back to its first vertex, and holes are ignored.
        /// </summary>
        private static Cell CentroidCell(List<List<double[]>> polygon)
        {
            double area = 0, x = 0, y = 0;
            var ring = polygon[0];
            for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
            {
                var a = ring[i];
                var b = ring[j];
                var f = a[0] * b[1] - b[0] * a[1];
                x += (a[0] + b[0]) * f;
                y += (a[1] + b[1]) * f;
                area += f * 3;
            }

            return area == 0
                ? new Cell(ring[0][0], ring[0][1], 0, polygon)
                : new Cell(x / area, y / area, 0, polygon);
        }

        /// <summary>
        /// Even-odd ray casting over every ring decides inside or outside, so a point in a hole
        /// crosses edges an even number of times in total and counts as outside. The magnitude is
        /// the distance to the nearest edge of any ring, hole edges included.
        /// </summary>
        private static double PointToPolygonDistance(double x, double y, List<List<double[]>> polygon)
        {
            var inside = false;
            var minDistSq = double.MaxValue;

            foreach (var ring in polygon)
            {
                // j trails i, so each ring is closed from its last vertex back to its first. A
                // ring that repeats its first point just adds a zero-length edge.
                for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
                {
                    var a = ring[i];
                    var b = ring[j];
                    // The division only runs when a and b lie on opposite sides of y, so b[1] -
                    // a[1] is never zero there.
                    if ((a[1] > y) != (b[1] > y) && x < (b[0] - a[0]) * (y - a[1]) / (b[1] - a[1]) + a[0])
                        inside = !inside;
                    minDistSq = Math.Min(minDistSq, SegmentDistanceSquared(x, y, a, b));
                }
            }

            return (inside ? 1 : -1) * Math.Sqrt(minDistSq);
        }

        /// <summary>
        /// Projects p onto line ab and clamps the parameter t: t ≤ 0 keeps a, t &gt; 1 uses b, and
        /// anything between interpolates. Example: a (0,0), b (4,0), p (2,3) gives t 0.5, closest
        /// point (2,0) and result 9.
        /// </summary>
        private static double SegmentDistanceSquared(double px, double py, double[] a, double[] b)
        {
            var x = a[0];
            var y = a[1];
            var dx = b[0] - x;
            var dy = b[1] - y;

            // A zero-length segment skips the projection and measures to a, which avoids dividing
            // by zero.
            if (dx != 0 || dy != 0)
            {
                var t = ((px - x) * dx + (py - y) * dy) / (dx * dx + dy * dy);
                if (t > 1)
                {
                    x = b[0];
                    y = b[1];
                }
                else if (t > 0)
                {
                    x += dx * t;
                    y += dy * t;
                }
            }

            dx = px - x;
            dy = py - y;
            return dx * dx + dy * dy;
        }
    }
}
