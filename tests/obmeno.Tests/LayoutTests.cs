/*
 * Checks saving and restoring layer states, and the print layout. CL_gV_LayerSettings records the
 * lock and frozen flags per layer, writes them back, saves and reloads them as XML, and applies
 * them to another document filtered by name patterns. CL_PlanLayout builds a print layout with a
 * viewport on the current model view and legend texts, reuses it on a second call and removes it.
 * It can also draw its legend onto GDI+ graphics and is checked after cloning and XML
 * serialization.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using obmeno.VD_Tools;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using Xunit;

namespace obmeno.Tests
{
    public class LayoutTests
    {
        [Fact]
        public void LayerStates_CreateRestoreSpecialLayersSerialize()
        {
            using (Drawing d = new Drawing())
            {
                d.Doc.Layers.Add("A").Lock = true;
                d.Doc.Layers.Add("B").Frozen = true;
                // Captures every layer's state: the document's one existing layer plus A and B
                // make three.
                CL_gV_LayerSettings clSettings = new CL_gV_LayerSettings(d.Doc);
                Assert.Equal(3, clSettings.Count);
                Assert.True(clSettings.Exists("A"));
                Assert.False(clSettings.Exists("C"));

                d.Doc.Layers.FindName("A").Lock = false;
                d.Doc.Layers.FindName("B").Frozen = false;
                // SetDrawing1 writes the captured states back, undoing the two changes above.
                clSettings.SetDrawing1(d.Doc);
                Assert.True(d.Doc.Layers.FindName("A").Lock && d.Doc.Layers.FindName("B").Frozen);

                string csFile = Path.Combine(d.Dir, "layer.xml");
                clSettings.Add(new CL_gV_LayerState("OBMENO_Points1", true, false));
                clSettings.Add(new CL_gV_LayerState("Vermessung", false, true));
                clSettings.Add(new CL_gV_LayerState("Sonstiges", false, false));
                // The three captured and three added states are saved to XML and read back in the
                // same order.
                clSettings.Serialize(csFile);
                CL_gV_LayerSettings clLoaded = new CL_gV_LayerSettings();
                Assert.True(clLoaded.Deserialize(csFile));
                Assert.Equal(clSettings.Select(s => s.LayerName + s.Locked + s.Frozen), clLoaded.Select(s => s.LayerName + s.Locked + s.Frozen));
                // Deserialize reports a missing file by returning false.
                Assert.False(clLoaded.Deserialize(Path.Combine(d.Dir, "fehlt.xml")));

                vdDocument clOther = new vdDocument();
                // The patterns match names case-insensitively, with * as a wildcard: obmeno_*
                // matches OBMENO_Points1 and VERMESSUNG matches Vermessung.
                clLoaded.SetDrawing(clOther, new List<string> { "obmeno_*", "VERMESSUNG" });
                Assert.True(clOther.Layers.FindName("OBMENO_Points1").Lock);
                Assert.True(clOther.Layers.FindName("Vermessung").Frozen);
                // States that match no pattern create no layer in the target document.
                Assert.Null(clOther.Layers.FindName("Sonstiges"));
                Assert.Null(clOther.Layers.FindName("A"));
                // Non-matching states are also removed from clLoaded itself.
                Assert.False(clLoaded.Exists("Sonstiges"));
            }
        }

        [Fact]
        public void PrintLayout_ViewportShowsCurrentView_LegendReusedRemoved()
        {
            vdDocument clDoc = new vdDocument();
            // This is the model view that the print viewport is expected to reproduce.
            clDoc.ActiveLayOut.ViewCenter = new gPoint(4500050, 5400060, 0);
            clDoc.ActiveLayOut.ViewSize = 30;
            CL_PlanLayout clLayout = new CL_PlanLayout { Line2 = "Vermessung %%PROJECT%%", Logo_Height = 20, WithLogo = false };
            // ein 40 x 40 Pixel großes Logo neben dem Programm
            string csLogo = Path.Combine(System.Windows.Forms.Application.StartupPath, "OBMENO-Logo.bmp");
            using (Bitmap clLogo = new Bitmap(40, 40))
                clLogo.Save(csLogo, System.Drawing.Imaging.ImageFormat.Bmp);
            // The finally block removes the logo file next to the program even if
            // DefinePrintLayout throws.
            try { Assert.True(clLayout.DefinePrintLayout(clDoc, "Baustelle A")); }
            finally { File.Delete(csLogo); }
            vdLayout clPrint = clDoc.LayOuts.FindName("OBMENO_Pilot_Layout");
            // The print layout becomes the active layout, and its single viewport becomes the
            // active viewport.
            Assert.Same(clPrint, clDoc.ActiveLayOut);
            vdViewport clViewport = clPrint.Entities.OfType<vdViewport>().Single();
            Assert.Same(clViewport, clPrint.ActiveViewPort);
            Assert.Equal(84.75 + 20 + 2 + 0.5, clViewport.Center.y);   // (170 - 0,5) / 2 + Legende so hoch wie das Logo (20 + 2) + 0,5
            // The 270 x 170 viewport keeps the view centre and size set on the model layout.
            Assert.Equal(new[] { 270.0, 170.0, 4500050, 5400060, 30 }, new[] { clViewport.Width, clViewport.Height, clViewport.ViewCenter.x, clViewport.ViewCenter.y, clViewport.ViewSize });
            List<string> liTexts = clPrint.Entities.OfType<vdText>().Select(t => t.TextString).ToList();
            Assert.Equal("Projekt: Baustelle A", liTexts[0]);
            Assert.Equal(30.0, clPrint.Entities.OfType<vdText>().First().InsertionPoint.x);
            // %%PROJECT%% in Line2 is replaced by the project name passed in.
            Assert.Equal("Vermessung Baustelle A", liTexts[1]);
            Assert.StartsWith("Stand: ", liTexts[2]);

            // A second call reuses the layout: there is still one layout, one viewport and three
            // texts, nothing duplicated.
            Assert.True(clLayout.DefinePrintLayout(clDoc, "Baustelle A"));
            Assert.Single(clDoc.LayOuts);
            Assert.Single(clPrint.Entities.OfType<vdViewport>());
            Assert.Equal(3, clPrint.Entities.OfType<vdText>().Count());

            clLayout.RemovePrintLayout(clDoc);
            // RemovePrintLayout deletes the layout by its name.
            Assert.Null(clDoc.LayOuts.FindName("OBMENO_Pilot_Layout"));
        }

        [Fact]
        public void PrintLayout_LegendOnGraphics_CloneAndSerialize()
        {
            CL_PlanLayout clLayout = new CL_PlanLayout { Line1 = "Projekt %%PROJECT%%", WithLogo = false, TextHeight = 5, Width = 300 };
            using (Bitmap clBitmap = new Bitmap(300, 200))
            using (Graphics clGraphics = Graphics.FromImage(clBitmap))
            {
                clGraphics.Clear(Color.White);
                clLayout.DrawLegend("Baustelle", clGraphics, 0, 0);
                // Scans the top 60 pixel rows for any pixel with red below 128, i.e. something
                // darker than the white background was drawn.
                Assert.Contains(Enumerable.Range(0, 300).SelectMany(x => Enumerable.Range(0, 60).Select(y => clBitmap.GetPixel(x, y))), c => c.R < 128);
            }

            CL_PlanLayout clClone = clLayout.Clone();
            // Changing the original after cloning leaves the clone's Line1 unchanged.
            clLayout.Line1 = "geändert";
            Assert.Equal(new object[] { "Projekt %%PROJECT%%", false, 5.0, 300.0 }, new object[] { clClone.Line1, clClone.WithLogo, clClone.TextHeight, clClone.Width });

            string csFile = Path.Combine(Path.GetTempPath(), "obmeno_layout_" + System.Guid.NewGuid().ToString("N") + ".xml");
            clClone.Serialize(csFile);
            CL_PlanLayout clLoaded = CL_PlanLayout.Deserialize(csFile);
            File.Delete(csFile);
            Assert.Equal(new object[] { "Projekt %%PROJECT%%", false, 5.0, 300.0 }, new object[] { clLoaded.Line1, clLoaded.WithLogo, clLoaded.TextHeight, clLoaded.Width });
            // The file was deleted above, so Deserialize returns null.
            Assert.Null(CL_PlanLayout.Deserialize(csFile));
        }
    }
}
