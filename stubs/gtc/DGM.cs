// Ersatz für die gtc-Bibliothek (Digitales Geländemodell), in keiner Registry verfügbar:
// die Dreiecksvermaschung übernimmt NetTopologySuite (Delaunay mit Bruchkanten).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using gtc.DGM;
using gtc.GEO;
using NetTopologySuite.Geometries;
using NetTopologySuite.Triangulate;
using VectorDraw.Professional.vdObjects;

namespace gtc.DGM
{
    /// <summary>
    /// Einstellungen der DGM-Anwendung (der Ersatz braucht keine)
    /// </summary>
    public class CL_gtcDGM_App { }

    /// <summary>
    /// Punkt mit Punktnummer
    /// </summary>
    public class gtcPointAttr : Point3D
    {
        public string m_csPunktnr;

        public gtcPointAttr(Point3D clPoint) : base(clPoint) { }
    }

    public class CL_gtcDGM
    {
        private List<Point3D[]> m_liDreiecke = new List<Point3D[]>();

        public CL_gtcDGM(CL_gtcDGM_App clDgmApp) { }

        /// <summary>
        /// Vermascht die Punkte mit der Bruchkante (Liste von Punktnummern; kehrt sie zur ersten Nummer zurück, ist sie
        /// geschlossen und die Dreiecke außerhalb entfallen). Die beiden null übergebenen Listen und bMeldungen nutzt obmeno nicht.
        /// </summary>
        public bool DoTriangulationVektor(List<gtcPointAttr> liPunkte, object oReserve1, List<string> liBruchkante, object oReserve2, bool bMeldungen)
        {
            Dictionary<string, Point3D> dicPunkte = new Dictionary<string, Point3D>();
            foreach (gtcPointAttr clPunkt in liPunkte.Where(p => p.m_csPunktnr != null)) dicPunkte[clPunkt.m_csPunktnr] = clPunkt;

            List<Point3D> liKante = liBruchkante.Where(nr => dicPunkte.ContainsKey(nr)).Select(nr => dicPunkte[nr]).ToList();
            bool bClosed = liKante.Count > 3 && liBruchkante[0] == liBruchkante[liBruchkante.Count - 1];
            m_liDreiecke = CL_gtcTriangulation.Triangulate(liPunkte.Cast<Point3D>().ToList(), new List<List<Point3D>> { liKante }, bClosed);
            return m_liDreiecke.Count > 0;
        }

        /// <summary>
        /// Fläche: Summe der 3D-Dreiecksflächen; Volumen: Summe aus Grundrissfläche mal mittlerer Höhe je Dreieck
        /// </summary>
        public void Flaechen(ref double dVolumen, ref double dFlaeche)
        {
            dVolumen = 0.0;
            dFlaeche = 0.0;
            foreach (Point3D[] p in m_liDreiecke)
            {
                double ux = p[1].X - p[0].X, uy = p[1].Y - p[0].Y, uz = p[1].Z - p[0].Z;
                double vx = p[2].X - p[0].X, vy = p[2].Y - p[0].Y, vz = p[2].Z - p[0].Z;
                dVolumen += Math.Abs(ux * vy - uy * vx) / 2.0 * (p[0].Z + p[1].Z + p[2].Z) / 3.0;
                dFlaeche += Math.Sqrt(Math.Pow(uy * vz - uz * vy, 2) + Math.Pow(uz * vx - ux * vz, 2) + Math.Pow(ux * vy - uy * vx, 2)) / 2.0;
            }
        }
    }

    internal static class CL_gtcTriangulation
    {
        /// <summary>
        /// Delaunay-Dreiecke der Punkte, die Bruchkanten erhalten; zusätzliche Punkte auf einer Bruchkante erhalten die dort
        /// interpolierte Höhe. bClip: nur die Dreiecke innerhalb der (geschlossenen) ersten Bruchkante.
        /// </summary>
        internal static List<Point3D[]> Triangulate(List<Point3D> liPunkte, List<List<Point3D>> liBruchkanten, bool bClip)
        {
            GeometryFactory clFactory = new GeometryFactory();
            Dictionary<Coordinate, double> dicHoehen = new Dictionary<Coordinate, double>();
            foreach (Point3D clPunkt in liPunkte.Concat(liBruchkanten.SelectMany(k => k))) dicHoehen[new Coordinate(clPunkt.X, clPunkt.Y)] = clPunkt.Z;

            List<List<Point3D>> liKanten = liBruchkanten.Where(k => k.Count > 1).ToList();
            ConformingDelaunayTriangulationBuilder clBuilder = new ConformingDelaunayTriangulationBuilder();
            clBuilder.SetSites(clFactory.CreateMultiPointFromCoords(dicHoehen.Keys.ToArray()));
            clBuilder.Constraints = clFactory.CreateMultiLineString(liKanten.Select(k => clFactory.CreateLineString(k.Select(p => new Coordinate(p.X, p.Y)).ToArray())).ToArray());
            Polygon clUmring = bClip ? clFactory.CreatePolygon(liKanten[0].Select(p => new Coordinate(p.X, p.Y)).ToArray()) : null;

            List<Point3D[]> liDreiecke = new List<Point3D[]>();
            Geometry clDreiecke = clBuilder.GetTriangles(clFactory);
            for (int i = 0; i < clDreiecke.NumGeometries; i++)
            {
                Geometry clDreieck = clDreiecke.GetGeometryN(i);
                if (clUmring != null && !clUmring.Contains(clDreieck.Centroid)) continue;
                liDreiecke.Add(clDreieck.Coordinates.Take(3).Select(c => new Point3D(c.X, c.Y, dicHoehen.ContainsKey(c) ? dicHoehen[c] : Hoehe(c, liKanten))).ToArray());
            }
            return liDreiecke;
        }

        // Höhe eines Punktes auf der nächsten Bruchkante
        private static double Hoehe(Coordinate c, List<List<Point3D>> liKanten)
        {
            Point3D clPunkt = new Point3D(c.X, c.Y, 0.0), clNaechster = null;
            double dBest = double.MaxValue;
            foreach (List<Point3D> liKante in liKanten)
            {
                PolyLine3D clKante = new PolyLine3D();
                clKante.AddRange(liKante);
                Point3D clFuss = null;
                int nIndex;
                bool bOnLine;
                double dDist = clKante.Distance2D_EX(clPunkt, ref clFuss, out nIndex, out bOnLine);
                if (dDist < dBest) { dBest = dDist; clNaechster = clFuss; }
            }
            return clNaechster.Z;
        }
    }
}

namespace gtc.DGM_VD
{
    public class CL_gtcDGM_Punkte : List<gtcPointAttr>
    {
        /// <summary>
        /// Fügt den Punkt mit seiner Nummer hinzu; nIndex erhält seine Position
        /// </summary>
        public void AddNewPunkt(Point3D clPunkt, string csPunktnr, ref int nIndex)
        {
            Add(new gtcPointAttr(clPunkt) { m_csPunktnr = csPunktnr });
            nIndex = Count - 1;
        }
    }

    /// <summary>
    /// Geländemodell einer Zeichnung (bMeldungen: Meldungen an den Anwender gibt es im Ersatz nicht)
    /// </summary>
    public class CL_gtcDGM_VDRAW
    {
        private readonly List<List<Point3D>> m_liBruchkanten = new List<List<Point3D>>();
        private List<Point3D[]> m_liDreiecke = new List<Point3D[]>();

        public CL_gtcDGM_VDRAW(CL_gtcDGM_App clDgmApp, vdDocument clVdDocument) { }

        public CL_gtcDGM_Punkte Punkte { get; } = new CL_gtcDGM_Punkte();

        public string FileName_Pkt { get; set; }

        /// <summary>
        /// Die Punkte des Polygons kommen ins Modell, seine Kanten werden Bruchkanten
        /// </summary>
        public void PolygonLaden(PolyLine3D clPoly)
        {
            int nIndex = -1;
            foreach (Point3D clPunkt in clPoly) Punkte.AddNewPunkt(clPunkt, null, ref nIndex);
            List<Point3D> liKante = new List<Point3D>(clPoly);
            if (clPoly.Closed && clPoly.Count > 2) liKante.Add(clPoly[0]);
            m_liBruchkanten.Add(liKante);
        }

        public bool PrepareData(bool bMeldungen)
        {
            return Punkte.Select(p => new { p.X, p.Y }).Distinct().Count() >= 3;
        }

        public void DoTriangulation(bool bMeldungen)
        {
            m_liDreiecke = CL_gtcTriangulation.Triangulate(Punkte.Cast<Point3D>().ToList(), m_liBruchkanten, false);
        }

        /// <summary>
        /// Schreibt die Punkte ("P;Nr;X;Y;Z") und die Dreiecke ("D;X1;Y1;Z1;X2;...") als Text nach FileName_Pkt
        /// </summary>
        public void SaveDgmToFile()
        {
            CultureInfo ci = CultureInfo.InvariantCulture;
            IEnumerable<string> liZeilen = Punkte.Select(p => string.Format(ci, "P;{0};{1};{2};{3}", p.m_csPunktnr, p.X, p.Y, p.Z))
                .Concat(m_liDreiecke.Select(d => "D;" + string.Join(";", d.Select(p => string.Format(ci, "{0};{1};{2}", p.X, p.Y, p.Z)))));
            File.WriteAllLines(FileName_Pkt, liZeilen);
        }
    }
}
