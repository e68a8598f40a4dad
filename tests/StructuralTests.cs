/*
 * Drives the structural brushes and polygon tools through the control's mouse handlers and checks
 * how the grid changes under them. The tests cover well radius and fault limits, the minimum move
 * before a stroke acts, clone stamp sampling, and undo and redo over whole strokes. Trend point
 * picking, trend arrows and the display switches are checked against screenshots.
 */
using System;
using System.Drawing;
using System.Linq;
using Xunit;

namespace MeshProcess.Tests
{
    public class StructuralTests
    {
        [Fact]
        public void BrushesChangeTheGridUnderTheirOutline() => TestEditor.With(e =>
        {
            // Every tool makes the same stroke from (120,100) to (150,100). Drag up must raise the
            // peak and the other four must lower it. The five strokes must fire
            // UpdateVolumeChanged 10 times, two per stroke.
            int volumeEvents = 0;
            e.UpdateVolumeChanged += (s, a) => volumeEvents++;
            var tools = new Action[] { e.StartDragUp, e.StartDragDown, e.StartSmooth, e.StartDragAway, () => e.StartOptimizeMesh(50) };
            var signs = new[] { 1, -1, -1, -1, -1 };
            for (int k = 0; k < tools.Length; k++)
            {
                double peak = e.Z(150, 100);
                tools[k]();
                e.Down(e.At(120, 100));
                e.MoveTo(e.At(150, 100));
                e.Up(e.At(150, 100));
                Assert.Equal(signs[k], Math.Sign(e.Z(150, 100) - peak));
            }
            Assert.Equal(10, volumeEvents);
            Assert.False(e.IsSaved);

            // Hovering with no button pressed draws the brush circle, and ClearCircle removes it.
            // SetDrawCircle must redraw the circle to the same pixels as the hover did.
            e.ClearCircle();
            var plain = e.Screenshot();
            e.StartDragUp();
            e.MoveTo(e.At(100, 100), System.Windows.Forms.MouseButtons.None);
            var circled = e.Screenshot();
            Assert.NotEqual(plain, circled);
            e.ClearCircle();
            Assert.Equal(plain, e.Screenshot());
            e.StartDragUp();
            e.SetDrawCircle();
            Assert.Equal(circled, e.Screenshot());
        });

        [Fact]
        public void BrushesKeepNodesNearWellsAndStopAtFaults() => TestEditor.With(e =>
        {
            // With a well radius of 15, the node at well W1 (100,80) keeps its value, while the
            // node 20 units away at (120,80) rises.
            e.EditorParameter.WellRadius = 15;
            e.StartDragUp();
            double well = e.Z(100, 80), away = e.Z(120, 80);
            e.ClickAt(100, 80);
            Assert.Equal(well, e.Z(100, 80));
            Assert.True(e.Z(120, 80) > away);

            // With fault control on, a click at (240,100) raises the node at 230 but must leave
            // the node at 260 unchanged.
            e.SetFaultControlState(true);
            Assert.True(e.GetFaultControlState());
            double east = e.Z(260, 100), west = e.Z(230, 100);
            e.ClickAt(240, 100);
            Assert.Equal(east, e.Z(260, 100));
            Assert.True(e.Z(230, 100) > west);
        });

        [Fact]
        public void StrokesNeedAToolAndAMoveOfMoreThanThreePixels() => TestEditor.With(e =>
        {
            // With no tool selected, a 10-pixel drag changes nothing, adds no undo step and keeps
            // the drawing saved.
            double peak = e.Z(150, 100);
            var p = e.At(150, 100);
            e.Down(p);
            e.MoveTo(new Point(p.X + 10, p.Y));
            e.Up(p);
            Assert.Equal(peak, e.Z(150, 100));
            Assert.False(e.CanUndo());
            Assert.True(e.IsSaved);

            // The threshold is per axis: a move of (2,3) has a length of about 3.6 yet does
            // nothing, while a move of 4 along x lowers the peak. The button release then adds no
            // further change.
            e.StartDragDown();
            e.Down(p);
            e.MoveTo(new Point(p.X + 2, p.Y + 3));
            Assert.Equal(peak, e.Z(150, 100));
            e.MoveTo(new Point(p.X + 4, p.Y));
            double lowered = e.Z(150, 100);
            Assert.True(lowered < peak);
            e.Up(new Point(p.X + 4, p.Y));
            Assert.Equal(lowered, e.Z(150, 100));
        });

        [Fact]
        public void DragShapeRaisesTheSurfaceWithAnUpwardDrag() => TestEditor.With(e =>
        {
            // After DragShape, a 10-pixel drag upward on screen must raise the node under the
            // press.
            double before = e.Z(100, 100);
            var p = e.At(100, 100);
            e.DragShape();
            e.Down(p);
            e.MoveTo(new Point(p.X, p.Y - 10));
            e.Up(new Point(p.X, p.Y - 10));
            Assert.True(e.Z(100, 100) > before);
        });

        [Fact]
        public void CloneStampSamplesThenPastesTheSourceShape() => TestEditor.With(e =>
        {
            // The first click only samples: no undo step, and the mode stays GridCloneStamp. The
            // second click pastes, so the step from 40 to 50 must repeat the sampled step from 120
            // to 130.
            e.CloneStampCircle();
            double sourceStep = e.Z(130, 100) - e.Z(120, 100);
            e.ClickAt(120, 100);
            Assert.Equal(OperaCommandType.GridCloneStamp, e.CommandStatus);
            Assert.False(e.CanUndo());
            e.ClickAt(40, 40);
            Assert.Equal(sourceStep, e.Z(50, 40) - e.Z(40, 40), 9);
            Assert.True(e.CanUndo());

            // A short drag while sampling must also leave the clone stamp mode active.
            e.CloneStampCircle();
            var press = e.At(120, 100);
            e.Down(press);
            e.MoveTo(new Point(press.X + 5, press.Y));
            e.Up(new Point(press.X + 5, press.Y));
            Assert.Equal(OperaCommandType.GridCloneStamp, e.CommandStatus);
        });

        [Fact]
        public void UndoAndRedoTakeAWholeStroke() => TestEditor.With(e =>
        {
            // A stroke with two moves must be a single undo step, and Redo must restore the same
            // raised maximum.
            double max = e.GetZMax();
            e.StartDragUp();
            e.Down(e.At(130, 100));
            e.MoveTo(e.At(140, 100));
            e.MoveTo(e.At(150, 100));
            e.Up(e.At(150, 100));
            double raised = e.GetZMax();
            Assert.True(raised > max);
            e.Undo();
            Assert.Equal(max, e.EditorParameter.ZMax);
            Assert.False(e.CanUndo());
            Assert.True(e.CanRedo());
            e.Redo();
            Assert.Equal(raised, e.EditorParameter.ZMax);
        });

        [Fact]
        public void PolygonToolsChangeNodesInsideOrOutside() => TestEditor.With(e =>
        {
            // The polygon covers x 100 to 200 and y 60 to 140, and one step is ContourSpace *
            // Strength * 0.01. The true argument acts inside the polygon and false acts outside:
            // stretch raises (150,100) by one step, push down lowers (20,20) by one step, and
            // smoothing then lowers the interior.
            e.EnableDrawPolygon(true);
            foreach (var c in new[] { new[] { 100, 60 }, new[] { 200, 60 }, new[] { 200, 140 }, new[] { 100, 140 } })
                e.ClickAt(c[0], c[1]);
            double inside = e.Z(150, 100), outside = e.Z(20, 20), unit = e.EditorParameter.ContourSpace * e.EditorParameter.Strength * 0.01;
            e.StretchUpPolygon(true);
            Assert.Equal(new[] { inside + unit, outside }, new[] { e.Z(150, 100), e.Z(20, 20) });
            e.PushDownPolygon(false);
            Assert.Equal(new[] { inside + unit, outside - unit }, new[] { e.Z(150, 100), e.Z(20, 20) });
            e.SmoothPolygon(true);
            Assert.True(e.Z(150, 100) < inside + unit);
            e.Undo();
            e.Undo();
            e.Undo();
            Assert.False(e.CanUndo());
            Assert.Equal(new[] { inside, outside }, new[] { e.Z(150, 100), e.Z(20, 20) });
        });

        [Fact]
        public void TrendPointIsPickedAndArrowsAreDrawnAndCleared() => TestEditor.With(e =>
        {
            // A press in trend point mode stores the pixel point in mouseTrendPt, fires
            // UpdateTrendPtChanged once and resets the command to Unknown.
            int events = 0;
            e.UpdateTrendPtChanged += (s, a) => events++;
            e.StartTrendPt();
            e.Down(new Point(120, 90));
            Assert.Equal(new Point(120, 90), e.mouseTrendPt);
            Assert.Equal(1, events);
            Assert.Equal(OperaCommandType.Unknown, e.CommandStatus);

            // Arrows are kept by name. Clearing "b" must give a third distinct picture, and
            // clearing all must restore the plain one.
            var plain = e.Screenshot();
            e.DrawTrendArrowOnWindow("a", 100, 100, 45, 1);
            e.DrawTrendArrowOnWindow("b", 250, 150, 90, 2);
            var two = e.Screenshot();
            e.ClearTrendArrow("b");
            var one = e.Screenshot();
            Assert.Equal(3, new[] { plain, two, one }.Select(Convert.ToBase64String).Distinct().Count());
            e.ClearAllTrendArrows();
            Assert.Equal(plain, e.Screenshot());
        });

        [Fact]
        public void DisplaySwitchesChangeThePicture() => TestEditor.With(e =>
        {
            // Each switch set to false must change the picture, and true must restore it. Fill
            // fault is inverted because it starts off, so the false step turns it on.
            var plain = e.Screenshot();
            foreach (var show in new Action<bool>[] { e.ShowMesh, e.ShowMeshVertex, e.ShowIsopleth, e.ShowControlPoint, e.ShowFault, e.ShowBound, e.ShowOtherLines, v => e.EnableFillFault(!v) })
            {
                show(false);
                Assert.NotEqual(plain, e.Screenshot());
                show(true);
            }
            Assert.Equal(plain, e.Screenshot());
        });
    }
}
