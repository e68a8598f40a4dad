/*
 * Checks the view state the control publishes through named memory-mapped files, along with file
 * opening, wheel zoom, fit to view and the contour property round trip. Pixel positions of the
 * grid are read back by screenshot, and world values are read by reading the shared memory
 * directly.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MeshProcess.Tests
{
    public class ViewTests
    {
        /// <summary>
        /// The published view: left edge and ScaleX.
        /// </summary>
        static Tuple<double, double> View()
        {
            // The doubles at offsets 16 and 32 are the view's x and the value that equals unitX /
            // scale, as the timer test checks.
            using (var view = MemoryMappedFile.OpenExisting("DrawerViewStatus").CreateViewAccessor())
                return Tuple.Create(view.ReadDouble(16), view.ReadDouble(32));
        }

        [Fact]
        public void OpenFileShowsTheGridWithItsContourProperties() => TestEditor.With(e =>
        {
            Assert.True(e.OpenFile("sample.txt"));
            var z = File.ReadLines("sample.txt").Skip(2).Take(20).SelectMany(l => l.Split(' ')).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToList();
            var p = e.EditorParameter;
            Assert.Equal(new[] { z.Min(), z.Max() }, new[] { e.GetZMin(), e.GetZMax() });
            Assert.Equal(new[] { z.Min(), z.Max(), z.Min(), z.Max(), (z.Max() - z.Min()) / 10 }, new[] { p.ZMin, p.ZMax, p.ContourMinValue, p.ContourMaxValue, p.ContourSpace });
            Assert.Equal(5, p.MarkStep);
        });

        [Fact]
        public void TimerPublishesViewAndMouseUntilDisposed() => TestEditor.With(e =>
        {
            // View layout: offset 0 holds the control's handle, 8 holds status 2 while live, 16
            // and 24 hold view x and y, and 32 holds unitX / scale. The mouse map's status at 8
            // becomes 1 after a move, with world x and y at 48 and 56. Dispose sets both status
            // values to -1.
            using (var view = MemoryMappedFile.OpenExisting("DrawerViewStatus").CreateViewAccessor())
            using (var mouse = MemoryMappedFile.OpenExisting("DrawerMousePos").CreateViewAccessor())
            {
                double viewX = 0, viewY = 0, scale = 0;
                e.Editor.GetViewPos(ref viewX, ref viewY, ref scale);
                Assert.Equal(2, view.ReadInt32(8));
                Assert.Equal(e.Handle.ToInt64(), view.ReadInt64(0));
                Assert.Equal(new[] { viewX, viewY }, new[] { view.ReadDouble(16), view.ReadDouble(24) });
                Assert.True(e.unitX > 0);
                Assert.Equal(e.unitX / scale, view.ReadDouble(32), 9);

                e.MoveTo(e.At(100, 80), MouseButtons.None);
                TestEditor.Pump();
                Assert.Equal(1, mouse.ReadInt32(8));
                Assert.InRange(mouse.ReadDouble(48), 99, 101);
                Assert.InRange(mouse.ReadDouble(56), 79, 81);

                e.Dispose();
                Assert.Equal(-1, view.ReadInt32(8));
                Assert.Equal(-1, mouse.ReadInt32(8));
            }
        });

        [Fact]
        public void WheelZoomsAndZoomViewFitsExceptInCloneModes() => TestEditor.With(e =>
        {
            // A +120 wheel step makes the value at 32 smaller, and ZoomView restores the fitted
            // pair exactly. In clone stamp mode ZoomView does not refit, so after -120 and then
            // +120 the value stays above the fitted one.
            var fitted = View();
            e.Wheel(new System.Drawing.Point(100, 100), 120);
            TestEditor.Pump();
            var zoomed = View();
            Assert.True(zoomed.Item2 < fitted.Item2);
            e.ZoomView();
            TestEditor.Pump();
            Assert.Equal(fitted, View());

            e.Wheel(new System.Drawing.Point(100, 100), -120);
            e.CloneStampCircle();
            e.ZoomView();
            e.Wheel(new System.Drawing.Point(100, 100), 120);
            TestEditor.Pump();
            Assert.True(View().Item2 > fitted.Item2);
        });

        [Fact]
        public void SetPropertyRoundTripsAndRecoloursTheGrid() => TestEditor.With(e =>
        {
            var before = e.Screenshot();
            // Space 5, mark 2 and contour range 105 to 145 come back unchanged. zMin and zMax
            // report the grid's own range rather than the last two arguments.
            e.SetProperty(5, 2, 105, 145, 120, 130);
            double space = 0, min = 0, max = 0, zMin = 0, zMax = 0;
            int mark = 0;
            e.GetProperty(ref space, ref mark, ref min, ref max, ref zMin, ref zMax);
            Assert.Equal(new[] { 5, 2, 105, 145, e.GetZMin(), e.GetZMax() }, new[] { space, mark, min, max, zMin, zMax });
            Assert.NotEqual(before, e.Screenshot());
        });
    }
}
