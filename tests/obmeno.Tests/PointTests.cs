/*
 * Tests the point subsystem against a fresh Drawing fixture in each test: numbering in the point
 * manager, building attributes from a symbol, symbol lookup with its default fallback and user CSV
 * override, drawing inserts into the document, the point container, and saving to XML and CSV.
 * Each test opens the fixture in a using block so the document and its directory are disposed
 * afterwards. P, App and Theme come from the static import of Drawing.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using obmeno.Geo;
using VectorDraw.Professional.vdFigures;
using Xunit;
using static obmeno.Tests.Drawing;

namespace obmeno.Tests
{
    public class PointTests
    {
        [Fact]
        public void PointNumbers_SkipUsedNumbers_NamedNumbers_Verify()
        {
            CL_obmenoPointManager clManager = new CL_obmenoPointManager();
            // Marking "2" as used makes automatic numbering hand out "1" first and then skip to
            // "3".
            clManager.AddPointNo("2");
            // Reading the preview does not consume the number, so the following NewPointNo still
            // returns "1".
            Assert.Equal("1", clManager.PreviewOfNextPointNo);
            Assert.Equal("1", clManager.NewPointNo);
            Assert.Equal("3", clManager.NewPointNo);

            // With automatic numbering off, a number is PointName, an underscore and PunktNo, and
            // each NewPointNo advances PunktNo by one, giving MP_5 and then MP_6.
            clManager.PunktNo_Auto = false;
            clManager.PointName = "MP";
            clManager.PunktNo = 5;
            Assert.Equal("MP_5", clManager.NewPointNo);
            Assert.Equal("MP_6", clManager.NewPointNo);

            int nStart = 5;
            // Starting at 5, MP_5 and MP_6 are already taken, so the check returns false and moves
            // nStart forward to the first free value, 7.
            Assert.False(clManager.VerifyPointNo("MP", ref nStart));
            Assert.Equal(7, nStart);
            nStart = 9;
            // MP_9 is unused, so the check returns true and leaves nStart at 9.
            Assert.True(clManager.VerifyPointNo("MP", ref nStart));
            Assert.Equal(9, nStart);
        }

        [Fact]
        public void GetNewPoint_FillsAttributes_WithSymbolOrFixedLayer()
        {
            using (Drawing d = new Drawing())
            {
                d.PointManager.DescriptionText = "Schacht";
                // The number "1" comes from the manager's counter, the code from the symbol, the
                // description from the manager, and precision and device text as passed; the layer
                // is OBMENO_Points plus the code because no fixed layer is set.
                CL_obmenoPoint clPoint = d.PointManager.GetNew_obmenoPoint(P(1, 2, 3), d.Gully, "0.02", "Tachymeter");
                CL_PaL_PointAttributes a = clPoint.Attributes;
                Assert.Equal(new[] { "1", "Gully", "Schacht", "0.02", "Tachymeter", "OBMENO_PointsGully" },
                             new[] { a.PointNo, a.Code, a.Description, a.Precision, a.DeviceInfo, a.Layername });
                // The scale 0.5 is taken from the Gully symbol.
                Assert.Equal(0.5, a.Scale);
                Assert.Equal(Path.GetFileName(d.Gully.PathRelative_Symbol), a.Symbol);
                // The overload with an explicit XData id yields the same symbol file name.
                Assert.Equal(a.Symbol, d.PointManager.GetNew_obmenoPoint(P(1, 2, 3), d.Gully, "", "", eOBMENO_XDataID.Point).Attributes.Symbol);

                // A fixed Layername on the manager replaces the layer derived from the code.
                d.PointManager.Layername = "Fest";
                Assert.Equal("Fest", d.PointManager.GetNew_obmenoPoint(P(1, 2, 3), d.Gully, "", "").Attributes.Layername);
            }
        }

        [Fact]
        public void SymbolTable_GetItem_FallsBackToDefault_UserTableWins()
        {
            using (Drawing d = new Drawing())
            {
                Assert.Equal("Gully", d.Symbols.GetItem("Gully").Code);
                // An unknown code returns the DefaultSymbol instance itself, not a copy.
                Assert.Same(d.Symbols.DefaultSymbol, d.Symbols.GetItem("Unbekannt"));
                // The symbol file resolves under SystemDrawings in the drawing directory.
                Assert.Equal(Path.Combine(d.Dir, @"SystemDrawings\PS_gulli.vdcl"), d.Symbols.FullFilenameByCode("Gully"));
                Assert.Equal(d.Symbols.FullFilenameByCode("Gully"), d.Symbols.FullFilenameBySymbol(Path.GetFileName(d.Gully.PathRelative_Symbol)));

                // Once the file is gone, even a known code falls back to the default symbol.
                File.Delete(d.Symbols.FullFilenameByCode("Gully"));
                Assert.Same(d.Symbols.DefaultSymbol, d.Symbols.GetItem("Gully"));

                string csTable = Path.Combine(d.Dir, "user.csv");
                // In the user table, a line starting with "/" is skipped, and the fields are code,
                // symbol file, image, scale and layer.
                File.WriteAllText(csTable, "/ Kommentar\nRingGreen;user.vdcl;user.png;2;UserLayer\n");
                // An empty file is enough for the user entry's symbol file to exist.
                File.WriteAllText(Path.Combine(d.Dir, "user.vdcl"), string.Empty);
                d.Symbols.LoadUserSymbolTableFromFile(csTable, d.Dir);
                // A user entry wins for its own code, while codes it does not list, such as
                // RingRed, still come from the built-in table.
                Assert.Equal("UserLayer", d.Symbols.GetItem("RingGreen").Layername);
                Assert.Equal("OBMENO_PointsRingRed", d.Symbols.GetItem("RingRed").Layername);
                Assert.Same(d.Symbols.DefaultSymbol, d.Symbols.GetItem("Unbekannt"));
            }
        }

        [Fact]
        public void SymbolTable_SavedTable_LoadsBack()
        {
            using (Drawing d = new Drawing())
            {
                string csTable = Path.Combine(d.Dir, "table.csv");
                Assert.True(d.Symbols.SavePointTableToFile(csTable, d.Dir));
                // A blank file name makes the save return false instead of throwing.
                Assert.False(d.Symbols.SavePointTableToFile(" ", d.Dir));

                CL_obmenoPointSymbolCollection clLoaded = new CL_obmenoPointSymbolCollection();
                clLoaded.LoadUserSymbolTableFromFile(csTable, d.Dir);
                var liLoaded = clLoaded.UserSymbolTable.Items.Values.Select(s => new { s.Code, s.PathRelative_Symbol, s.Scale, s.Layername }).ToList();
                // Entries are compared by code, path, scale and layer, and Take limits the saved
                // list so that only the first entries, in the same order, must match.
                var liSaved = d.Symbols.Items.Values.Select(s => new { s.Code, s.PathRelative_Symbol, s.Scale, s.Layername }).Take(liLoaded.Count).ToList();
                Assert.Equal(28, liLoaded.Count);
                Assert.Equal(liSaved, liLoaded);
            }
        }

        [Fact]
        public void DrawPoint_InsertWithSymbolLayerScaleNumberAndXData_UpdateMoves()
        {
            using (Drawing d = new Drawing())
            {
                CL_obmenoPoint clPoint = d.PointManager.GetNew_obmenoPoint(P(10, 20, 5), d.Gully, "0.01", "GNSS");
                // Draw inserts the symbol block and stores the handle of the insert in
                // Attributes.m_VdHandle.
                clPoint.Draw(d.Doc, d.Symbols.FullFilenameByCode("Gully"), App, Theme);

                vdInsert clInsert = d.Figure<vdInsert>(clPoint.Attributes.m_VdHandle);
                Assert.Equal(new[] { 10.0, 20.0, 5.0, 0.5 }, new[] { clInsert.InsertionPoint.x, clInsert.InsertionPoint.y, clInsert.InsertionPoint.z, clInsert.Scale });
                Assert.Equal("OBMENO_PointsGully", clInsert.Layer.Name);
                // The insert's label is the point number.
                Assert.Equal("1", clInsert.Label);
                Assert.True(d.Data.Check_XData(clInsert, eOBMENO_XDataID.Point, App));
                // The XData check passes only for the application name that drew the point, and
                // the line check fails for a point insert.
                Assert.False(d.Data.Check_XData(clInsert, eOBMENO_XDataID.Point, "fremd"));
                Assert.False(d.Data.Check_XData_Line(clInsert, App));

                // Update moves the existing insert in place, so the clInsert object obtained
                // before the update shows the new coordinates.
                clPoint.Update(P(11, 21, 6), d.Doc);
                Assert.Equal(new[] { 11.0, 21.0, 6.0 }, new[] { clInsert.InsertionPoint.x, clInsert.InsertionPoint.y, clInsert.InsertionPoint.z });

                CL_obmenoPoint clControl = d.PointManager.GetNew_ControlPoint(P(12, 22), d.Gully, "", "");
                // Drawing the control point keeps the main handle on the same insert and gives the
                // control point its own insert at x = 12.
                clPoint.DrawControlPoint(d.Doc, d.Symbols.FullFilenameByCode("Gully"), App, Theme, clControl, eOBMENO_XDataID.Point);
                Assert.Same(clInsert, d.Figure<vdInsert>(clPoint.Attributes.m_VdHandle));
                Assert.Equal(12.0, d.Figure<vdInsert>(clControl.Attributes.m_VdHandle).InsertionPoint.x);
            }
        }

        [Fact]
        public void PointContainer_DrawRecordsNumbers_RemoveErases_UpdateZ()
        {
            using (Drawing d = new Drawing())
            {
                CL_obmenoPointContainer clPoints = new CL_obmenoPointContainer();
                CL_obmenoPoint clPoint1 = d.PointManager.GetNew_obmenoPoint(P(0, 0), d.Gully, "", "");
                CL_obmenoPoint clPoint2 = d.PointManager.GetNew_obmenoPoint(P(5, 5), d.Gully, "", "");
                clPoint2.Attributes.PointNo = "MP_9";
                clPoints.Add(clPoint1);
                clPoints.Add(clPoint2);

                CL_obmenoPointManager clOtherManager = new CL_obmenoPointManager();
                // Drawing the container registers every point number in the manager passed in, not
                // in the one that created the points.
                clPoints.Draw(d.Doc, clOtherManager, d.Symbols, App, Theme);
                Assert.True(clOtherManager.Contains("1") && clOtherManager.Contains("MP_9"));
                vdInsert clInsert1 = d.Figure<vdInsert>(clPoint1.Attributes.m_VdHandle);
                vdInsert clInsert2 = d.Figure<vdInsert>(clPoint2.Attributes.m_VdHandle);

                clPoints.Update_Z_Value(3.5);
                Assert.All(clPoints.PointEntries.Values, p => Assert.Equal(3.5, p.obmenoPoint.Z));

                // Remove erases only that point's insert and drops it from the container.
                clPoints.Remove(clPoint1, d.Doc);
                Assert.True(clInsert1.Deleted);
                Assert.False(clInsert2.Deleted);
                Assert.Same(clPoint2, clPoints.PointEntries.Values.Single());

                // RemoveAll erases the remaining inserts and leaves the container empty.
                clPoints.RemoveAll(d.Doc);
                Assert.True(clInsert2.Deleted);
                Assert.Empty(clPoints.PointEntries);
            }
        }

        [Fact]
        public void Save_WritesXmlAndCsv_RemoveTakesPointOut()
        {
            using (Drawing d = new Drawing())
            {
                d.PointManager.Layername = "L";
                d.PointManager.DescriptionText = "Rinne";
                // With "1" marked used, automatic numbering off and PunktNo at 7, the measured
                // point is numbered S_7.
                d.PointManager.AddPointNo("1");
                d.PointManager.PunktNo = 7;
                d.PointManager.PunktNo_Auto = false;
                d.PointManager.PointName = "S";
                CL_obmenoPoint clPoint = d.MeasurePoint(4500001.5, 5400002.25, 101);

                XDocument clXml = XDocument.Load(d.Data.FullFileName);
                Assert.Equal("S_7", clXml.Descendants("PointNo").Single().Value);
                Assert.Equal("Gully", clXml.Descendants("Code").Single().Value);
                Assert.Equal("4500001.5", clXml.Descendants("obmenoPoint").Single().Element("X").Value);
                string csCsv = Path.ChangeExtension(d.Data.FullFileName, ".csv");
                // The CSV sits next to the XML file under the same name and holds number, X, Y, Z
                // and layer.
                Assert.Equal(new[] { "S_7;4500001.5;5400002.25;101;L" }, File.ReadAllLines(csCsv));

                string csAll = Path.Combine(d.Dir, "alle.csv");
                Assert.True(d.Data.WriteToCsvWithAllItems(csAll));
                // The full export appends the code and the description.
                Assert.Equal(new[] { "S_7;4500001.5;5400002.25;101;L;Gully;Rinne" }, File.ReadAllLines(csAll));
                Assert.False(d.Data.WriteToCsvWithAllItems(""));
                // An empty name or a missing directory makes the write return false.
                Assert.False(d.Data.WriteToCsv(Path.Combine(d.Dir, "fehlt", "x.csv")));

                // RemoveAndSave rewrites both files without the point and deletes its insert.
                d.Data.RemoveAndSave(clPoint, d.Doc);
                Assert.Empty(File.ReadAllLines(csCsv));
                Assert.Empty(XDocument.Load(d.Data.FullFileName).Descendants("PointNo"));
                Assert.True(d.Figure<vdInsert>(clPoint.Attributes.m_VdHandle).Deleted);
            }
        }
    }
}
