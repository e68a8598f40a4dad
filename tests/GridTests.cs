/*
 * Tests the default grid from sample.txt. Whole-grid operations and expressions must each be one
 * undo step. Pushback writes the grid and contour ids into the drawing. Wells are listed and can
 * pull the grid through adaptive adjustment or threaded rectification. Volume statistics are given
 * per outline and per contour level, and empty results must come back when layers or the drawing
 * are absent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MeshProcess.Tests
{
    public class GridTests
    {
        [Fact]
        public void WholeGridOperationsAreOneUndoStepEach() => TestEditor.With(e =>
        {
            // The starting maximum is the baseline that each operation must lower and each Undo
            // must restore exactly.
            double max = e.GetZMax();
            var plain = e.Screenshot();
            // OffsetFault must change the picture, and a single Undo must restore it pixel for
            // pixel.
            e.OffsetFault();
            Assert.NotEqual(plain, e.Screenshot());
            e.Undo();
            Assert.Equal(plain, e.Screenshot());

            // The filter and both smoothers must each lower the maximum, and one Undo must give it
            // back exactly. IsSaved is still false once all of them are undone, so an undone edit
            // still counts as unsaved.
            foreach (var operation in new Action[] { () => e.FilterMesh(0.5f), () => e.FullSmoothGridGaussian(0, 1, 2, 2), () => e.FullSmoothIDWMesh(0, 0.5, 2, 2) })
            {
                operation();
                Assert.True(e.GetZMax() < max);
                e.Undo();
                Assert.Equal(max, e.GetZMax());
            }
            Assert.False(e.IsSaved);

            // The click raises the peak, yet EditorParameter.ZMax must still hold the earlier
            // maximum after OSGUpdateObjectView.
            e.StartDragUp();
            e.ClickAt(150, 100);
            e.OSGUpdateObjectView();
            Assert.Equal(max, e.EditorParameter.ZMax);
            e.Undo();
            Assert.True(e.GetZMax() > max);
        });

        [Fact]
        public void ExpressionsRecomputeTheGridAndBrokenOnesLeaveIt() => TestEditor.With(e =>
        {
            double max = e.GetZMax();
            // Compilation accepts x, y and z, and rejects an unbalanced bracket and the unknown
            // name w, returning false in both cases.
            Assert.True(e.CompileExpressionZ("z * 2 + x - y"));
            Assert.False(e.CompileExpressionZ("z * (2"));
            Assert.False(e.CompileExpressionZ("w + 1"));
            // Worked example with a starting maximum M: z * 2 + 1 gives 2M + 1, and the correction
            // z - 1 then gives 2M. The broken expressions that follow return false and leave 2M in
            // place.
            Assert.True(e.CalculateZByExpression("z * 2 + 1"));
            Assert.Equal(max * 2 + 1, e.EditorParameter.ZMax, 9);
            Assert.True(e.FittingCorrectionOperation("z - 1"));
            Assert.Equal(max * 2, e.EditorParameter.ZMax, 9);
            Assert.False(e.CalculateZByExpression("z *"));
            Assert.False(e.FittingCorrectionOperation("z + w"));
            Assert.Equal(max * 2, e.GetZMax(), 9);
        });

        [Fact]
        public void PushbackWritesTheGridAndContoursIntoTheDrawing() => TestEditor.With(e =>
        {
            // The raise marks the drawing unsaved. A successful pushback marks it saved, destroys
            // nothing on its first run and inserts the 11 ids 4 to 14.
            e.StartDragUp();
            e.ClickAt(150, 100);
            double raised = e.GetZMax();
            Assert.False(e.IsSaved);
            var destroyed = new List<long>();
            var inserted = new List<long>();
            Assert.True(e.PushbackData(e.ContourLayerName, destroyed, inserted, e.LineLayerName, e.LineLayerNoName));
            Assert.True(e.IsSaved);
            Assert.Empty(destroyed);
            Assert.Equal(Enumerable.Range(4, 11).Select(k => (long)k), inserted);

            // A second pushback lists in its destroyed list exactly the ids the first run
            // inserted.
            var again = new List<long>();
            e.PushbackData(e.ContourLayerName, again, new List<long>(), e.LineLayerName, e.LineLayerNoName);
            Assert.Equal(inserted, again);

            // Reopening the drawing must show the raised grid, which proves the pushback wrote it
            // back.
            e.OpenDraw(e.Drawing.pXy, 0);
            Assert.Equal(raised, e.GetZMax());
        });

        [Fact]
        public void WellsAreListedAndPullTheGridTowardThem() => TestEditor.With(e =>
        {
            // Wells come from the layer named "wells", which With sets; W1 sits at (100,80) with Z
            // 134.
            var wells = e.GetPointList();
            Assert.Equal(new[] { "W1", "W2" }, wells.Select(w => w.Name));
            Assert.Equal(new[] { 100.0, 80, 134 }, new[] { wells[0].X, wells[0].Y, wells[0].Z });
            // The adaptive adjustment must bring the grid node at W1 to exactly the well's Z.
            e.WellAdaptiveAdjust(0, 2, 30, 100, 1);
            Assert.Equal(wells[0].Z, e.Z(100, 80), 9);
            e.Undo();

            double first = e.Z(100, 80);
            // Rectification runs in the background; the loop polls progress for up to 100 times 20
            // ms. With only W2 in the list, W2's node must reach its Z while W1's node keeps its
            // value from before.
            e.SetWellPointList(new[] { wells[1] }, 1);
            Assert.True(e.RectificationMeshWellCompute(0.1, 0, 3, 0, 1));
            for (int n = 0; n < 100 && e.GetWellRectificationProgress() < 100; n++)
                Thread.Sleep(20);
            Assert.Equal(100, e.GetWellRectificationProgress());
            Assert.Equal(new[] { wells[1].Z, first }, new[] { e.Z(200, 120), e.Z(100, 80) });
            // Stopping the thread right after start must leave progress below 100.
            e.SetWellPointList(wells, 2);
            Assert.True(e.RectificationMeshWellCompute(0.1, 0, 3, 0, 1));
            e.MeshWellThreadStop();
            Assert.True(e.GetWellRectificationProgress() < 100);

            // Comparing byte arrays with Distinct would use references, so each screenshot is
            // turned into Base64 to count three different pictures.
            var plain = e.Screenshot();
            e.SetWellColor(Color.White);
            var white = e.Screenshot();
            e.SetWellTxtSize(20);
            Assert.Equal(3, new[] { plain, white, e.Screenshot() }.Select(Convert.ToBase64String).Distinct().Count());

            // The mesh Z pick reports world x and y plus the grid Z, and at W2 that Z must equal
            // the well's Z.
            double[] picked = null;
            e.SetMouseMoveEvent(new Action<double, double, double>((x, y, z) => picked = new[] { x, y, z }));
            e.EnablePickMeshZ(true);
            e.MoveTo(e.At(200, 120), MouseButtons.None);
            Assert.Equal(new[] { 200, 120, wells[1].Z }, picked.Select(v => Math.Round(v)));
        });

        [Fact]
        public void VolumesPerOutlineAndPerContourLevel() => TestEditor.With(e =>
        {
            // Mode 0 gives one entry per outline in the "outline" layer, here a single "block" of
            // area 20000. Mode 1 must give a positive volume smaller than mode 0, and AreaVolumn
            // is Volumn divided by Area.
            var block = e.GetStatisVolumn(0).Single();
            var fromLowest = e.GetStatisVolumn(1).Single();
            Assert.Equal(new object[] { "block", 20000.0 }, new object[] { block.Name, block.Area });
            Assert.True(fromLowest.Volumn > 0 && fromLowest.Volumn < block.Volumn);
            Assert.Equal(block.Volumn / block.Area, block.AreaVolumn, 9);

            // There are 11 levels. The first is named after ContourMinValue with two decimals,
            // each later level has no larger area and a strictly smaller volume, and setting 0
            // decimals removes the point from every name.
            var levels = e.GetContourStatisVolumn();
            Assert.Equal(11, levels.Length);
            Assert.Equal(e.EditorParameter.ContourMinValue.ToString("F2"), levels[0].Name);
            Assert.True(levels.Zip(levels.Skip(1), (a, b) => a.Area >= b.Area && a.Volumn > b.Volumn).All(x => x));
            e.SetDecimalNumber(0);
            Assert.Equal(0, e.GetDecimalNumber());
            Assert.DoesNotContain(e.GetContourStatisVolumn(), l => l.Name.Contains("."));
        });

        [Fact]
        public void MissingLayersAndAMissingEditorGiveEmptyAnswers() => TestEditor.With(e =>
        {
            // Without the outline layer, the first level's area grows beyond what the outline
            // allowed. An editor with no drawing gives empty lists, a false pushback and -1
            // decimals.
            double wholeGrid = e.GetContourStatisVolumn()[0].Area;
            e.PointLayerName = "none";
            e.OtherLineLayerName = "none";
            Assert.Empty(e.GetPointList());
            Assert.Empty(e.GetStatisVolumn(0));
            Assert.True(e.GetContourStatisVolumn()[0].Area > wholeGrid);
            using (var bare = new UCMeshEditor())
            {
                Assert.Empty(bare.GetPointList());
                Assert.Empty(bare.GetStatisVolumn(0));
                Assert.False(bare.PushbackData("", new List<long>(), new List<long>(), "", ""));
                Assert.Equal(-1, bare.GetDecimalNumber());
            }
        });
    }
}
