/*
 * Checks digitizing and editing lines through the fixture's LineManager and the line objects it
 * returns. A digitizing session runs StartLine or StartArc, then one Add call per point, then an
 * End, Close or Cancel call, and the live figure can be reached through m_vdHndlDigiPolyLine.
 * Edits on a finished line are checked on its Polyline and on its drawn vdPolyline. Descriptions
 * hold the length in metres and, for areas, the size in square metres, so most expected numbers
 * are perimeters and areas of the small shapes used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using gtc.DGM;
using gtc.GEO;
using gtc.VDRAW;
using obmeno.Geo;
using obmeno.VD_Tools;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using Xunit;
using static obmeno.Tests.Drawing;

namespace obmeno.Tests
{
    public class LineTests
    {
        /// <summary>
        /// Flattens points into x, y pairs rounded to six decimals, so the expected arrays list the
        /// coordinates pairwise.
        /// </summary>
        private static double[] XY(IEnumerable<Point3D> points) { return points.SelectMany(p => new[] { Math.Round(p.X, 6), Math.Round(p.Y, 6) }).ToArray(); }
        private static double[] XY(vdPolyline clPline) { return XY(clPline.VertexList.Select(v => P(v.x, v.y))); }
        /// <summary>
        /// Formats with two decimals in the current culture; the descriptions asserted below are
        /// expected in the same format.
        /// </summary>
        private static string Meter(double d) { return d.ToString("F2"); }

        [Fact]
        public void DigitizeLine_AppendInsertRemove_CloseAsArea_End()
        {
            using (Drawing d = new Drawing())
            {
                d.LineManager.DescriptionText = "Platz";
                CL_obmenoLine clLine = d.LineManager.StartLine(d.Doc, d.LineSymbol);
                // Before any point is added there is nothing to remove, so the result is null.
                Assert.Null(d.LineManager.RemoveLastPointOfLine());
                foreach (Point3D clPoint in new[] { P(0, 0), P(10, 0), P(10, 10) })
                    d.LineManager.AddPointToLine(clPoint, true, d.Gully, "", "", App, Theme);
                // With false the point goes to the start, so (0, 10) comes first in the figure.
                d.LineManager.AddPointToLine(P(0, 10), false, d.Gully, "", "", App, Theme);
                d.LineManager.AddPointToLine(P(20, 20), true, d.Gully, "", "", App, Theme);

                vdPolyline clPline = d.Figure<vdPolyline>(d.LineManager.m_vdHndlDigiPolyLine);
                Assert.Equal(new double[] { 0, 10, 0, 0, 10, 0, 10, 10, 20, 20 }, XY(clPline));
                Assert.Equal(XY(clPline), XY(clLine.Polyline));
                Assert.Equal("OBMENO_Lines", clPline.Layer.Name);

                // The removed vertex is (20, 20), yet the point returned is (10, 10), the vertex
                // that is now last.
                Assert.Equal(new double[] { 10, 10 }, XY(new[] { d.LineManager.RemoveLastPointOfLine() }));
                Assert.Equal(new double[] { 0, 10, 0, 0, 10, 0, 10, 10 }, XY(clPline));
                // The control points shrink to four, matching the vertices that remain.
                Assert.Equal(4, clLine.ControlPoints.PointEntries.Count);

                // Closing as an area gives the 10 x 10 square a perimeter of 40 and an area of 100
                // in the description.
                d.LineManager.CloseLineAsArea();
                Assert.Equal(VdConstPlineFlag.Closed, clPline.Flag);
                Assert.Equal(VdConstFill.VdFillModeSolid, clPline.HatchProperties.FillMode);
                Assert.Equal("Platz " + Meter(40) + "m " + Meter(100) + "m²", clLine.Attributes.Description);

                // EndLine hands back the same line object and keeps the digitizing polyline as its
                // figure.
                Assert.Same(clLine, d.LineManager.EndLine(new CL_gtcXData(App, Theme, (int)eOBMENO_XDataID.Line)));
                Assert.Same(clPline, d.Figure<vdPolyline>(clLine.Attributes.VdrawHandle));
                Assert.True(d.Data.Check_XData_Line(clPline, App));
                Assert.Equal("Platz " + Meter(40) + "m " + Meter(100) + "m²", clLine.Attributes.Description);
            }
        }

        [Fact]
        public void DigitizeLine_CloseLine_Cancel_ErasesFigures()
        {
            using (Drawing d = new Drawing())
            {
                // An explicit Layername overrides the symbol's layer OBMENO_Lines.
                d.LineManager.Layername = "Handlayer";
                CL_obmenoLine clLine = d.LineManager.StartLine(d.Doc, d.LineSymbol);
                foreach (Point3D clPoint in new[] { P(0, 0), P(3, 0), P(3, 4) })
                    d.LineManager.AddPointToLine(clPoint, true, d.Gully, "", "", App, Theme);
                d.LineManager.CloseLine();
                Assert.True(clLine.Attributes.Closed);
                // The 3-4-5 triangle has a perimeter of 3 + 4 + 5 = 12. With no DescriptionText
                // set, the description starts with a space.
                Assert.Equal(" " + Meter(12) + "m", clLine.Attributes.Description);

                vdPolyline clPline = d.Figure<vdPolyline>(d.LineManager.m_vdHndlDigiPolyLine);
                Assert.Equal("Handlayer", clPline.Layer.Name);
                // Each control point is drawn as a circle marker, one per added point.
                List<vdCircle> liSpheres = clLine.ControlPoints.PointEntries.Values.Select(p => d.Figure<vdCircle>(p.Attributes.m_VdHandle)).ToList();
                Assert.Equal(3, liSpheres.Count);
                // Cancelling deletes the polyline and all three markers.
                d.LineManager.CancelLine();
                Assert.True(clPline.Deleted);
                Assert.All(liSpheres, s => Assert.True(s.Deleted));
            }
        }

        [Fact]
        public void Arc_ThroughPointsOnCircle_EndsAsPolylineOnCircle()
        {
            using (Drawing d = new Drawing())
            {
                Point3D clCenter = P(100, 200);
                // Three points at 0°, 40° and 90° on a circle of radius 10 around (100, 200).
                Point3D[] liOnCircle = new[] { 0.0, 40.0, 90.0 }.Select(a => P(100 + 10 * Math.Cos(a * Math.PI / 180), 200 + 10 * Math.Sin(a * Math.PI / 180))).ToArray();
                d.LineManager.Layername = "Handlayer";
                d.LineManager.StartArc(d.Doc, d.LineSymbol, "", "");
                foreach (Point3D clPoint in liOnCircle) d.LineManager.AddPointToArc(clPoint, d.Gully, "", "");

                vdArc clArc = d.Doc.ActiveLayOut.Entities.OfType<vdArc>().Single();
                // The preview arc is fitted through the three points, giving centre (100, 200) and
                // radius 10.
                Assert.Equal(new double[] { 100, 200, 10 }, new[] { clArc.Center.x, clArc.Center.y, clArc.Radius }.Select(v => Math.Round(v, 6)));

                // Ending replaces the arc with a polyline that runs from the first to the last
                // given point, with each vertex on the circle.
                CL_obmenoLine clLine = d.LineManager.EndArc(App, Theme);
                Assert.True(clArc.Deleted);
                Assert.Equal(XY(new[] { liOnCircle[0] }), XY(clLine.Polyline.Take(1)));
                Assert.Equal(XY(new[] { liOnCircle[2] }), XY(clLine.Polyline.Skip(clLine.Polyline.Count - 1)));
                Assert.All(clLine.Polyline, p => Assert.Equal(10.0, p.Distance2D(clCenter), 6));
                Assert.Equal(XY(clLine.Polyline), XY(d.Figure<vdPolyline>(clLine.Attributes.m_VdHandle)));
                Assert.Equal("Handlayer", d.Figure<vdPolyline>(clLine.Attributes.m_VdHandle).Layer.Name);
                // The three given points are kept as control points.
                Assert.Equal(3, clLine.ControlPoints.PointEntries.Count);
            }
        }

        [Fact]
        public void Arc_FewerThanThreePointsGivesNull_CancelErasesArc()
        {
            using (Drawing d = new Drawing())
            {
                d.LineManager.StartArc(d.Doc, d.LineSymbol, "", "");
                d.LineManager.AddPointToArc(P(0, 0), d.Gully, "", "");
                d.LineManager.AddPointToArc(P(1, 1), d.Gully, "", "");
                // Two points do not fix a circle, so EndArc returns null.
                Assert.Null(d.LineManager.EndArc(App, Theme));

                d.LineManager.StartArc(d.Doc, d.LineSymbol, "", "");
                foreach (Point3D clPoint in new[] { P(1, 0), P(0, 1), P(-1, 0) }) d.LineManager.AddPointToArc(clPoint, d.Gully, "", "");
                vdArc clArc = d.Doc.ActiveLayOut.Entities.OfType<vdArc>().Single();
                // CancelArc deletes the preview arc.
                d.LineManager.CancelArc();
                Assert.True(clArc.Deleted);
            }
        }

        [Fact]
        public void EditLine_UpdateRemoveReverseCloseArea()
        {
            using (Drawing d = new Drawing())
            {
                d.LineManager.DescriptionText = "Zaun Nord";
                CL_obmenoLine clLine = d.DigitizeLine(P(0, 0), P(10, 0), P(10, 10), P(0, 10));
                vdPolyline clPline = d.Figure<vdPolyline>(clLine.Attributes.m_VdHandle);

                // Index 2 is the third vertex, (10, 10); its control point now holds (12, 12, 1).
                clLine.UpdatePoint(P(12, 12, 1), 2);
                Assert.Contains(clLine.ControlPoints.PointEntries.Values, p => p.obmenoPoint.Equals(P(12, 12, 1)));
                // Removing index 2 leaves a triangle with an open length of 10 + √200 ≈ 24.14.
                clLine.RemovePoint(2, d.Doc);
                Assert.Equal(new double[] { 0, 0, 10, 0, 0, 10 }, XY(clLine.Polyline));
                Assert.Equal(3, clLine.ControlPoints.PointEntries.Count);
                Assert.Equal("Zaun Nord " + Meter(10 + Math.Sqrt(200)) + "m", clLine.Attributes.Description);

                // The line's Polyline is reversed. The drawn figure checked next still lists four
                // vertices including (10, 10), in reversed order.
                clLine.Reverse(d.Doc);
                Assert.Equal(new double[] { 0, 10, 10, 0, 0, 0 }, XY(clLine.Polyline));
                Assert.Equal(new double[] { 0, 10, 10, 10, 10, 0, 0, 0 }, XY(clPline));

                // Closing adds the 10 m edge from (0, 0) back to (0, 10).
                clLine.LineClose(d.Doc, true);
                Assert.True(clLine.Attributes.Closed && clLine.Polyline.Closed);
                Assert.Equal(VdConstPlineFlag.Closed, clPline.Flag);
                Assert.Equal("Zaun Nord " + Meter(20 + Math.Sqrt(200)) + "m", clLine.Attributes.Description);
                clLine.LineClose(d.Doc, false);
                Assert.Equal(VdConstPlineFlag.Open, clPline.Flag);
                Assert.Equal("Zaun Nord " + Meter(10 + Math.Sqrt(200)) + "m", clLine.Attributes.Description);

                // As an area, the triangle (0, 10), (10, 0), (0, 0) measures 10 · 10 / 2 = 50 m²
                // and is colour-filled.
                clLine.ChangeToArea(d.Doc);
                Assert.True(clLine.Attributes.IsArea);
                Assert.Equal(VdConstFill.VdFillModeColor, clPline.HatchProperties.FillMode);
                Assert.EndsWith(" " + Meter(50) + "m²", clLine.Attributes.Description);
                // While the line is an area, LineClose(false) leaves the figure closed.
                clLine.LineClose(d.Doc, false);
                Assert.Equal(VdConstPlineFlag.Closed, clPline.Flag);
                // Turning the area off removes the hatch. The length stays the closed one, 20 +
                // √200, because the line is still closed.
                clLine.TurnOffArea(d.Doc);
                Assert.False(clLine.Attributes.IsArea);
                Assert.Null(clPline.HatchProperties);
                Assert.Equal("Zaun Nord " + Meter(20 + Math.Sqrt(200)) + "m", clLine.Attributes.Description);

                clLine.Update_Z_Value(4);
                // Every vertex and every control point now has z = 4.
                Assert.All(clLine.Polyline.Concat(clLine.ControlPoints.PointEntries.Values.Select(p => p.obmenoPoint)), p => Assert.Equal(4.0, p.Z));

                // Draw drops a null entry under key 99 and leaves the real line drawn.
                d.Data.Lines.SetValue(99, null);
                d.Data.Lines.Draw(d.Doc, App, Theme);
                Assert.Null(d.Data.Lines.GetValue(99));
                Assert.False(d.Figure<vdPolyline>(clLine.Attributes.m_VdHandle).Deleted);
            }
        }

        [Fact]
        public void Area3D_OfConcaveArea_IsTrueArea()
        {
            CL_obmenoLine clLine = new CL_obmenoLine();
            foreach (Point3D clPoint in new[] { P(0, 0), P(20, 0), P(20, 10), P(10, 10), P(10, 20), P(0, 20) }) clLine.Polyline.Add(clPoint);
            // The line is not marked as an area yet, so the result is 0.
            Assert.Equal(0.0, clLine.Area3D(new CL_gtcDGM_App()));
            clLine.Attributes.IsArea = true;
            // The L shape measures 400 − 100 = 300 m². Its convex hull would give 350, so the
            // concave corner is respected.
            Assert.Equal(300.0, clLine.Area3D(new CL_gtcDGM_App()), 6);
        }

        [Fact]
        public void MeasuredEndPoint_LengthensPastEnd_ShortensWithin()
        {
            using (Drawing d = new Drawing())
            {
                CL_obmenoLine clLine = d.DigitizeLine(P(0, 0), P(10, 0), P(20, 0), P(30, 0));
                // (40, 1) lies past the end, so it is appended.
                d.LineManager.AddMeasuredStartOrEndPointToLine(d.Doc, clLine, P(40, 1), false, d.Gully, "", "", App, Theme);
                Assert.Equal(new double[] { 0, 0, 10, 0, 20, 0, 30, 0, 40, 1 }, XY(clLine.Polyline));
                // (-5, 0) lies before the start, so it is put first.
                d.LineManager.AddMeasuredStartOrEndPointToLine(d.Doc, clLine, P(-5, 0), false, d.Gully, "", "", App, Theme);
                Assert.Equal(new double[] { -5, 0, 0, 0, 10, 0, 20, 0, 30, 0, 40, 1 }, XY(clLine.Polyline));

                // (15, 1) falls within the line. With the flag false it replaces the start part,
                // dropping (-5, 0), (0, 0) and (10, 0), so the line now begins at 15.
                d.LineManager.AddMeasuredStartOrEndPointToLine(d.Doc, clLine, P(15, 1), false, d.Gully, "", "", App, Theme);
                Assert.Equal(new double[] { 15, 1, 20, 0, 30, 0, 40, 1 }, XY(clLine.Polyline));
                // With the flag true, (35, -1) replaces the end part instead and drops (40, 1).
                d.LineManager.AddMeasuredStartOrEndPointToLine(d.Doc, clLine, P(35, -1), true, d.Gully, "", "", App, Theme);
                Assert.Equal(new double[] { 15, 1, 20, 0, 30, 0, 35, -1 }, XY(clLine.Polyline));
                // The drawn figure follows every one of these changes.
                Assert.Equal(XY(clLine.Polyline), XY(d.Figure<vdPolyline>(clLine.Attributes.m_VdHandle)));
            }
        }

        [Fact]
        public void AppendToLine_StartsAtNearestEnd()
        {
            using (Drawing d = new Drawing())
            {
                CL_obmenoLine clLine = d.DigitizeLine(P(0, 0), P(10, 0), P(20, 0));
                // (1, 1) is nearest the start (0, 0). The line is reversed so that this end comes
                // last, and (0, 0) is returned as the point to continue from.
                Point3D clLast = d.LineManager.StartAppendToLine(d.Doc, clLine, d.LineSymbol, P(1, 1));
                Assert.Equal(new double[] { 0, 0 }, XY(new[] { clLast }));
                Assert.Equal(new double[] { 20, 0, 10, 0, 0, 0 }, XY(clLine.Polyline));

                // The new point is appended after (0, 0), extending the reversed line.
                d.LineManager.AddPointToLine(P(-10, 0), true, d.Gully, "", "", App, Theme);
                Assert.Same(clLine, d.LineManager.EndAppendToLine(new CL_gtcXData(App, Theme, (int)eOBMENO_XDataID.Line)));
                vdPolyline clPline = d.Figure<vdPolyline>(clLine.Attributes.m_VdHandle);
                Assert.Equal(new double[] { 20, 0, 10, 0, 0, 0, -10, 0 }, XY(clPline));
                Assert.True(d.Data.Check_XData_Line(clPline, App));
            }
        }

        [Fact]
        public void Offset_BothSidesCarryXData_Copy()
        {
            using (Drawing d = new Drawing())
            {
                CL_obmenoLine clLine = d.DigitizeLine(P(0, 0, 1), P(10, 0, 2), P(10, 10, 3));
                CL_gtcPolyOffsetParameter clParameter = new CL_gtcPolyOffsetParameter { m_clPoly = clLine.Polyline, m_dAbstand = 2, m_bDoLinksVomPolygon = true };
                d.LineManager.Layername = "Handlayer";
                CL_obmenoLine clOffset = d.LineManager.CreatePoly3DOffset(d.Doc, d.LineSymbol, clParameter, App, Theme);
                // Left of the +x leg is y = 2 and left of the +y leg is x = 8, so the two offset
                // legs meet at (8, 2).
                Assert.Equal(new double[] { 0, 2, 8, 2, 8, 10 }, XY(clOffset.Polyline));
                // Each vertex keeps its height from the source line.
                Assert.Equal(new[] { 1.0, 2.0, 3.0 }, clOffset.Polyline.Select(p => p.Z));
                vdPolyline clPline = d.Figure<vdPolyline>(clOffset.Attributes.m_VdHandle);
                Assert.Equal("Handlayer", clPline.Layer.Name);
                Assert.Equal(1, clPline.PenColor.ColorIndex);
                Assert.True(d.Data.Check_XData(clPline, eOBMENO_XDataID.LineCalculated, App));

                PolyLine3D clOther;
                CL_gtcXData clXData = new CL_gtcXData(App, Theme, (int)eOBMENO_XDataID.FixLine);
                // The other side lies at -2, giving y = -2 and x = 12, and carries the FixLine
                // XData passed in.
                vdPolyline clOtherSide = d.Figure<vdPolyline>(CL_obmenoVDRAW.ChangeSidePoly3DOffset(d.Doc, clParameter, out clOther, clXData));
                Assert.Equal(new double[] { 0, -2, 12, -2, 12, 10 }, XY(clOther));
                Assert.True(d.Data.Check_XData(clOtherSide, eOBMENO_XDataID.FixLine, App));
                PolyLine3D clBack;
                // Offsetting the other side 2 m to its own left leads exactly back to the source
                // line.
                Assert.NotNull(CL_obmenoVDRAW.CreatePoly3DOffset(d.Doc, new CL_gtcPolyOffsetParameter { m_clPoly = clOther, m_dAbstand = 2, m_bDoLinksVomPolygon = true }, out clBack));
                Assert.Equal(XY(clLine.Polyline), XY(clBack));

                // The copy has the same vertices on layer Kopie with colour index 3.
                vdPolyline clCopy = d.Figure<vdPolyline>(CL_obmenoVDRAW.CopyPoly3D(d.Doc, clLine.Attributes.m_VdHandle, "Kopie", 0.5, 3));
                Assert.Equal(XY(clLine.Polyline), XY(clCopy));
                Assert.Equal("Kopie", clCopy.Layer.Name);
                Assert.Equal(3, clCopy.PenColor.ColorIndex);
                // A null handle gives null instead of a copy.
                Assert.Null(CL_obmenoVDRAW.CopyPoly3D(d.Doc, (vdHandle)null, "Kopie", 0.5, 3));
            }
        }

        [Fact]
        public void JoinPolylines_AtNearestEnds_KeepsMeasuredPoints()
        {
            using (Drawing d = new Drawing())
            {
                CL_obmenoLine clLine1 = d.DigitizeLine(P(0, 0), P(10, 0));
                CL_obmenoLine clLine2 = d.DigitizeLine(P(20, 0), P(12, 0));
                // The nearest ends are (10, 0) and (12, 0), so clLine2 is reversed and appended
                // after clLine1. The 2 m gap counts towards the length of 20.
                CL_obmenoLine clJoined = d.LineManager.JoinPolylines(d.Doc, d.LineSymbol, clLine1, clLine2, App, Theme);
                Assert.Equal(new double[] { 0, 0, 10, 0, 12, 0, 20, 0 }, XY(clJoined.Polyline));
                // All four measured points stay control points of the joined line.
                Assert.Equal(4, clJoined.ControlPoints.PointEntries.Count);
                Assert.Equal(" " + Meter(20) + "m", clJoined.Attributes.Description);
                Assert.True(d.Data.Check_XData(d.Figure<vdPolyline>(clJoined.Attributes.m_VdHandle), eOBMENO_XDataID.LineCalculated, App));

                CL_obmenoLine clLine3 = d.DigitizeLine(P(-3, 0), P(-20, 0));
                // Against clLine3 the nearest ends are both starts, (0, 0) and (-3, 0), so clLine1
                // is reversed and clLine3 is appended.
                Assert.Equal(new double[] { 10, 0, 0, 0, -3, 0, -20, 0 }, XY(d.LineManager.JoinPolylines(d.Doc, d.LineSymbol, clLine1, clLine3, App, Theme).Polyline));
            }
        }
    }
}
