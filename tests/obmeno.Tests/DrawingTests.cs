/*
 * Checks selection, picking and geometry helpers. Selection tests queue clicks with d.Click and
 * then call one Select or Pick method per click. Each call consumes the next queued point, and a
 * call with no click queued finds nothing. obmeno points and lines are kept apart from foreign
 * figures, which Foreign places on layers of their own. Intersection and side tests work on plain
 * point lists; the Koo import and hatch tests build figures directly in a document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using gtc.GEO;
using obmeno.Geo;
using obmeno.VD_Tools;
using VectorDraw.Actions;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using Xunit;
using static obmeno.Tests.Drawing;

namespace obmeno.Tests
{
    public class DrawingTests
    {
        // eine Figur, die nicht von obmeno stammt (z.B. aus einer eingelesenen Zeichnung)
        private static T Foreign<T>(Drawing d, string csLayer, Action<T> init) where T : vdFigure, new()
        {
            // The order matters: the figure is attached to the document, given document defaults,
            // put on its layer and customised by init, and only then added to the active layout's
            // entities.
            T clFigure = new T();
            // Attaching the document first gives setDocumentDefaults a document to take its
            // defaults from.
            clFigure.SetUnRegisterDocument(d.Doc);
            clFigure.setDocumentDefaults();
            // An existing layer is reused, so several foreign figures on "Fremd" share one layer
            // instead of creating duplicates.
            clFigure.Layer = d.Doc.Layers.FindName(csLayer) ?? d.Doc.Layers.Add(csLayer);
            init(clFigure);
            d.Doc.ActiveLayOut.Entities.AddItem(clFigure);
            return clFigure;
        }

        private static vdPolyline ForeignLine(Drawing d, params gPoint[] points)
        {
            return Foreign<vdPolyline>(d, "Fremd", f => { foreach (gPoint p in points) f.VertexList.Add(p); });
        }

        [Fact]
        public void Select_PointLineOrNothing()
        {
            using (Drawing d = new Drawing())
            {
                CL_obmenoPoint clPoint = d.MeasurePoint(100, 100, 1);
                d.MeasurePoint(103, 100, 1);   // später gemessen, 3 m daneben
                CL_obmenoLine clLine = d.DigitizeLine(P(0, 0), P(50, 0));
                ForeignLine(d, new gPoint(0, 200), new gPoint(50, 200));
                CL_obmenoPoint clFound;
                CL_obmenoLine clFoundLine;
                bool bPointSelected;
                vdHandle clHandle;

                // (100.4, 100.2) is about 0.45 m from clPoint and about 2.6 m from the second
                // point, so the nearer point is returned and highlighted.
                d.Click(100.4, 100.2);
                Assert.Same(clPoint.Attributes.m_VdHandle, d.Data.Select_Point(d.Doc, "Punkt", out clFound));
                Assert.Same(clPoint, clFound);
                Assert.True(d.Figure<vdInsert>(clPoint.Attributes.m_VdHandle).HighLight);
                d.Click(300, 300);
                Assert.Null(d.Data.Select_Point(d.Doc, "Punkt", out clFound));
                d.Click(25, 0);
                // Clicking a line while a point is wanted throws instead of returning null.
                Assert.Throws<Exception>(() => d.Data.Select_Point(d.Doc, "Punkt", out clFound));

                // A click 1 m beside the line still selects it.
                d.Click(25, 1);
                Assert.Same(clLine.Attributes.m_VdHandle, d.Data.Select_Line(d.Doc, "Linie", out clFoundLine));
                Assert.Same(clLine, clFoundLine);
                d.Click(25, 200);
                // The foreign line on layer Fremd is rejected with this message.
                Assert.Equal("Gewähltes Objekt nicht zulässig", Assert.Throws<Exception>(() => d.Data.Select_Line(d.Doc, "Linie", out clFoundLine)).Message);
                // No new click was queued after the rejected one, so this call finds nothing and
                // returns null.
                Assert.Null(d.Data.Select_Line(d.Doc, "Linie", out clFoundLine));

                d.Click(50, 0.5);   // auf der Markierung des gemessenen Linienpunktes
                // The line wins even there: bPointSelected stays false and the out handle is the
                // line's.
                Assert.True(d.Data.Select_PointOrLine(d.Doc, "", out clFound, out clFoundLine, out bPointSelected, out clHandle));
                Assert.Same(clLine, clFoundLine);
                Assert.Same(clLine.Attributes.m_VdHandle, clHandle);
                Assert.False(bPointSelected);
                d.Click(100, 100);
                // This overload returns the handle instead of a bool.
                Assert.Same(clPoint.Attributes.m_VdHandle, d.Data.Select_PointOrLine(d.Doc, "", out clFound, out clFoundLine, out bPointSelected));
                Assert.True(bPointSelected);
                d.Click(25, 200);
                // On a foreign figure the bool overload returns false, while the handle-returning
                // overload throws, as the next click shows.
                Assert.False(d.Data.Select_PointOrLine(d.Doc, "", out clFound, out clFoundLine, out bPointSelected, out clHandle));
                d.Click(25, 200);
                Assert.Throws<Exception>(() => d.Data.Select_PointOrLine(d.Doc, "", out clFound, out clFoundLine, out bPointSelected));
            }
        }

        [Fact]
        public void Select_PointOrLine_FixStakeOutAndForeignFigures()
        {
            using (Drawing d = new Drawing())
            {
                // Stake-out points are held outside d.Data and reach the selection only through
                // clFixAndStakeOut.
                CL_obmenoFixAndStakeOutPoints clFixAndStakeOut = new CL_obmenoFixAndStakeOutPoints();
                CL_obmenoPoint clStakeOut = d.PointManager.GetNew_obmenoPoint(P(10, 10), d.Gully, "", "");
                clFixAndStakeOut.StakeOutPoints.Add(clStakeOut);
                clFixAndStakeOut.StakeOutPoints.Draw(d.Doc, d.Symbols, App, Theme);
                vdPolyline clForeign = ForeignLine(d, new gPoint(0, 50), new gPoint(50, 50));
                CL_obmenoPoint clPoint;
                CL_obmenoLine clLine;
                bool bIsObmeno, bPointSelected, bPicked;
                Point3D clPoint3D;
                PolyLine3D clPolyline;

                d.Click(10, 10);
                // A stake-out point counts both as an obmeno point and as a point selection.
                Assert.Same(clStakeOut.Attributes.m_VdHandle, d.Data.Select_PointOrLine(d.Doc, "", clFixAndStakeOut, out clPoint, out clLine, out bIsObmeno, out bPointSelected, out clPoint3D, out clPolyline, out bPicked));
                Assert.Same(clStakeOut, clPoint);
                Assert.True(bIsObmeno && bPointSelected);

                d.Click(20, 50);
                // A foreign polyline comes back by its handle with bIsObmeno and bPointSelected
                // false. bPicked is true, and clPolyline holds its two vertices.
                Assert.Same(clForeign.Handle, d.Data.Select_PointOrLine(d.Doc, "", clFixAndStakeOut, out clPoint, out clLine, out bIsObmeno, out bPointSelected, out clPoint3D, out clPolyline, out bPicked));
                Assert.False(bIsObmeno || bPointSelected);
                Assert.True(bPicked);
                Assert.Equal(2, clPolyline.Count);

                d.Click(20, 80);
                // An empty spot gives null, and bPicked is false.
                Assert.Null(d.Data.Select_PointOrLine(d.Doc, "", clFixAndStakeOut, out clPoint, out clLine, out bIsObmeno, out bPointSelected, out clPoint3D, out clPolyline, out bPicked));
                Assert.False(bPicked);
            }
        }

        [Fact]
        public void Pick_PointPolylineAndMouse()
        {
            using (Drawing d = new Drawing())
            {
                // The foreign figures carry heights (3 on the insert, 1 and 2 on the polyline) so
                // the pick results can be checked for keeping z.
                vdInsert clInsert = Foreign<vdInsert>(d, "Fremd", f => f.InsertionPoint = new gPoint(30, 30, 3));
                vdPolyline clForeign = ForeignLine(d, new gPoint(0, 0, 1), new gPoint(10, 0, 2));
                vdHandle clHandle = null;
                Point3D clPoint;
                PolyLine3D clPolyline;
                bool bIsPoint;

                d.Click(1, 2);
                // PickPoint returns the clicked plan position with z = 0.
                Assert.Equal(new[] { 1.0, 2.0, 0.0 }, XYZ(CL_obmenoVDRAW.PickPoint(d.Doc)));
                // The only click has been consumed, so a second call returns null.
                Assert.Null(CL_obmenoVDRAW.PickPoint(d.Doc));

                d.Click(5, 0);
                // PickPolyLine returns the picked polyline's vertices with their heights 1 and 2,
                // sets the ref handle and highlights the figure.
                Assert.Equal(new[] { 1.0, 2.0 }, CL_obmenoVDRAW.PickPolyLine(d.Doc, ref clHandle).Select(p => p.Z));
                Assert.Same(clForeign.Handle, clHandle);
                Assert.True(clForeign.HighLight);

                d.Click(30, 31);
                // Passing the previous handle by ref lets this call clear that highlight while it
                // picks the insert at (30, 30), 1 m from the click.
                Assert.True(CL_obmenoVDRAW.PickPointOrPolyLine(d.Doc, ref clHandle, out clPoint, out clPolyline, out bIsPoint));
                Assert.False(clForeign.HighLight);
                Assert.Equal(new[] { 30.0, 30.0, 3.0 }, new[] { clPoint.X, clPoint.Y, clPoint.Z });
                // For a point pick the polyline output is null, and the insertion point keeps its
                // height of 3.
                Assert.Null(clPolyline);
                // With no click queued, PickDrawingItem reports Cancel and PickPointOrPolyLine
                // returns false.
                Assert.Equal(StatusCode.Cancel, CL_obmenoVDRAW.PickDrawingItem(d.Doc, ref clHandle, out clPoint, out bIsPoint));
                Assert.False(CL_obmenoVDRAW.PickPointOrPolyLine(d.Doc, ref clHandle, out clPoint, out clPolyline, out bIsPoint));

                // On the fresh document's default view, the mouse position (5, 7) maps to plan (5,
                // 7).
                gPoint clWorld = CL_obmenoVDRAW.MouseToPlan(5, 7, d.Doc);
                Assert.Equal(new[] { 5.0, 7.0 }, new[] { clWorld.x, clWorld.y });
            }
        }

        [Fact]
        public void Intersections_NearestToReference_HeightFromPolyline()
        {
            PolyLine3D clPoly = new PolyLine3D { P(0, 0, 0), P(10, 0, 10) };
            Point3D clCut;
            // The segment from (5, -5) to (5, 5) crosses clPoly halfway along at x = 5, so z is
            // interpolated to 5 between 0 and 10.
            Assert.True(CL_obmenoVDRAW.Schnittpunkt(P(5, -5), P(5, 5), P(5, -5), clPoly, out clCut));
            Assert.Equal(new[] { 5.0, 0.0, 5.0 }, XYZ(clCut));
            // At x = 20 the segment misses, because the polyline ends at x = 10.
            Assert.False(CL_obmenoVDRAW.Schnittpunkt(P(20, -5), P(20, 5), P(20, -5), clPoly, out clCut));

            PolyLine3D clZigZag = new PolyLine3D { P(2, -1, 0), P(2, 1, 2), P(8, 1, 2), P(8, -1, 4) };
            // clZigZag crosses y = 0 at x = 2 and at x = 8, and the reference (9, 0) picks x = 8.
            // Its z of 3 lies halfway between the zigzag's 2 and 4, not the 8 that clPoly would
            // give there.
            Assert.True(CL_obmenoVDRAW.Schnittpunkt(clPoly, clZigZag, P(9, 0), out clCut));
            Assert.Equal(new[] { 8.0, 0.0, 3.0 }, XYZ(clCut));
            // From (0, 0) the nearer cut at x = 2 wins, with z = 1 halfway between the zigzag's 0
            // and 2.
            Assert.True(CL_obmenoVDRAW.Schnittpunkt(clPoly, clZigZag, P(0, 0), out clCut));
            Assert.Equal(new[] { 2.0, 0.0, 1.0 }, XYZ(clCut));
            // A parallel polyline 5 m away has no intersection.
            Assert.False(CL_obmenoVDRAW.Schnittpunkt(clPoly, new PolyLine3D { P(0, 5), P(10, 5) }, P(0, 0), out clCut));

            PolyLine3D clShort = new PolyLine3D { P(0, 0), P(4, 0) };
            PolyLine3D clCross = new PolyLine3D { P(5, -5, 0), P(5, 5, 10) };
            // clShort ends 1 m short of clCross at x = 5, so the plain intersection fails.
            Assert.False(CL_obmenoVDRAW.Schnittpunkt(clShort, clCross, P(4, 0), out clCut));
            // Extending clShort by up to 2 m reaches x = 5. Its z of 5 lies halfway along clCross,
            // between 0 and 10.
            Assert.True(CL_obmenoVDRAW.SchnittpunktEX(clShort, clCross, P(4, 0), 2.0, out clCut));
            Assert.Equal(new[] { 5.0, 0.0, 5.0 }, XYZ(clCut));
            // An extension of 0.5 m cannot bridge the 1 m gap.
            Assert.False(CL_obmenoVDRAW.SchnittpunktEX(clShort, clCross, P(4, 0), 0.5, out clCut));
            // False is expected here, although clPoly itself reaches x = 5 and crosses clCross
            // within its own length.
            Assert.False(CL_obmenoVDRAW.SchnittpunktEX(clPoly, clCross, P(0, 0), 2.0, out clCut));
        }

        [Fact]
        public void SideOfPoly_LeftRight_TwoAndMorePoints()
        {
            bool bLinks;
            List<Point3D> liTwo = new List<Point3D> { P(0, 0), P(10, 0) };
            // Sides are judged in the direction of travel: walking from (0, 0) to (10, 0), the
            // point (5, 1) lies on the left.
            CL_obmenoVDRAW.GetSideOfPoly(P(5, 1), liTwo, out bLinks);
            Assert.True(bLinks);
            CL_obmenoVDRAW.GetSideOfPoly(P(5, -1), liTwo, out bLinks);
            Assert.False(bLinks);

            List<Point3D> liMore = new List<Point3D> { P(0, 0), P(10, 0), P(20, 10), P(30, 10) };
            // (12, 6) lies left of the rising segment from (10, 0) to (20, 10): the cross product
            // is 10·6 − 10·2 = 40 > 0.
            CL_obmenoVDRAW.GetSideOfPoly(P(12, 6), liMore, out bLinks);
            Assert.True(bLinks);
            // (25, 5) lies 5 m below the last segment, which runs in +x, so it is on the right.
            CL_obmenoVDRAW.GetSideOfPoly(P(25, 5), liMore, out bLinks);
            Assert.False(bLinks);
        }

        [Fact]
        public void KooImport_InsertsSymbols_ReportsErrors()
        {
            using (Drawing d = new Drawing())
            {
                string csKoo = Path.Combine(d.Dir, "punkte.koo");
                // Fields are separated by a space in the first line and by a tab and semicolons in
                // the second, and the second line has no symbol code.
                File.WriteAllText(csKoo, "1 4500001.5 5400002.25 101 Gully\n2\t4500003;5400004;102\n");
                Assert.Equal(obmenoResult.Success, CL_obmenoVDRAW.LoadKooFileIntoDrawing(d.Doc, csKoo, false, d.Symbols));
                List<vdInsert> liInserts = d.Doc.ActiveLayOut.Entities.OfType<vdInsert>().ToList();
                // Each insert lands on a layer named after its symbol code. The line without a
                // code falls back to the default symbol's layer.
                Assert.Equal(new[] { "OBMENO_PointsGully", "OBMENO_PointsDefault" }, liInserts.Select(i => i.Layer.Name));
                // The insertion point carries the height 101, and the insert is scaled to 0.5.
                Assert.Equal(new[] { 4500001.5, 5400002.25, 101, 0.5 }, new[] { liInserts[0].InsertionPoint.x, liInserts[0].InsertionPoint.y, liInserts[0].InsertionPoint.z, liInserts[0].Scale });

                File.WriteAllText(csKoo, "3 10,5 20,25 3,5 Gully\n");
                // With the flag set, decimal commas such as 10,5 are read as 10.5.
                Assert.Equal(obmenoResult.Success, CL_obmenoVDRAW.LoadKooFileIntoDrawing(d.Doc, csKoo, true, d.Symbols));
                gPoint clInserted = d.Doc.ActiveLayOut.Entities.OfType<vdInsert>().Last().InsertionPoint;
                Assert.Equal(new[] { 10.5, 20.25, 3.5 }, new[] { clInserted.x, clInserted.y, clInserted.z });

                // An empty symbol collection gives SymbolTableEmpty even though the file exists.
                Assert.Equal(obmenoResult.SymbolTableEmpty, CL_obmenoVDRAW.LoadKooFileIntoDrawing(d.Doc, csKoo, false, new CL_obmenoPointSymbolCollection()));
                Assert.Equal(obmenoResult.FileNotFound, CL_obmenoVDRAW.LoadKooFileIntoDrawing(d.Doc, csKoo + ".fehlt", false, d.Symbols));
                // The second line has only three fields, one fewer than the first.
                File.WriteAllText(csKoo, "1 4500001.5 5400002.25 101\n4 1 2\n");
                Assert.Equal(obmenoResult.ErrorFileFormat, CL_obmenoVDRAW.LoadKooFileIntoDrawing(d.Doc, csKoo, false, d.Symbols));
                File.Delete(d.Symbols.FullFilenameDefault);
                // The content is unchanged, but with the default symbol file gone the result is
                // PointSymbolNotFound rather than ErrorFileFormat. The first line has no code and
                // needs that symbol.
                Assert.Equal(obmenoResult.PointSymbolNotFound, CL_obmenoVDRAW.LoadKooFileIntoDrawing(d.Doc, csKoo, false, d.Symbols));
            }
        }

        [Fact]
        public void Hatches_VisibilityAndDelete_OnEveryLayer_OnlyHatches()
        {
            using (Drawing d = new Drawing())
            {
                vdPolyhatch clHatchA = Foreign<vdPolyhatch>(d, "A", f => { });
                vdPolyhatch clHatchB = Foreign<vdPolyhatch>(d, "B", f => { });
                vdPolyline clLine = ForeignLine(d, new gPoint(0, 0), new gPoint(1, 1));

                // Hatches on both layers are hidden, while the polyline stays visible.
                CL_obmenoVDRAW.SetVisibilityOfAllHatches(d.Doc, false);
                Assert.Equal(new[] { vdFigure.VisibilityEnum.Invisible, vdFigure.VisibilityEnum.Invisible, vdFigure.VisibilityEnum.Visible },
                             new vdFigure[] { clHatchA, clHatchB, clLine }.Select(f => f.visibility).ToArray());
                CL_obmenoVDRAW.SetVisibilityOfAllHatches(d.Doc, true);
                Assert.Equal(vdFigure.VisibilityEnum.Visible, clHatchB.visibility);

                // Only the two hatches are marked deleted; the polyline is left untouched.
                CL_obmenoVDRAW.DeleteAllHatches(d.Doc);
                Assert.Equal(new[] { true, true, false }, new vdFigure[] { clHatchA, clHatchB, clLine }.Select(f => f.Deleted).ToArray());
            }
        }
    }
}
