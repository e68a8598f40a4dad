// Stand-in for the drawing engine's MeshEditor (see README): the structural edits, by brush, by
// polygon and over the whole grid, the Z expressions and the volumes.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using MeshProcess;

namespace GeoSigmaDrawLib
{
    public partial class MeshEditor
    {
        double[,] dragBase;
        List<double[]> cloneSample;

        #region helpers

        static double Distance(double ax, double ay, double bx, double by) => Math.Sqrt((ax - bx) * (ax - bx) + (ay - by) * (ay - by));

        static double Cross(double ax, double ay, double bx, double by, double cx, double cy) => (bx - ax) * (cy - ay) - (by - ay) * (cx - ax);

        /// <summary>
        /// Calls edit(i, j, 1 - d / radius) for each node within radius (world units) of the segment
        /// a-b, but for nodes within wellRadius of a well and, under fault control, nodes that a
        /// fault line parts from b.
        /// </summary>
        void Near(double ax, double ay, double bx, double by, double radius, double wellRadius, Action<int, int, double> edit)
        {
            double length = Distance(ax, ay, bx, by);
            EachNode((i, j, x, y) =>
            {
                double t = length > 0 ? Math.Max(0, Math.Min(1, ((x - ax) * (bx - ax) + (y - ay) * (by - ay)) / (length * length))) : 0;
                double d = Distance(x, y, ax + t * (bx - ax), ay + t * (by - ay));
                if (d <= radius && !NearWell(x, y, wellRadius) && !(faultControl && CrossesFault(bx, by, x, y)))
                    edit(i, j, 1 - d / radius);
            });
        }

        /// <summary>
        /// Near for a brush at screen point (px, py) with a radius in pixels.
        /// </summary>
        void Brush(int px, int py, float r, float wellRadius, Action<int, int, double> edit) =>
            Near(WorldX(px), WorldY(py), WorldX(px), WorldY(py), r / scale, wellRadius, edit);

        bool NearWell(double x, double y, double wellRadius) => wells.Any(w => Distance(w.X, w.Y, x, y) < wellRadius);

        bool CrossesFault(double ax, double ay, double bx, double by) =>
            faults.Any(f => Enumerable.Range(0, f.Length / 2 - 1).Any(k =>
                Cross(ax, ay, bx, by, f[2 * k], f[2 * k + 1]) * Cross(ax, ay, bx, by, f[2 * k + 2], f[2 * k + 3]) < 0
                && Cross(f[2 * k], f[2 * k + 1], f[2 * k + 2], f[2 * k + 3], ax, ay) * Cross(f[2 * k], f[2 * k + 1], f[2 * k + 2], f[2 * k + 3], bx, by) < 0));

        /// <summary>
        /// Whether (x, y) is inside the closed outline of the points x1, y1, x2, y2, ...
        /// </summary>
        static bool Inside(double[] c, double x, double y)
        {
            bool inside = false;
            for (int k = 0, n = c.Length / 2, m = n - 1; k < n; m = k++)
                if ((c[2 * k + 1] > y) != (c[2 * m + 1] > y) && x < c[2 * k] + (y - c[2 * k + 1]) * (c[2 * m] - c[2 * k]) / (c[2 * m + 1] - c[2 * k + 1]))
                    inside = !inside;
            return inside;
        }

        static double Area(double[] c) =>
            Math.Abs(Enumerable.Range(0, c.Length / 2).Sum(k => c[2 * k] * c[(2 * k + 3) % c.Length] - c[(2 * k + 2) % c.Length] * c[2 * k + 1])) / 2;

        int[] NodeAt(double x, double y) => new[]
        {
            Math.Max(0, Math.Min(grid.Nx - 1, (int)Math.Round((x - grid.X0) / grid.Dx))),
            Math.Max(0, Math.Min(grid.Ny - 1, (int)Math.Round((y - grid.Y0) / grid.Dy))),
        };

        double ZAt(double x, double y, double[,] z = null)
        {
            var node = NodeAt(x, y);
            return (z ?? grid.Z)[node[1], node[0]];
        }

        IEnumerable<int[]> Neighbours(int i, int j, int reach) =>
            from dj in Enumerable.Range(-reach, 2 * reach + 1)
            from di in Enumerable.Range(-reach, 2 * reach + 1)
            where (di != 0 || dj != 0) && i + di >= 0 && j + dj >= 0 && i + di < grid.Nx && j + dj < grid.Ny
            select new[] { i + di, j + dj, di, dj };

        double NeighbourMean(double[,] z, int i, int j) => Neighbours(i, j, 1).Average(n => z[n[1], n[0]]);

        /// <summary>
        /// Moves the nodes near the segment a-b toward their neighbours' mean by strength times falloff.
        /// </summary>
        void TowardMean(double ax, double ay, double bx, double by, double radius, float strength, float wellRadius)
        {
            var old = (double[,])grid.Z.Clone();
            Near(ax, ay, bx, by, radius, wellRadius, (i, j, f) => grid.Z[j, i] += Math.Min(1, strength * f) * (NeighbourMean(old, i, j) - old[j, i]));
        }

        /// <summary>
        /// Calls edit(i, j) for each node inside (or outside) the polygon, wells kept.
        /// </summary>
        void InPolygon(bool inside, float wellRadius, Action<int, int> edit)
        {
            if (polygon == null || polygon.Count < 6)
                return;
            var corners = polygon.ToArray();
            EachNode((i, j, x, y) =>
            {
                if (Inside(corners, x, y) == inside && !NearWell(x, y, wellRadius))
                    edit(i, j);
            });
        }

        /// <summary>
        /// Each node's weighted mean of itself and the nodes within reach nodes of it.
        /// </summary>
        double[,] WindowMean(int reach, Func<int, int, double> weight)
        {
            var old = grid.Z;
            var mean = new double[grid.Ny, grid.Nx];
            EachNode((i, j, x, y) =>
            {
                var near = Neighbours(i, j, reach).Select(n => new[] { weight(n[2], n[3]), old[n[1], n[0]] }).ToList();
                near.Add(new[] { weight(0, 0), old[j, i] });
                double sum = near.Sum(n => n[0]);
                mean[j, i] = sum > 0 ? near.Sum(n => n[0] * n[1]) / sum : old[j, i];
            });
            return mean;
        }

        IEnumerable<double> Levels()
        {
            for (int n = 0; contourSpace > 0 && contourMin + n * contourSpace <= contourMax + contourSpace * 1e-9; n++)
                yield return contourMin + n * contourSpace;
        }

        string LevelName(double level) => level.ToString("F" + decimalNumber, CultureInfo.InvariantCulture);

        #endregion

        public void StrechUp(int x, int y, float r, float strength, int computeType, float wellRadius) =>
            Brush(x, y, r, wellRadius, (i, j, f) => grid.Z[j, i] += strength * f * contourSpace);

        public void StrechDown(int x, int y, float r, float strength, int computeType, float wellRadius) =>
            Brush(x, y, r, wellRadius, (i, j, f) => grid.Z[j, i] -= strength * f * contourSpace);

        public void Smooth(int x, int y, float r, float strength, int computeType, float wellRadius) =>
            TowardMean(WorldX(x), WorldY(y), WorldX(x), WorldY(y), r / scale, strength, wellRadius);

        public void OptimizeMesh(int x1, int y1, int x2, int y2, float r, float strength) =>
            TowardMean(WorldX(x1), WorldY(y1), WorldX(x2), WorldY(y2), r / scale, strength, 0);

        public void DragAway(int x1, int y1, int x2, int y2, float r, float strength, int computeType, float wellRadius)
        {
            var old = (double[,])grid.Z.Clone();
            double ox = WorldX(x2) - WorldX(x1), oy = WorldY(y2) - WorldY(y1);
            Brush(x2, y2, r, wellRadius, (i, j, f) =>
                grid.Z[j, i] += Math.Min(1, strength * f) * (ZAt(grid.X0 + i * grid.Dx - ox, grid.Y0 + j * grid.Dy - oy, old) - old[j, i]));
        }

        public void DragShapeChangeData() => dragBase = (double[,])grid.Z.Clone();

        public void DragShape(int x0, int y0, int x1, int y1, float r, float strength)
        {
            var b = dragBase;
            double range = b.Cast<double>().Max() - b.Cast<double>().Min();
            Brush(x0, y0, r, 0, (i, j, f) => grid.Z[j, i] = b[j, i] + (y0 - y1) * strength * f * range / 100);
        }

        public void GridStampCloneSample(int x, int y, float r)
        {
            var c = NodeAt(WorldX(x), WorldY(y));
            double zc = grid.Z[c[1], c[0]];
            cloneSample = new List<double[]>();
            Brush(x, y, r, 0, (i, j, f) => cloneSample.Add(new double[] { i - c[0], j - c[1], grid.Z[j, i] - zc }));
            cloneSource = new float[] { x, y, r };
        }

        public void GridStampClone(int x, int y, float r)
        {
            var c = NodeAt(WorldX(x), WorldY(y));
            double zc = grid.Z[c[1], c[0]];
            foreach (var s in cloneSample ?? new List<double[]>())
            {
                int i = c[0] + (int)s[0], j = c[1] + (int)s[1];
                if (i >= 0 && j >= 0 && i < grid.Nx && j < grid.Ny)
                    grid.Z[j, i] = zc + s[2];
            }
        }

        public void EnableDrawPolygon(bool enable)
        {
            addingPolygon = enable;
            if (enable)
                polygon = new List<double>();
        }

        public void StretchUpPolygon(float strength, bool state, float wellRadius) =>
            InPolygon(state, wellRadius, (i, j) => grid.Z[j, i] += strength * contourSpace);

        public void PushDownPolygon(float strength, bool state, float wellRadius) =>
            InPolygon(state, wellRadius, (i, j) => grid.Z[j, i] -= strength * contourSpace);

        public void SmoothPolygon(float strength, bool state, float wellRadius)
        {
            var old = (double[,])grid.Z.Clone();
            InPolygon(state, wellRadius, (i, j) => grid.Z[j, i] += Math.Min(1, strength) * (NeighbourMean(old, i, j) - old[j, i]));
        }

        public void OffsetFault()
        {
            foreach (var f in faults)
            {
                double cx = f.Where((v, k) => k % 2 == 0).Average(), cy = f.Where((v, k) => k % 2 == 1).Average();
                for (int k = 0; k + 1 < f.Length; k += 2)
                {
                    double d = Distance(f[k], f[k + 1], cx, cy);
                    if (d > 0)
                    {
                        f[k] += (f[k] - cx) / d * grid.Dx;
                        f[k + 1] += (f[k + 1] - cy) / d * grid.Dy;
                    }
                }
            }
        }

        public void FilterMesh(float threshold)
        {
            var old = (double[,])grid.Z.Clone();
            EachNode((i, j, x, y) =>
            {
                double mean = NeighbourMean(old, i, j);
                if (Math.Abs(old[j, i] - mean) > threshold)
                    grid.Z[j, i] = mean;
            });
        }

        public void FullSmoothIterativeGaussian(int type, double sigma, int iter, int gridNum)
        {
            for (int n = 0; n < iter; n++)
                grid.Z = WindowMean(gridNum, (di, dj) => di == 0 && dj == 0 ? 1 : Math.Exp(-(di * di + dj * dj) / (2 * sigma * sigma)));
        }

        public void FullSmoothIDWMesh(int type, double coefficient, int times, int gridNum)
        {
            for (int n = 0; n < times; n++)
            {
                var mean = WindowMean(gridNum, (di, dj) => di == 0 && dj == 0 ? 0 : 1 / Math.Sqrt(di * di + dj * dj));
                EachNode((i, j, x, y) => grid.Z[j, i] += Math.Min(1, coefficient) * (mean[j, i] - grid.Z[j, i]));
            }
        }

        /// <summary>
        /// The expression of x, y and z at every node; null when it is not valid.
        /// </summary>
        double[,] Evaluate(string expression)
        {
            try
            {
                var table = new DataTable();
                foreach (var name in new[] { "x", "y", "z" })
                    table.Columns.Add(name, typeof(double));
                table.Columns.Add("result", typeof(double), expression);
                EachNode((i, j, x, y) => table.Rows.Add(x, y, grid.Z[j, i]));
                var z = new double[grid.Ny, grid.Nx];
                EachNode((i, j, x, y) => z[j, i] = Convert.ToDouble(table.Rows[j * grid.Nx + i]["result"]));
                return z;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public bool CompileExpressionZ(string expression) => Evaluate(expression) != null;

        public bool CalculateZByExpression(string expression)
        {
            var z = Evaluate(expression);
            if (z != null)
                grid.Z = z;
            return z != null;
        }

        public bool FittingCorrectionOperation(string expression) => CalculateZByExpression(expression);

        public LineVolumnData[] GetStatisVolumn(string lineLayer, int volumeMode)
        {
            double zBase = volumeMode == 0 ? 0 : GetZMin();
            return drawing.Of("line", lineLayer).Select(line =>
            {
                double area = Area(line.Coords), volume = 0;
                EachNode((i, j, x, y) => volume += Inside(line.Coords, x, y) ? (grid.Z[j, i] - zBase) * grid.Dx * grid.Dy : 0);
                return new LineVolumnData { Name = line.Name, Area = area, Volumn = volume, AreaVolumn = area > 0 ? volume / area : 0 };
            }).ToArray();
        }

        public LineVolumnData[] GetContourStatisVolumn(string lineLayer, string faultLayer)
        {
            var outlines = drawing.Of("line", lineLayer).Select(l => l.Coords).ToList();
            var faultOutlines = drawing.Of("line", faultLayer).Select(l => l.Coords).ToList();
            return Levels().Select(level =>
            {
                double area = 0, volume = 0;
                EachNode((i, j, x, y) =>
                {
                    if (grid.Z[j, i] > level && (outlines.Count == 0 || outlines.Any(o => Inside(o, x, y))) && !faultOutlines.Any(o => Inside(o, x, y)))
                    {
                        area += grid.Dx * grid.Dy;
                        volume += (grid.Z[j, i] - level) * grid.Dx * grid.Dy;
                    }
                });
                return new LineVolumnData { Name = LevelName(level), Area = area, Volumn = volume, AreaVolumn = area > 0 ? volume / area : 0 };
            }).ToArray();
        }
    }
}
