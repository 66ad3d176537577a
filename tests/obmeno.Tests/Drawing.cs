/*
 * Test fixture that sets up a drawing session in a fresh temporary folder. It holds a VectorDraw
 * document, a standard point symbol table whose files exist but are empty, point and line managers
 * built on one shared point manager, and data stored in bestand.xml. Tests create content through
 * MeasurePoint and DigitizeLine and drive selection by queuing clicks. Disposing the fixture
 * removes the folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using gtc.GEO;
using gtc.VDRAW;
using obmeno.Geo;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace obmeno.Tests
{
    /// <summary>
    /// Eine Zeichnung wie im Feldprogramm: Stand-in-Dokument, Standard-Symboltabelle mit leeren Symboldateien
    /// in einem temporären Ordner, Punkt- und Linienverwaltung und der gespeicherte Bestand
    /// </summary>
    public sealed class Drawing : IDisposable
    {
        public const string App = "obmeno";
        public const string Theme = "Standard";

        public readonly vdDocument Doc = new vdDocument();
        /// <summary>
        /// A GUID in "N" format gives every fixture its own folder, so tests running side by side
        /// do not share symbol or data files.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "obmeno_" + Guid.NewGuid().ToString("N"));
        public readonly CL_obmenoPointSymbolCollection Symbols = new CL_obmenoPointSymbolCollection();
        public readonly CL_obmenoPointManager PointManager = new CL_obmenoPointManager();
        public readonly CL_obmenoLineManager LineManager;
        public readonly CL_obmenoPointsAndLines Data;
        public readonly CL_obmenoLineSymbol LineSymbol = new CL_obmenoLineSymbol
        {
            Code = "Kante", Width = 0.1, Layername = "OBMENO_Lines", gtcColor = new CL_gtcColor(Color.Red)
        };

        public Drawing()
        {
            Directory.CreateDirectory(Dir);
            Symbols.DefineStandard(Dir);
            // The symbol files, the default one included, only need to exist. The Koo import test
            // deletes the default file and then expects PointSymbolNotFound.
            foreach (CL_obmenoPointSymbol clSymbol in Symbols.Items.Values.Concat(new[] { Symbols.DefaultSymbol }))
                File.WriteAllText(clSymbol.FullFilename, string.Empty);
            // This is set in the constructor because a field initializer cannot refer to the
            // instance field PointManager.
            LineManager = new CL_obmenoLineManager(PointManager);
            // Stored points and lines go to bestand.xml inside the fixture's own folder.
            Data = new CL_obmenoPointsAndLines(Path.Combine(Dir, "bestand.xml"));
        }

        public CL_obmenoPointSymbol Gully { get { return Symbols.GetItem("Gully"); } }

        /// <summary>
        /// Queues one user point. Each selection or pick call in the tests consumes one, and with
        /// nothing queued PickPoint returns null.
        /// </summary>
        public void Click(double x, double y) { Doc.ActionUtility.QueueUserPoint(new gPoint(x, y, 0.0)); }

        public T Figure<T>(vdHandle clHandle) where T : vdFigure { return (T)Doc.FindFromHandle(clHandle, typeof(T)); }

        /// <summary>
        /// Ein gemessener, gezeichneter und gespeicherter Punkt
        /// </summary>
        public CL_obmenoPoint MeasurePoint(double x, double y, double z)
        {
            CL_obmenoPoint clPoint = PointManager.GetNew_obmenoPoint(new Point3D(x, y, z), Gully, "0.01", "GNSS");
            // Draws the point with the Gully symbol file and saves it into Data.
            Data.DrawAddAndSave(clPoint, Doc, Symbols.FullFilenameByCode("Gully"), App, Theme);
            return clPoint;
        }

        /// <summary>
        /// Eine digitalisierte und gespeicherte Linie durch die gemessenen Punkte
        /// </summary>
        public CL_obmenoLine DigitizeLine(params Point3D[] points)
        {
            // The order is fixed: start, add each vertex as a measured point, end with line XData,
            // then save the line EndLine hands back.
            LineManager.StartLine(Doc, LineSymbol);
            foreach (Point3D clPoint in points)
                LineManager.AddPointToLine(clPoint, true, Gully, "0.01", "GNSS", App, Theme);
            CL_obmenoLine clLine = LineManager.EndLine(new CL_gtcXData(App, Theme, (int)eOBMENO_XDataID.Line));
            Data.AddAndSave(clLine);
            return clLine;
        }

        public static Point3D P(double x, double y, double z = 0.0) { return new Point3D(x, y, z); }

        /// <summary>
        /// Rounds to six decimals so computed coordinates compare equal to exact expected arrays.
        /// </summary>
        public static double[] XYZ(Point3D p) { return new[] { Math.Round(p.X, 6), Math.Round(p.Y, 6), Math.Round(p.Z, 6) }; }

        /// <summary>
        /// Deletes the temporary folder recursively, together with every file the test wrote there.
        /// </summary>
        public void Dispose() { Directory.Delete(Dir, true); }
    }
}
