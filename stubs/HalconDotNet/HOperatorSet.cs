// Stand-in for HALCON's .NET library: the operators this project calls, computed on pixel sets.
using System;
using System.Collections.Generic;
using System.Linq;
using Pixels = System.Collections.Generic.SortedSet<(int Row, int Column)>;
using Point = (double Row, double Column);

namespace HalconDotNet
{
    /// <summary>
    /// Region and tuple operators. Each measuring operator gives one tuple entry per region.
    /// </summary>
    public static class HOperatorSet
    {
        /// <summary>
        /// Filled rectangles, rows and columns inclusive, one per tuple entry.
        /// </summary>
        public static void GenRectangle1(out HObject rectangle, HTuple row1, HTuple column1, HTuple row2, HTuple column2)
        {
            var regions = new List<Pixels>();
            for (int i = 0; i < row1.Values.Count; i++)
            {
                var pixels = new Pixels();
                for (int r = (int)Math.Round(At(row1, i)); r <= (int)Math.Round(At(row2, i)); r++)
                {
                    for (int c = (int)Math.Round(At(column1, i)); c <= (int)Math.Round(At(column2, i)); c++)
                    {
                        pixels.Add((r, c));
                    }
                }
                regions.Add(pixels);
            }
            rectangle = new HObject(regions);
        }

        /// <summary>
        /// Each region's 8-connected parts as separate regions, ordered by their first pixel.
        /// </summary>
        public static void Connection(HObject region, out HObject connectedRegions)
        {
            var parts = new List<Pixels>();
            foreach (var pixels in region.Regions)
            {
                var left = new HashSet<(int Row, int Column)>(pixels);
                foreach (var start in pixels)
                {
                    if (!left.Remove(start))
                    {
                        continue;
                    }
                    var part = new Pixels { start };
                    var open = new Stack<(int Row, int Column)>(part);
                    while (open.Count > 0)
                    {
                        var p = open.Pop();
                        for (int r = p.Row - 1; r <= p.Row + 1; r++)
                        {
                            for (int c = p.Column - 1; c <= p.Column + 1; c++)
                            {
                                if (left.Remove((r, c)))
                                {
                                    part.Add((r, c));
                                    open.Push((r, c));
                                }
                            }
                        }
                    }
                    parts.Add(part);
                }
            }
            connectedRegions = new HObject(parts);
        }

        /// <summary>
        /// All regions into one.
        /// </summary>
        public static void Union1(HObject region, out HObject regionUnion)
        {
            regionUnion = new HObject(new List<Pixels> { All(region) });
        }

        /// <summary>
        /// Each region of region1 joined with all regions of region2.
        /// </summary>
        public static void Union2(HObject region1, HObject region2, out HObject regionUnion)
        {
            var other = All(region2);
            regionUnion = new HObject(region1.Regions.Select(a => new Pixels(a.Concat(other))).ToList());
        }

        /// <summary>
        /// Per region, the pixel count and the mean row and column.
        /// </summary>
        public static void AreaCenter(HObject regions, out HTuple area, out HTuple row, out HTuple column)
        {
            area = Measure(regions, a => a.Count);
            row = Measure(regions, a => a.Average(p => p.Row));
            column = Measure(regions, a => a.Average(p => p.Column));
        }

        /// <summary>
        /// Per region, the centre and radius of the smallest circle holding every pixel centre.
        /// </summary>
        public static void SmallestCircle(HObject regions, out HTuple row, out HTuple column, out HTuple radius)
        {
            var circles = regions.Regions.Select(a => Circle(Hull(a))).ToList();
            row = new HTuple(circles.Select(a => (object)a.Row));
            column = new HTuple(circles.Select(a => (object)a.Column));
            radius = new HTuple(circles.Select(a => (object)a.Radius));
        }

        /// <summary>
        /// Per region, the smallest and largest row and column.
        /// </summary>
        public static void SmallestRectangle1(HObject regions, out HTuple row1, out HTuple column1, out HTuple row2, out HTuple column2)
        {
            row1 = Measure(regions, a => a.Min(p => p.Row));
            column1 = Measure(regions, a => a.Min(p => p.Column));
            row2 = Measure(regions, a => a.Max(p => p.Row));
            column2 = Measure(regions, a => a.Max(p => p.Column));
        }

        /// <summary>
        /// Per region, the smallest-area rectangle at any angle holding every pixel centre: its
        /// centre, the angle of its long side and its half lengths, Length1 the larger.
        /// </summary>
        public static void SmallestRectangle2(HObject regions, out HTuple row, out HTuple column, out HTuple phi, out HTuple length1, out HTuple length2)
        {
            var rectangles = new List<double[]>();
            foreach (var pixels in regions.Regions)
            {
                var hull = Hull(pixels);
                double[] best = null;
                for (int i = 0; i < hull.Count; i++)
                {
                    // Sides along each hull edge; the unit vectors stay exact for upright edges.
                    var next = hull[(i + 1) % hull.Count];
                    double dr = next.Row - hull[i].Row, dc = next.Column - hull[i].Column;
                    double norm = Math.Sqrt(dr * dr + dc * dc);
                    Point u = norm == 0 ? (0, 1) : (dr / norm, dc / norm);
                    double minU = hull.Min(p => p.Row * u.Row + p.Column * u.Column), maxU = hull.Max(p => p.Row * u.Row + p.Column * u.Column);
                    double minV = hull.Min(p => p.Column * u.Row - p.Row * u.Column), maxV = hull.Max(p => p.Column * u.Row - p.Row * u.Column);
                    if (best != null && (maxU - minU) * (maxV - minV) >= best[5])
                    {
                        continue;
                    }
                    double midU = (minU + maxU) / 2, midV = (minV + maxV) / 2;
                    double halfU = (maxU - minU) / 2, halfV = (maxV - minV) / 2;
                    // Rows grow downwards, so the angle is taken with the row axis turned up.
                    double angle = halfU >= halfV ? Math.Atan2(-u.Row, u.Column) : Math.Atan2(u.Column, u.Row);
                    angle = angle > Math.PI / 2 ? angle - Math.PI : angle <= -Math.PI / 2 ? angle + Math.PI : angle;
                    best = new[] { midU * u.Row - midV * u.Column, midU * u.Column + midV * u.Row, angle, Math.Max(halfU, halfV), Math.Min(halfU, halfV), (maxU - minU) * (maxV - minV) };
                }
                rectangles.Add(best);
            }
            row = new HTuple(rectangles.Select(a => (object)a[0]));
            column = new HTuple(rectangles.Select(a => (object)a[1]));
            phi = new HTuple(rectangles.Select(a => (object)a[2]));
            length1 = new HTuple(rectangles.Select(a => (object)a[3]));
            length2 = new HTuple(rectangles.Select(a => (object)a[4]));
        }

        /// <summary>
        /// Element-wise minimum of two tuples.
        /// </summary>
        public static void TupleMin2(HTuple tuple1, HTuple tuple2, out HTuple min)
        {
            // Every index of tuple1 is also read from tuple2, so in this stub tuple2 must be at
            // least as long and a shorter one throws. HALCON's tuple_min2 also accepts a
            // single-value tuple on either side and pairs it with every element of the other.
            min = new HTuple(tuple1.Values.Select((a, i) => (object)Math.Min(At(tuple1, i), At(tuple2, i))));
        }

        /// <summary>
        /// Element-wise maximum of two tuples.
        /// </summary>
        public static void TupleMax2(HTuple tuple1, HTuple tuple2, out HTuple max)
        {
            // As in TupleMin2, tuple2 must be at least as long as tuple1 in this stub, whereas
            // HALCON's tuple_max2 pairs a single value with every element of the other tuple.
            max = new HTuple(tuple1.Values.Select((a, i) => (object)Math.Max(At(tuple1, i), At(tuple2, i))));
        }

        private static double At(HTuple tuple, int index)
        {
            return Convert.ToDouble(tuple.Values[index], System.Globalization.CultureInfo.InvariantCulture);
        }

        private static Pixels All(HObject regions)
        {
            return new Pixels(regions.Regions.SelectMany(a => a));
        }

        private static HTuple Measure<T>(HObject regions, Func<Pixels, T> measure)
        {
            return new HTuple(regions.Regions.Select(a => (object)measure(a)));
        }

        /// <summary>
        /// The convex hull of the pixel centres (Andrew's monotone chain), without collinear points.
        /// </summary>
        private static List<Point> Hull(Pixels pixels)
        {
            var points = pixels.Select(p => ((double)p.Row, (double)p.Column)).ToList();
            if (points.Count < 3)
            {
                return points;
            }
            var hull = new List<Point>();
            foreach (var pass in new[] { points, Enumerable.Reverse(points).ToList() })
            {
                int start = hull.Count;
                foreach (var p in pass)
                {
                    while (hull.Count >= start + 2 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0)
                    {
                        hull.RemoveAt(hull.Count - 1);
                    }
                    hull.Add(p);
                }
                hull.RemoveAt(hull.Count - 1);
            }
            return hull;
        }

        private static double Cross(Point o, Point a, Point b)
        {
            return (a.Row - o.Row) * (b.Column - o.Column) - (a.Column - o.Column) * (b.Row - o.Row);
        }

        /// <summary>
        /// The smallest circle holding the points, built up point by point (Welzl's incremental form).
        /// </summary>
        private static (double Row, double Column, double Radius) Circle(List<Point> points)
        {
            var circle = (Row: 0.0, Column: 0.0, Radius: 0.0);
            Func<Point, bool> outside = p => Distance(p, (circle.Row, circle.Column)) > circle.Radius + 1e-9;
            for (int i = 0; i < points.Count; i++)
            {
                if (i > 0 && !outside(points[i]))
                {
                    continue;
                }
                circle = (points[i].Row, points[i].Column, 0);
                for (int j = 0; j < i; j++)
                {
                    if (!outside(points[j]))
                    {
                        continue;
                    }
                    circle = ((points[i].Row + points[j].Row) / 2, (points[i].Column + points[j].Column) / 2, Distance(points[i], points[j]) / 2);
                    for (int k = 0; k < j; k++)
                    {
                        if (outside(points[k]))
                        {
                            circle = Circumcircle(points[i], points[j], points[k]);
                        }
                    }
                }
            }
            return circle;
        }

        private static (double Row, double Column, double Radius) Circumcircle(Point a, Point b, Point c)
        {
            double d = 2 * (a.Row * (b.Column - c.Column) + b.Row * (c.Column - a.Column) + c.Row * (a.Column - b.Column));
            double a2 = a.Row * a.Row + a.Column * a.Column, b2 = b.Row * b.Row + b.Column * b.Column, c2 = c.Row * c.Row + c.Column * c.Column;
            double row = (a2 * (b.Column - c.Column) + b2 * (c.Column - a.Column) + c2 * (a.Column - b.Column)) / d;
            double column = (a2 * (c.Row - b.Row) + b2 * (a.Row - c.Row) + c2 * (b.Row - a.Row)) / d;
            return (row, column, Distance(a, (row, column)));
        }

        private static double Distance(Point a, Point b)
        {
            return Math.Sqrt((a.Row - b.Row) * (a.Row - b.Row) + (a.Column - b.Column) * (a.Column - b.Column));
        }
    }
}
