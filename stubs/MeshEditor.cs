// Stand-in for the drawing engine's MeshEditor (see README): the view, the mesh, its contour
// properties and undo. The edits are in the other MeshEditor.*.cs files.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Input;
using MeshProcess;

namespace GeoSigmaDrawLib
{
    public partial class MeshEditor
    {
        DrawerData drawing;
        Grid grid;
        List<double[]> faults = new List<double[]>(), otherLines = new List<double[]>();
        List<PointDataInterop> wells = new List<PointDataInterop>();

        Control window;
        Color background;
        double viewX, viewY, scale = 1, mouseX, mouseY;
        Point lastMouse;
        bool wheelEnabled = true;
        bool showMesh = true, showVertex = true, showIsopleth = true, showControlPoint = true, showFault = true, showBound = true, showOtherLines = true, fillFault;
        float[] circle, cloneSource;
        List<double> polygon;
        bool addingPolygon;
        Dictionary<string, float[]> arrows = new Dictionary<string, float[]>();
        Color wellColor = Color.Red;
        float wellTextSize = 9;
        Dictionary<double, Color> colors = new Dictionary<double, Color>();

        double contourSpace, contourMin, contourMax, rampMin, rampMax;
        int markStep, decimalNumber;
        bool faultControl;

        object[] openCommand;
        Stack<object[]> undo = new Stack<object[]>(), redo = new Stack<object[]>();

        public IntPtr Xy
        {
            set { drawing = (DrawerData)GCHandle.FromIntPtr(value).Target; }
        }

        public void InitViewWithColor(IntPtr hwnd, int r, int g, int b)
        {
            window = Control.FromHandle(hwnd);
            background = Color.FromArgb(r, g, b);
            window.MouseDown += Window_MouseDown;
            window.MouseMove += Window_MouseMove;
            window.MouseUp += Window_MouseUp;
            window.MouseWheel += Window_MouseWheel;
        }

        public void CreateMesh(string contourLayer, string faultLayer, string pointLayer, string otherLineLayer, int type)
        {
            grid = drawing.Grid.Clone();
            faults = drawing.Of("line", faultLayer).Select(e => (double[])e.Coords.Clone()).ToList();
            otherLines = drawing.Of("line", otherLineLayer).Select(e => e.Coords).ToList();
            wells = GetPointList(pointLayer).ToList();
            rampMin = contourMin = GetZMin();
            rampMax = contourMax = GetZMax();
            contourSpace = (contourMax - contourMin) / 10;
            markStep = 5;
            decimalNumber = 2;
            undo.Clear();
            redo.Clear();
        }

        #region view

        double WorldX(int px) => viewX + px / scale;
        double WorldY(int py) => viewY - py / scale;
        float ScreenX(double x) => (float)((x - viewX) * scale);
        float ScreenY(double y) => (float)((viewY - y) * scale);

        public void GetViewPos(ref double x, ref double y, ref double viewScale)
        {
            x = viewX;
            y = viewY;
            viewScale = scale;
        }

        public void GetMousePos(ref double x, ref double y)
        {
            x = mouseX;
            y = mouseY;
        }

        public void ZoomView()
        {
            if (grid == null || window == null)
                return;
            double width = (grid.Nx - 1) * grid.Dx, height = (grid.Ny - 1) * grid.Dy;
            var size = window.ClientSize;
            scale = 0.9 * Math.Min(size.Width / width, size.Height / height);
            viewX = grid.X0 + width / 2 - size.Width / 2 / scale;
            viewY = grid.Y0 + height / 2 + size.Height / 2 / scale;
        }

        public void SetMouseWheelState(bool state) => wheelEnabled = state;

        void Window_MouseWheel(object sender, MouseEventArgs e)
        {
            if (!wheelEnabled)
                return;
            double x = WorldX(e.X), y = WorldY(e.Y);
            scale *= Math.Pow(1.25, e.Delta / 120.0);
            viewX = x - e.X / scale;
            viewY = y + e.Y / scale;
        }

        void Window_MouseDown(object sender, MouseEventArgs e) => lastMouse = e.Location;

        void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && Keyboard.IsKeyDown(Key.Space))
            {
                viewX -= (e.X - lastMouse.X) / scale;
                viewY += (e.Y - lastMouse.Y) / scale;
            }
            lastMouse = e.Location;
            mouseX = WorldX(e.X);
            mouseY = WorldY(e.Y);
            if (pickMeshZ && grid != null)
                mouseMoveEvent?.DynamicInvoke(mouseX, mouseY, ZAt(mouseX, mouseY));
        }

        void Window_MouseUp(object sender, MouseEventArgs e)
        {
            if (addingPolygon && e.Button == MouseButtons.Left && !Keyboard.IsKeyDown(Key.Space))
                polygon.AddRange(new[] { WorldX(e.X), WorldY(e.Y) });
        }

        public void ShowMesh(bool visible) => showMesh = visible;
        public void ShowMeshVertex(bool visible) => showVertex = visible;
        public void ShowIsopleth(bool visible) => showIsopleth = visible;
        public void ShowControlPoint(bool visible) => showControlPoint = visible;
        public void ShowFault(bool visible) => showFault = visible;
        public void ShowBound(bool visible) => showBound = visible;
        public void ShowOtherLines(bool visible) => showOtherLines = visible;
        public void EnableFillFault(bool enable) => fillFault = enable;
        public void SetWellColor(int r, int g, int b) => wellColor = Color.FromArgb(r, g, b);
        public void SetWellTxtSize(float size) => wellTextSize = size;

        public void DrawCircle(int x, int y, float r) => circle = new float[] { x, y, r };

        public void DrawCircleStampClone(int x, int y, float r) =>
            circle = new float[] { x, y, r }.Concat(cloneSource ?? new float[0]).ToArray();

        public void ClearCircle() => circle = null;

        public void DrawTrendArrowOnWindow(string name, int px, int py, float angle, float ratio) =>
            arrows[name] = new float[] { px, py, angle, ratio };

        public void ClearTrendArrow(string name) => arrows.Remove(name);

        public void ClearAllTrendArrows() => arrows.Clear();

        public void RenderView()
        {
            if (window == null || grid == null || window.ClientSize.Width <= 0 || window.ClientSize.Height <= 0)
                return;
            using (var bitmap = new Bitmap(window.ClientSize.Width, window.ClientSize.Height))
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(background);
                float hx = (float)(grid.Dx * scale / 2), hy = (float)(grid.Dy * scale / 2);
                EachNode((i, j, x, y) =>
                {
                    int r = 0, gr = 0, b = 0;
                    GetColorByZ(grid.Z[j, i], ref r, ref gr, ref b);
                    using (var brush = new SolidBrush(Color.FromArgb(r, gr, b)))
                        g.FillRectangle(brush, ScreenX(x) - hx, ScreenY(y) - hy, 2 * hx, 2 * hy);
                });
                EachNode((i, j, x, y) =>
                {
                    float sx = ScreenX(x), sy = ScreenY(y);
                    if (showMesh && i + 1 < grid.Nx)
                        g.DrawLine(Pens.Gray, sx, sy, sx + 2 * hx, sy);
                    if (showMesh && j + 1 < grid.Ny)
                        g.DrawLine(Pens.Gray, sx, sy, sx, sy - 2 * hy);
                    if (showVertex)
                        g.FillRectangle(Brushes.Black, sx - 1, sy - 1, 3, 3);
                    if (showIsopleth && contourSpace > 0 && i + 1 < grid.Nx && Band(grid.Z[j, i]) != Band(grid.Z[j, i + 1]))
                        g.DrawLine(Pens.Black, sx + hx, sy - hy, sx + hx, sy + hy);
                    if (showIsopleth && contourSpace > 0 && j + 1 < grid.Ny && Band(grid.Z[j, i]) != Band(grid.Z[j + 1, i]))
                        g.DrawLine(Pens.Black, sx - hx, sy - hy, sx + hx, sy - hy);
                });
                if (showBound)
                    g.DrawRectangle(Pens.Black, ScreenX(grid.X0), ScreenY(grid.Y0 + (grid.Ny - 1) * grid.Dy), (float)((grid.Nx - 1) * grid.Dx * scale), (float)((grid.Ny - 1) * grid.Dy * scale));
                if (showOtherLines)
                    otherLines.ForEach(l => DrawLine(g, Pens.Purple, l, null));
                if (showFault)
                    faults.ForEach(l => DrawLine(g, Pens.DarkRed, l, fillFault ? Brushes.DarkRed : null));
                if (showControlPoint)
                    using (var brush = new SolidBrush(wellColor))
                    using (var font = new Font(FontFamily.GenericSansSerif, wellTextSize))
                        foreach (var w in wells)
                        {
                            g.FillEllipse(brush, ScreenX(w.X) - 4, ScreenY(w.Y) - 4, 8, 8);
                            g.DrawString(w.Name, font, brush, ScreenX(w.X) + 5, ScreenY(w.Y) - 5);
                        }
                for (int k = 0; circle != null && k < circle.Length; k += 3)
                    g.DrawEllipse(Pens.White, circle[k] - circle[k + 2], circle[k + 1] - circle[k + 2], 2 * circle[k + 2], 2 * circle[k + 2]);
                if (polygon != null)
                    DrawLine(g, Pens.Magenta, polygon.ToArray(), null);
                foreach (var a in arrows.Values)
                {
                    double rad = a[2] * Math.PI / 180, length = 40 * a[3];
                    var end = new PointF(a[0] + (float)(length * Math.Sin(rad)), a[1] - (float)(length * Math.Cos(rad)));
                    g.DrawLine(Pens.Black, a[0], a[1], end.X, end.Y);
                    foreach (var side in new[] { rad + 2.6, rad - 2.6 })
                        g.DrawLine(Pens.Black, end.X, end.Y, end.X + (float)(8 * Math.Sin(side)), end.Y - (float)(8 * Math.Cos(side)));
                    g.DrawString(a[2].ToString("0.#") + "°", SystemFonts.DefaultFont, Brushes.Black, end);
                }
                using (var target = window.CreateGraphics())
                    target.DrawImage(bitmap, 0, 0);
            }
        }

        double Band(double z) => Math.Floor((z - contourMin) / contourSpace);

        void DrawLine(Graphics g, Pen pen, double[] coords, Brush fill)
        {
            var points = Enumerable.Range(0, coords.Length / 2).Select(k => new PointF(ScreenX(coords[2 * k]), ScreenY(coords[2 * k + 1]))).ToArray();
            if (fill != null && points.Length > 2)
                g.FillPolygon(fill, points);
            if (points.Length > 1)
                g.DrawLines(pen, points);
        }

        public void GetColorByZ(double z, ref int r, ref int g, ref int b)
        {
            Color c;
            if (!colors.TryGetValue(z, out c))
            {
                double t = rampMax > rampMin ? Math.Max(0, Math.Min(1, (z - rampMin) / (rampMax - rampMin))) : 0.5;
                c = Color.FromArgb((int)(255 * t), (int)(255 * (1 - Math.Abs(2 * t - 1))), (int)(255 * (1 - t)));
            }
            r = c.R;
            g = c.G;
            b = c.B;
        }

        public void SetColorByZ(double z, int r, int g, int b) => colors[z] = Color.FromArgb(r, g, b);

        public void FreeAll()
        {
            MeshWellThreadStop();
            grid = null;
            if (faciesList != IntPtr.Zero)
                Marshal.FreeHGlobal(faciesList);
            faciesList = IntPtr.Zero;
            if (window == null)
                return;
            window.MouseDown -= Window_MouseDown;
            window.MouseMove -= Window_MouseMove;
            window.MouseUp -= Window_MouseUp;
            window.MouseWheel -= Window_MouseWheel;
        }

        #endregion

        #region mesh

        void EachNode(Action<int, int, double, double> action)
        {
            for (int j = 0; j < grid.Ny; j++)
                for (int i = 0; i < grid.Nx; i++)
                    action(i, j, grid.X0 + i * grid.Dx, grid.Y0 + j * grid.Dy);
        }

        IEnumerable<double> Zs => grid.Z.Cast<double>();

        public double GetZMin() => Zs.Min();

        public double GetZMax() => Zs.Max();

        public void GetProperty(ref double isopStep, ref int step, ref double minIsop, ref double maxIsop, ref double zMin, ref double zMax)
        {
            isopStep = contourSpace;
            step = markStep;
            minIsop = contourMin;
            maxIsop = contourMax;
            zMin = GetZMin();
            zMax = GetZMax();
        }

        public void SetProperty(double isopStep, int step, double minIsop, double maxIsop, double zMin, double zMax)
        {
            contourSpace = isopStep;
            markStep = step;
            contourMin = minIsop;
            contourMax = maxIsop;
            rampMin = zMin;
            rampMax = zMax;
        }

        public int GetDecimalNumber() => decimalNumber;

        public void SetDecimalNumber(int num) => decimalNumber = num;

        public bool GetFaultControlState() => faultControl;

        public void SetFaultControlState(bool state) => faultControl = state;

        object[] Snapshot() => new object[] { grid.Z.Clone(), faults.Select(f => (double[])f.Clone()).ToList() };

        void Restore(object[] snapshot)
        {
            grid.Z = (double[,])snapshot[0];
            faults = (List<double[]>)snapshot[1];
        }

        public void StartCommand()
        {
            if (openCommand == null)
                openCommand = Snapshot();
        }

        public void EndCommand()
        {
            if (openCommand == null)
                return;
            undo.Push(openCommand);
            openCommand = null;
            redo.Clear();
        }

        public bool CanUndo() => undo.Count > 0;

        public bool CanRedo() => redo.Count > 0;

        public void Undo()
        {
            if (undo.Count == 0)
                return;
            redo.Push(Snapshot());
            Restore(undo.Pop());
        }

        public void Redo()
        {
            if (redo.Count == 0)
                return;
            undo.Push(Snapshot());
            Restore(redo.Pop());
        }

        public bool PushbackData(string contourLayer, List<long> destroyed, List<long> inserted, string layerName, string layerNoName, int type)
        {
            if (drawing == null || grid == null)
                return false;
            drawing.Grid = grid.Clone();
            var old = drawing.Elements;
            var removed = Enumerable.Range(0, old.Count).Where(k => old[k].Kind == "line" && (old[k].Layer == layerName || old[k].Layer == layerNoName)).ToList();
            destroyed.AddRange(removed.Select(k => (long)k));
            drawing.Elements = old.Where((e, k) => !removed.Contains(k)).ToList();
            var levels = Levels().ToList();
            for (int n = 0; n < levels.Count; n++)
            {
                inserted.Add(drawing.Elements.Count);
                drawing.Elements.Add(new Element
                {
                    Kind = "line",
                    Layer = markStep > 0 && n % markStep == 0 ? layerName : layerNoName,
                    Name = LevelName(levels[n]),
                    Coords = ContourPoints(levels[n]),
                });
            }
            return true;
        }

        /// <summary>
        /// The points where the level crosses the edges between neighbouring nodes.
        /// </summary>
        double[] ContourPoints(double level)
        {
            var points = new List<double>();
            EachNode((i, j, x, y) =>
            {
                double z = grid.Z[j, i];
                if (i + 1 < grid.Nx && (z < level) != (grid.Z[j, i + 1] < level))
                    points.AddRange(new[] { x + grid.Dx * (level - z) / (grid.Z[j, i + 1] - z), y });
                if (j + 1 < grid.Ny && (z < level) != (grid.Z[j + 1, i] < level))
                    points.AddRange(new[] { x, y + grid.Dy * (level - z) / (grid.Z[j + 1, i] - z) });
            });
            return points.ToArray();
        }

        public void OSGUpdateObjectView() => grid = drawing.Grid.Clone();

        #endregion
    }
}
