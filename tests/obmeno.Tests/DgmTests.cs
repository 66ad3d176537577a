/*
 * Runs the DGM workflow from start to finish on one Drawing fixture. Measured points and a
 * digitized line join a model when its key is added to their KeysOfDedicatedDgms. The model's head
 * point is then drawn, its file is written and rewritten, and finally the model is removed. The
 * asserts build on one another: a second, smaller model shares clPoint1 with the first, so the
 * removal checks depend on both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using gtc.DGM;
using obmeno.Geo;
using VectorDraw.Professional.vdFigures;
using Xunit;
using static obmeno.Tests.Drawing;

namespace obmeno.Tests
{
    public class DgmTests
    {
        [Fact]
        public void Dgm_PointsAndBreakLine_DrawCreateRemove()
        {
            using (Drawing d = new Drawing())
            {
                int nKey = d.Data.AddDGM();
                CL_obmenoPoint clPoint1 = d.MeasurePoint(10, -1, 0);
                CL_obmenoPoint clPoint2 = d.MeasurePoint(10, 1, 2);
                CL_obmenoPoint clOther = d.MeasurePoint(50, 50, 0);
                CL_obmenoLine clLine = d.DigitizeLine(P(0, 0, 5), P(20, 0, 5));
                clPoint1.KeysOfDedicatedDgms.Add(nKey);
                clPoint2.KeysOfDedicatedDgms.Add(nKey);
                clLine.KeysOfDedicatedDgms.Add(nKey);

                // Four points are counted: the two measured points and both vertices of the line.
                // clOther has no key yet.
                Assert.Equal(4, d.Data.CountDgmPoints(nKey));
                gtc.GEO.Point3D clMid = d.Data.MidPointDgm(nKey);
                // (10, 0, 3) is the mean of those four points, e.g. z = (0 + 2 + 5 + 5) / 4 = 3. A
                // bounding-box centre would give z = 2.5 instead.
                Assert.Equal(new[] { 10.0, 0.0, 3.0 }, new[] { clMid.X, clMid.Y, clMid.Z });

                d.Data.DrawCloseAndSaveDGM(nKey, "Gelaende.dgm", d.Doc, d.Symbols, App, Theme);
                CL_obmenoDgm clDgm = d.Data.DGMs.GetValue(nKey);
                vdInsert clHead = d.Figure<vdInsert>(clDgm.Attributes.m_VdHandle);
                // The head point insert sits at the mid point's x and y.
                Assert.Equal(new[] { 10.0, 0.0 }, new[] { clHead.InsertionPoint.x, clHead.InsertionPoint.y });
                Assert.Equal("OBMENO_PointsDGM", clHead.Layer.Name);
                Assert.Equal("DGM_1", clHead.Label);
                Assert.Equal("Gelaende.dgm", clDgm.Attributes.Description);
                // Counts the live (not deleted) inserts labelled DGM_1, so a redraw can be checked
                // for leaving exactly one head point.
                Func<int> CountHeadPoints = () => d.Doc.ActiveLayOut.Entities.OfType<vdInsert>().Count(i => !i.Deleted && i.Label == "DGM_1");
                d.Data.DrawCloseAndSaveDGM(nKey, "Gelaende.dgm", d.Doc, d.Symbols, App, Theme);
                // Drawing the same model a second time replaces its head point instead of adding
                // another one.
                Assert.Equal(1, CountHeadPoints());

                string csDgmFile = Path.Combine(d.Dir, "Gelaende.dgm");
                // CreateDgm writes the file named by the Description into d.Dir. The four point
                // lines match the four counted points.
                Assert.NotNull(d.Data.CreateDgm(d.Doc, new CL_gtcDGM_App(), nKey, d.Dir));
                string[] liLines = File.ReadAllLines(csDgmFile);
                Assert.Equal(4, liLines.Count(l => l.StartsWith("P;")));
                // die Bruchkante bleibt: der Punkt auf ihr bekommt die Höhe der Kante, nicht die der Punkte
                Assert.Contains(liLines, l => l.StartsWith("D;") && l.Contains(";10;0;5"));
                // No line in the file may join the two measured points directly, since that would
                // run across the break line lying between y = -1 and y = 1.
                Assert.DoesNotContain(liLines, l => l.StartsWith("D;") && l.Contains("10;-1;0") && l.Contains("10;1;2"));

                File.Delete(csDgmFile);
                // UpdateDGMs creates the file again for the listed key after it was deleted.
                d.Data.UpdateDGMs(d.Doc, new CL_gtcDGM_App(), new List<int> { nKey }, d.Dir);
                Assert.True(File.Exists(csDgmFile));

                int nSmall = d.Data.AddDGM();
                clOther.KeysOfDedicatedDgms.Add(nSmall);
                clPoint1.KeysOfDedicatedDgms.Add(nSmall);
                // With only two points assigned, CreateDgm returns null.
                Assert.Null(d.Data.CreateDgm(d.Doc, new CL_gtcDGM_App(), nSmall, d.Dir));

                // Removal strips nKey from the assigned point and line, but clPoint1 keeps its
                // other key nSmall.
                d.Data.RemoveAndSaveDGM(nKey, d.Doc);
                Assert.Null(d.Data.DGMs.GetValue(nKey));
                Assert.Equal(0, CountHeadPoints());
                Assert.Equal(new[] { nSmall }, clPoint1.KeysOfDedicatedDgms);
                Assert.Empty(clLine.KeysOfDedicatedDgms);
                Assert.Equal(0, d.Data.CountDgmPoints(nKey));

                d.Data.DrawCloseAndSaveDGM(nSmall, "Klein.dgm", d.Doc, d.Symbols, App, Theme);
                // RemoveAndSaveDGM also accepts the head point's VectorDraw handle in place of the
                // key.
                d.Data.RemoveAndSaveDGM(d.Data.DGMs.GetValue(nSmall).Attributes.m_VdHandle, d.Doc);
                Assert.Empty(d.Data.DGMs.DgmEntries);
                Assert.Empty(clOther.KeysOfDedicatedDgms);
            }
        }
    }
}
