/*
 * Exercises the facies mode, where the grid opened from facies.txt holds whole-number codes
 * instead of depths. Each test drives the control with simulated clicks and drags at world
 * coordinates. It then reads codes back through the Z pick and checks undo steps, status events,
 * screen pixels and the code list.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;

namespace MeshProcess.Tests
{
    public class FaciesTests
    {
        /// <summary>
        /// Editor type 1 is passed through With to OpenDraw, which opens the drawing in facies mode
        /// rather than the default type 0.
        /// </summary>
        static void WithFacies(Action<TestEditor> test) => TestEditor.With(test, "facies.txt", 1);

        [Fact]
        public void FaciesBrushesPaintFeatherEraseSmoothAndFill() => WithFacies(e =>
        {
            // With picking on, a click copies the code under the cursor into FaciesValueType; here
            // the code at (100,70) is 3.
            e.BrushGetColorState(true);
            e.ClickAt(100, 70);
            Assert.Equal(3, e.FaciesValueType);
            // The circle brush paints the current code, 3, at a single click and along the drag
            // from (20,80) to (40,80), while (0,0) keeps its code 1.
            e.BrushSetCircleZ(true);
            e.ClickAt(20, 40);
            e.Down(e.At(20, 80));
            e.MoveTo(e.At(40, 80));
            e.Up(e.At(40, 80));
            Assert.Equal(new[] { 3.0, 3, 1 }, new[] { e.Z(20, 40), e.Z(40, 80), e.Z(0, 0) });

            // The feathered brush blends the code, so the node at (60,20) must land strictly
            // between whole codes 1 and 2.
            e.FeatherBrush(true);
            e.ClickAt(60, 20);
            Assert.InRange(e.Z(60, 20), 1.01, 1.99);

            // A radius of 5 applies to both the erase and the smooth that follow; erasing sets the
            // node to 0, and smoothing the same node then gives 2.
            e.KedEditorParameter.OperatorRadius = 5;
            e.BrushEraseCircle(true);
            e.ClickAt(100, 20);
            Assert.Equal(0, e.Z(100, 20));
            e.BrushSmoothCircle(true);
            e.ClickAt(100, 20);
            Assert.Equal(2, e.Z(100, 20));

            // With code 4, the magic wand click at (100,70) recodes (150,90) and (60,50) to 4,
            // while (100,40) keeps 2.
            e.FaciesValueType = 4;
            e.FaciesMagicWand(true);
            e.ClickAt(100, 70);
            Assert.Equal(new[] { 4.0, 4, 2 }, new[] { e.Z(150, 90), e.Z(60, 50), e.Z(100, 40) });

            // Six undos match the six edits: circle click, drag, feather, erase, smooth and wand.
            // CanUndo being false afterwards shows that each edit is exactly one step and that
            // picking adds none.
            for (int n = 0; n < 6; n++)
                e.Undo();
            Assert.False(e.CanUndo());
            Assert.Equal(new[] { 1.0, 2, 3 }, new[] { e.Z(20, 40), e.Z(60, 20), e.Z(150, 90) });
        });

        /// <summary>
        /// Picking must fire StatusValueChanged only once across both clicks. Once picking is
        /// switched off and no tool is active, a drag must leave the codes alone, add no undo step
        /// and keep the drawing marked saved.
        /// </summary>
        [Fact]
        public void PickReportsOnceAndReleaseWithoutAToolDoesNothing() => WithFacies(e =>
        {
            int events = 0;
            e.StatusValueChanged += (s, v) => events++;
            e.BrushGetColorState(true);
            e.ClickAt(100, 70);
            e.ClickAt(110, 80);
            Assert.Equal(1, events);

            e.BrushGetColorState(false);
            e.Down(e.At(20, 20));
            e.MoveTo(e.At(100, 20));
            e.Up(e.At(100, 20));
            Assert.Equal(new[] { 1.0, 2 }, new[] { e.Z(20, 20), e.Z(100, 20) });
            Assert.False(e.CanUndo());
            Assert.True(e.IsSaved);
        });

        [Fact]
        public void PolygonSetsAndSmoothsCodesInsideIt() => WithFacies(e =>
        {
            // The four clicks outline the rectangle from 85 to 125 in x and 15 to 35 in y.
            e.FaciesEnableDrawPolygon(true);
            foreach (var c in new[] { new[] { 85, 15 }, new[] { 125, 15 }, new[] { 125, 35 }, new[] { 85, 35 } })
                e.ClickAt(c[0], c[1]);
            e.FaciesValueType = 5;
            // The lasso sets code 5 only inside the outline, so (100,40), which lies below it,
            // keeps 2.
            e.FaciesPolygonLassoZ();
            Assert.Equal(new[] { 5.0, 5, 2 }, new[] { e.Z(90, 20), e.Z(100, 20), e.Z(100, 40) });
            // Smoothing inside the outline returns the edge node (90,20) to 2 but leaves (100,20)
            // at 5; smoothing the full image then brings (100,20) to 2 as well.
            e.FaciesPolygonLassoSmooth();
            Assert.Equal(new[] { 2.0, 5 }, new[] { e.Z(90, 20), e.Z(100, 20) });
            e.FaciesFullImageSmooth();
            Assert.Equal(2, e.Z(100, 20));
        });

        [Fact]
        public void ColoursPerCodeAndTheListOfCodes() => WithFacies(e =>
        {
            // Each pixel takes 4 bytes. Magenta has equal red and blue, so checking bytes 0 and 2
            // for 255 and byte 1 for 0 works whether the order is BGRA or RGBA.
            Func<byte[], bool> hasMagenta = p => Enumerable.Range(0, p.Length / 4).Any(k => p[4 * k] == 255 && p[4 * k + 1] == 0 && p[4 * k + 2] == 255);
            Assert.False(hasMagenta(e.Screenshot()));
            // Recolouring code 2 must be readable back through GetColorByZ and visible on screen,
            // while codes 1 and 3 keep different colours.
            e.SetColorByZ(2, 255, 0, 255);
            int r = 0, g = 0, b = 0, r1 = 0, g1 = 0, b1 = 0;
            e.GetColorByZ(2, ref r, ref g, ref b);
            Assert.Equal(new[] { 255, 0, 255 }, new[] { r, g, b });
            Assert.True(hasMagenta(e.Screenshot()));
            e.GetColorByZ(1, ref r1, ref g1, ref b1);
            e.GetColorByZ(3, ref r, ref g, ref b);
            Assert.NotEqual(new[] { r1, g1, b1 }, new[] { r, g, b });

            int count = 0;
            // GetFaciesList returns unmanaged memory and sets count by ref; count ints are copied
            // out and must be the codes 1, 2, 3 in ascending order.
            var list = e.GetFaciesList(ref count);
            var codes = new int[count];
            Marshal.Copy(list, codes, 0, count);
            Assert.Equal(new[] { 1, 2, 3 }, codes);
        });
    }
}
