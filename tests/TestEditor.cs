using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using GeoSigmaDrawLib;
using MeshProcess;

namespace MeshProcess.Tests
{
    /// <summary>
    /// The control on a shown form, with the mouse driven through its protected handlers.
    /// </summary>
    public class TestEditor : UCMeshEditor
    {
        public DrawerData Drawing = new DrawerData();

        /// <summary>
        /// Runs test on an editor that shows the drawing file as the given editor type.
        /// </summary>
        public static void With(Action<TestEditor> test, string file = "sample.txt", int type = 0)
        {
            using (var form = new Form { ClientSize = new Size(400, 300), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) })
            {
                var editor = new TestEditor { Dock = DockStyle.Fill, PointLayerName = "wells", OtherLineLayerName = "outline" };
                form.Controls.Add(editor);
                form.Show();
                editor.Drawing.OpenFile(file);
                editor.OpenDraw(editor.Drawing.pXy, type);
                Pump();
                test(editor);
            }
        }

        /// <summary>
        /// Lets the form paint and the control's timer tick.
        /// </summary>
        public static void Pump()
        {
            for (var end = DateTime.Now.AddMilliseconds(150); DateTime.Now < end; Thread.Sleep(5))
                Application.DoEvents();
        }

        public Point At(double x, double y)
        {
            double viewX = 0, viewY = 0, scale = 0;
            Editor.GetViewPos(ref viewX, ref viewY, ref scale);
            return new Point((int)Math.Round((x - viewX) * scale), (int)Math.Round((viewY - y) * scale));
        }

        static MouseEventArgs Args(Point p, MouseButtons button, int delta = 0) => new MouseEventArgs(button, 1, p.X, p.Y, delta);

        public void Down(Point p) => OnMouseDown(Args(p, MouseButtons.Left));

        public void MoveTo(Point p, MouseButtons button = MouseButtons.Left) => OnMouseMove(Args(p, button));

        public void Up(Point p) => OnMouseUp(Args(p, MouseButtons.Left));

        public void Wheel(Point p, int delta) => OnMouseWheel(Args(p, MouseButtons.None, delta));

        public void ClickAt(double x, double y)
        {
            Down(At(x, y));
            Up(At(x, y));
        }

        /// <summary>
        /// The grid's Z at a world point, as the mesh Z pick reports it on a mouse move.
        /// </summary>
        public double Z(double x, double y)
        {
            double z = double.NaN;
            SetMouseMoveEvent(new Action<double, double, double>((px, py, pz) => z = pz));
            EnablePickMeshZ(true);
            MoveTo(At(x, y), MouseButtons.None);
            EnablePickMeshZ(false);
            return z;
        }

        /// <summary>
        /// The pixels of the control on the screen.
        /// </summary>
        public byte[] Screenshot()
        {
            Pump();
            using (var bitmap = new Bitmap(Width, Height, PixelFormat.Format32bppArgb))
            {
                using (var g = Graphics.FromImage(bitmap))
                    g.CopyFromScreen(PointToScreen(Point.Empty), Point.Empty, Size);
                var data = bitmap.LockBits(new Rectangle(Point.Empty, Size), ImageLockMode.ReadOnly, bitmap.PixelFormat);
                var pixels = new byte[data.Stride * data.Height];
                Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
                bitmap.UnlockBits(data);
                return pixels;
            }
        }
    }
}
