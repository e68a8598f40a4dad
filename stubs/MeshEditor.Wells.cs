// Stand-in for the drawing engine's MeshEditor (see README): wells, the corrections toward them and
// the pick of the grid's Z under the mouse.
using System;
using System.Linq;
using System.Threading;
using MeshProcess;

namespace GeoSigmaDrawLib
{
    public partial class MeshEditor
    {
        Thread wellThread;
        volatile bool wellStop;
        volatile int wellProgress;
        bool pickMeshZ;
        Delegate mouseMoveEvent;

        public PointDataInterop[] GetPointList(string layer) =>
            drawing.Of("point", layer).Select(p => new PointDataInterop { X = p.Coords[0], Y = p.Coords[1], Z = p.Coords[2], Name = p.Name }).ToArray();

        public void SetWellPointList(PointDataInterop[] wellPoints, int count) => wells = wellPoints.Take(count).ToList();

        /// <summary>
        /// Moves the nodes within radius (world units) of the well by its misfit times factor times
        /// falloff, when take accepts that misfit.
        /// </summary>
        void CorrectToWell(PointDataInterop well, double radius, double factor, Func<double, bool> take)
        {
            double misfit = well.Z - ZAt(well.X, well.Y);
            if (take(misfit))
                Near(well.X, well.Y, well.X, well.Y, radius, 0, (i, j, f) => grid.Z[j, i] += misfit * factor * f);
        }

        public void WellAdaptiveAdjust(int correctionType, int gridNum, float radius, float range, float factor)
        {
            foreach (var well in wells)
                CorrectToWell(well, radius, factor, misfit => Math.Abs(misfit) <= range);
        }

        public bool RectificationMeshWellCompute(double deltaZ, int correctionType, int gridNum, int type, double factor)
        {
            if (wells.Count == 0)
                return false;
            MeshWellThreadStop();
            var list = wells.ToList();
            wellStop = false;
            wellProgress = 0;
            wellThread = new Thread(() =>
            {
                for (int k = 0; k < list.Count && !wellStop; k++)
                {
                    // Paced so that a caller sees the progress move, as with a real grid.
                    Thread.Sleep(100);
                    CorrectToWell(list[k], gridNum * Math.Max(grid.Dx, grid.Dy), factor, misfit => Math.Abs(misfit) > deltaZ);
                    wellProgress = (k + 1) * 100 / list.Count;
                }
            }) { IsBackground = true };
            wellThread.Start();
            return true;
        }

        public int GetWellRectificationProgress() => wellProgress;

        public void MeshWellThreadStop()
        {
            wellStop = true;
            wellThread?.Join();
        }

        public void EnablePickMeshZ(bool enable) => pickMeshZ = enable;

        public void SetMouseMoveEvent(Delegate d) => mouseMoveEvent = d;
    }
}
