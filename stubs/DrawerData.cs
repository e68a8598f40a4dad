// Stand-in for the drawing engine's DrawerData (see README): a drawing read from a plain text file
// of a grid, points and lines, handed to MeshEditor through a GCHandle pointer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace GeoSigmaDrawLib
{
    /// <summary>
    /// A regular grid: node (i, j) stands at (X0 + i * Dx, Y0 + j * Dy), row j = 0 at Y0.
    /// </summary>
    internal class Grid
    {
        public int Nx, Ny;
        public double X0, Y0, Dx, Dy;
        public double[,] Z;

        public Grid Clone()
        {
            var copy = (Grid)MemberwiseClone();
            copy.Z = (double[,])Z.Clone();
            return copy;
        }
    }

    /// <summary>
    /// A point (Coords x, y, z) or a line (Coords x1, y1, x2, y2, ...) of a layer.
    /// </summary>
    internal class Element
    {
        public string Kind, Layer, Name;
        public double[] Coords;
    }

    public class DrawerData
    {
        internal Grid Grid;
        internal List<Element> Elements = new List<Element>();

        public IntPtr pXy { get; private set; }

        public bool OpenFile(string path)
        {
            var fields = new Queue<string[]>(File.ReadAllLines(path)
                .Select(l => l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .Where(f => f.Length > 0 && !f[0].StartsWith("#")));
            while (fields.Count > 0)
            {
                var f = fields.Dequeue();
                if (f[0] == "grid")
                {
                    Grid = new Grid { Nx = int.Parse(f[1]), Ny = int.Parse(f[2]), X0 = Number(f[3]), Y0 = Number(f[4]), Dx = Number(f[5]), Dy = Number(f[6]) };
                    Grid.Z = new double[Grid.Ny, Grid.Nx];
                    for (int j = 0; j < Grid.Ny; j++)
                    {
                        var row = fields.Dequeue();
                        for (int i = 0; i < Grid.Nx; i++)
                            Grid.Z[j, i] = Number(row[i]);
                    }
                }
                else
                    Elements.Add(new Element { Kind = f[0], Layer = f[1], Name = f[2], Coords = f.Skip(3).Select(Number).ToArray() });
            }
            pXy = GCHandle.ToIntPtr(GCHandle.Alloc(this));
            return Grid != null;
        }

        static double Number(string s) => double.Parse(s, CultureInfo.InvariantCulture);

        internal IEnumerable<Element> Of(string kind, string layer) =>
            Elements.Where(e => e.Kind == kind && !string.IsNullOrEmpty(layer) && e.Layer == layer);
    }
}
