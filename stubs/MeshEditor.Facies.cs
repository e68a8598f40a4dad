// Stand-in for the drawing engine's MeshEditor (see README): the facies editor, where Z values are
// facies codes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace GeoSigmaDrawLib
{
    public partial class MeshEditor
    {
        IntPtr faciesList;

        static int Code(double z) => (int)Math.Round(z);

        /// <summary>
        /// The most common code of the node's neighbours.
        /// </summary>
        int NeighbourMode(double[,] z, int i, int j) =>
            Neighbours(i, j, 1).GroupBy(n => Code(z[n[1], n[0]])).OrderByDescending(g => g.Count()).First().Key;

        public void GetFaciesType(int x, int y, ref int type) => type = Code(ZAt(WorldX(x), WorldY(y)));

        public void BrushSetZInCircle(int x, int y, float r, int value) => Brush(x, y, r, 0, (i, j, f) => grid.Z[j, i] = value);

        public void BrushEraseInCircle(int x, int y, float r) => Brush(x, y, r, 0, (i, j, f) => grid.Z[j, i] = 0);

        public void BrushSmoothZInCircle(int x, int y, float r, float strength)
        {
            var old = (double[,])grid.Z.Clone();
            Brush(x, y, r, 0, (i, j, f) => grid.Z[j, i] = NeighbourMode(old, i, j));
        }

        public void FeatherBrushInCircle(int x, int y, float r, float strength) =>
            TowardMean(WorldX(x), WorldY(y), WorldX(x), WorldY(y), r / scale, strength, 0);

        public void FaciesMagicWandSetZ(int x, int y, int value)
        {
            var start = NodeAt(WorldX(x), WorldY(y));
            int code = Code(grid.Z[start[1], start[0]]);
            if (code == value)
                return;
            var todo = new Stack<int[]>(new[] { start });
            while (todo.Count > 0)
            {
                var n = todo.Pop();
                if (Code(grid.Z[n[1], n[0]]) != code)
                    continue;
                grid.Z[n[1], n[0]] = value;
                foreach (var m in Neighbours(n[0], n[1], 1).Where(m => m[2] == 0 || m[3] == 0))
                    todo.Push(m);
            }
        }

        public void FaciesPolygonLassoZ(int value) => InPolygon(true, 0, (i, j) => grid.Z[j, i] = value);

        public void FaciesPolygonLassoSmooth(float strength)
        {
            var old = (double[,])grid.Z.Clone();
            InPolygon(true, 0, (i, j) => grid.Z[j, i] = NeighbourMode(old, i, j));
        }

        public void FaciesFullImageSmooth(float strength)
        {
            var old = (double[,])grid.Z.Clone();
            EachNode((i, j, x, y) => grid.Z[j, i] = NeighbourMode(old, i, j));
        }

        public IntPtr GetFaciesList(ref int count)
        {
            var codes = Zs.Select(Code).Distinct().OrderBy(c => c).ToArray();
            if (faciesList != IntPtr.Zero)
                Marshal.FreeHGlobal(faciesList);
            faciesList = Marshal.AllocHGlobal(Math.Max(1, codes.Length) * sizeof(int));
            Marshal.Copy(codes, 0, faciesList, codes.Length);
            count = codes.Length;
            return faciesList;
        }
    }
}
