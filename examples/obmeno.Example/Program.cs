/*
 * Runs the library the way the field program does. It reads the KOO file into field arrays and
 * points, then creates the output folder with a standard symbol table whose symbol files are
 * written empty, and imports the file into a new vdDocument. Each row becomes a managed point that
 * is tied to one DGM, then drawn and saved. The same points are then digitized in file order as
 * one closed area line; after that the DGM is drawn, closed, saved and built, and a CSV of all
 * items is written. The DGM key is created before the points so that each point already carries it
 * when it is saved. The exit code is 2 for missing arguments, 1 for an unreadable file or fewer
 * than three rows, and otherwise 0.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using gtc.DGM;
using gtc.GEO;
using gtc.VDRAW;
using obmeno.Geo;
using obmeno.VD_Tools;
using VectorDraw.Professional.vdObjects;

namespace obmeno.Example
{
    /// <summary>
    /// Beispiel: übernimmt den Teil des Feldprogramms (Host) und nutzt die Bibliothek wie dieses.
    /// Aufruf: obmeno.Example.exe &lt;Punktdatei.koo&gt; &lt;Ausgabeordner&gt;
    /// </summary>
    internal static class Program
    {
        private const string App = "obmeno";
        private const string Theme = "Standard";

        private static int Main(string[] args)
        {
            // Both the point file and the output folder are required; this usage error returns 2,
            // while the file errors below return 1.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Aufruf: obmeno.Example.exe <Punktdatei.koo> <Ausgabeordner>");
                return 2;
            }

            // Punktdatei im KOO-Format: Nummer, X, Y, Z, Code (getrennt durch Leerzeichen, Tabulator oder ';')
            List<string[]> liKoo;
            List<Point3D> liPoints;
            try
            {
                // Runs of separators collapse because empty entries are removed, and blank lines
                // give zero fields and are dropped, so "P1;100.5 200\t3.2" yields four fields. A
                // row with fewer than four fields makes f[3] throw in the next line, which the
                // catch turns into exit code 1.
                liKoo = File.ReadAllLines(args[0]).Select(l => l.Split(new[] { ' ', '\t', ';' }, StringSplitOptions.RemoveEmptyEntries)).Where(f => f.Length > 0).ToList();
                // liPoints stays index-aligned with liKoo, and the main loop reads both with the
                // same i; the first field of a row is not parsed here.
                liPoints = liKoo.Select(f => new Point3D(Number(f[1]), Number(f[2]), Number(f[3]))).ToList();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Punktdatei nicht lesbar: " + e.Message);
                return 1;
            }
            // Counted after parsing, so blank lines do not count toward the three rows.
            if (liKoo.Count < 3)
            {
                Console.Error.WriteLine("Punktdatei enthält weniger als drei Punkte");
                return 1;
            }

            // Zeichnung, Standard-Symboltabelle (leere Platzhalter für die Symbolzeichnungen des Programms), Verwaltung und Bestand
            string csOut = Directory.CreateDirectory(args[1]).FullName;
            vdDocument clDoc = new vdDocument();
            CL_obmenoPointSymbolCollection clSymbols = new CL_obmenoPointSymbolCollection();
            clSymbols.DefineStandard(Directory.CreateDirectory(Path.Combine(csOut, "Symbole")).FullName);
            // DefaultSymbol is added to the table's items so that its file is written too;
            // File.WriteAllText overwrites any existing file at that path.
            foreach (CL_obmenoPointSymbol clSymbol in clSymbols.Items.Values.Concat(new[] { clSymbols.DefaultSymbol }))
                File.WriteAllText(clSymbol.FullFilename, string.Empty);
            CL_obmenoPointManager clPointManager = new CL_obmenoPointManager();
            CL_obmenoLineManager clLineManager = new CL_obmenoLineManager(clPointManager);
            CL_obmenoPointsAndLines clData = new CL_obmenoPointsAndLines(Path.Combine(csOut, "bestand.xml"));

            Console.WriteLine("KOO-Import: " + CL_obmenoVDRAW.LoadKooFileIntoDrawing(clDoc, args[0], false, clSymbols));

            // jeden Punkt messen, zeichnen und speichern
            int nDgmKey = clData.AddDGM();
            for (int i = 0; i < liKoo.Count; i++)
            {
                string[] liFields = liKoo[i];
                Point3D clPoint = liPoints[i];
                // Without a fifth field the code "Default" is used, so "P1 1 2 3" gets the default
                // symbol.
                string csCode = liFields.Length > 4 ? liFields[4] : "Default";
                CL_obmenoPoint clObmenoPoint = clPointManager.GetNew_obmenoPoint(clPoint, clSymbols.GetItem(csCode), "0.01", "Beispiel");
                clObmenoPoint.KeysOfDedicatedDgms.Add(nDgmKey);
                clData.DrawAddAndSave(clObmenoPoint, clDoc, clSymbols.FullFilenameByCode(csCode), App, Theme);
                // This loop never reads the file's first field; the printed number is the PointNo
                // set by the point manager.
                Console.WriteLine("Punkt {0}: {1} {2} {3}", clObmenoPoint.Attributes.PointNo, clObmenoPoint.X2String, clObmenoPoint.Y2String, clObmenoPoint.Z2String);
            }

            // geschlossene Fläche durch die Punkte digitalisieren
            CL_obmenoLineSymbol clLineSymbol = new CL_obmenoLineSymbol { Code = "Umring", Width = 0.05, Layername = "OBMENO_Umring", gtcColor = new CL_gtcColor(Color.Blue) };
            clLineManager.DescriptionText = "Umring";
            // The calls run as StartLine, then AddPointToLine for each point, then CloseLineAsArea
            // and EndLine; the true argument and the RingGreen symbol apply to every added point.
            clLineManager.StartLine(clDoc, clLineSymbol);
            foreach (Point3D clPoint in liPoints)
                clLineManager.AddPointToLine(clPoint, true, clSymbols.GetItem("RingGreen"), "0.01", "Beispiel", App, Theme);
            clLineManager.CloseLineAsArea();
            CL_obmenoLine clLine = clLineManager.EndLine(new CL_gtcXData(App, Theme, (int)eOBMENO_XDataID.Line));
            clData.AddAndSave(clLine);
            Console.WriteLine("Linie: " + clLine.Attributes.Description);

            // Geländemodell aus den Punkten
            clData.DrawCloseAndSaveDGM(nDgmKey, "Gelaende.dgm", clDoc, clSymbols, App, Theme);
            clData.CreateDgm(clDoc, new CL_gtcDGM_App(), nDgmKey, csOut);
            Point3D clMid = clData.MidPointDgm(nDgmKey);
            Console.WriteLine("DGM-Mittelpunkt: {0:F2} {1:F2} {2:F2}", clMid.X, clMid.Y, clMid.Z);

            clData.WriteToCsvWithAllItems(Path.Combine(csOut, "punkte_alle.csv"));
            // A missing file is only reported with " (fehlt)"; the exit code stays 0.
            foreach (string csFile in new[] { "bestand.xml", "bestand.csv", "Gelaende.dgm", "punkte_alle.csv" })
                Console.WriteLine("Datei: " + Path.Combine(csOut, csFile) + (File.Exists(Path.Combine(csOut, csFile)) ? "" : " (fehlt)"));
            return 0;
        }

        /// <summary>
        /// The invariant culture fixes '.' as the decimal mark whatever the system locale. Because
        /// ',' is its group separator, "3,5" parses as 35 rather than failing.
        /// </summary>
        private static double Number(string csValue)
        {
            return double.Parse(csValue, CultureInfo.InvariantCulture);
        }
    }
}
