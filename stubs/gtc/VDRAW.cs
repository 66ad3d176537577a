// Ersatz für die gtc-Bibliothek (Zeichnen auf VectorDraw, XData, Farben, Polygonversatz), in keiner Registry verfügbar:
// nur die Member, die obmeno aufruft, auf dem VectorDraw-Stand-in.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using gtc.GEO;
using gtc.TG;
using VectorDraw.Actions;
using VectorDraw.Geometry;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace gtc.VDRAW
{
    /// <summary>
    /// Erweiterte Daten einer Figur: XProperties[0] das Thema, XProperties[1] Applikationsname mit Kennung
    /// </summary>
    public class CL_gtcXData
    {
        private readonly string m_csApplicationName;
        private readonly string m_csTheme;
        private readonly int m_nXDataID;

        public CL_gtcXData(string csApplicationName, string csTheme, int nXDataID)
        {
            m_csApplicationName = csApplicationName;
            m_csTheme = csTheme;
            m_nXDataID = nXDataID;
        }

        public void Add_Standard_Obsolete(vdFigure clFigure)
        {
            clFigure.XProperties.Clear();
            clFigure.XProperties.Add(new vdXProperty { Name = "Thema", PropValue = m_csTheme });
            clFigure.XProperties.Add(new vdXProperty { Name = m_csApplicationName, PropValue = m_nXDataID });
        }
    }

    /// <summary>
    /// Farbe; in XML als ARGB-Wert gespeichert
    /// </summary>
    public class CL_gtcColor
    {
        public CL_gtcColor() { }
        public CL_gtcColor(Color clColor) { SysColor = clColor; }

        [XmlIgnore]
        public Color SysColor { get; set; }

        [XmlIgnore]
        public int Alpha
        {
            get { return SysColor.A; }
            set { SysColor = Color.FromArgb(value, SysColor); }
        }

        public int Argb
        {
            get { return SysColor.ToArgb(); }
            set { SysColor = Color.FromArgb(value); }
        }
    }

    public class CL_gtcPolyOffsetParameter
    {
        public enum eAusduennen { Nein, Wkl, Toleranz }

        public PolyLine3D m_clPoly;
        public double m_dAbstand;
        public bool m_bDoLinksVomPolygon;
        public string m_csLayer;
        public eAusduennen m_eAusduennen = eAusduennen.Nein;
        public double m_dMaxWkl;
        public double m_dToleranz;
        public double m_dPenWidth;
        public int m_nColorIndex;
    }

    public static class CL_gtcVDRAW
    {
        // Farbindex-Tabelle (Standard-CAD-Farben 1..9)
        private static readonly Color[] s_IndexColors = { Color.FromArgb(255, 0, 0), Color.FromArgb(255, 255, 0), Color.FromArgb(0, 255, 0),
            Color.FromArgb(0, 255, 255), Color.FromArgb(0, 0, 255), Color.FromArgb(255, 0, 255), Color.FromArgb(255, 255, 255),
            Color.FromArgb(128, 128, 128), Color.FromArgb(192, 192, 192) };

        private static T NewFigure<T>(vdDocument clVdDocument) where T : vdFigure, new()
        {
            T clFigure = new T();
            clFigure.SetUnRegisterDocument(clVdDocument);
            clFigure.setDocumentDefaults();
            return clFigure;
        }

        // der Layer, angelegt wenn er fehlt
        private static vdLayer Layer(vdDocument clVdDocument, string csLayer)
        {
            return clVdDocument.Layers.FindName(csLayer) ?? clVdDocument.Layers.Add(csLayer);
        }

        private static vdHandle AddFigure(vdDocument clVdDocument, vdFigure clFigure, string csLayer, CL_gtcXData clXData)
        {
            clFigure.Layer = Layer(clVdDocument, csLayer);
            clVdDocument.ActiveLayOut.Entities.AddItem(clFigure);
            if (clXData != null) clXData.Add_Standard_Obsolete(clFigure);
            return clFigure.Handle;
        }

        /// <summary>
        /// Fügt den Block der Datei als vdInsert ein (der Dateiinhalt wird nicht gelesen); null, wenn die Datei fehlt
        /// </summary>
        public static vdHandle BlockInsert_HDL(vdDocument clVdDocument, string csFile, Point3D clPoint, double dScale, double dRotation, string csLayer, string csPointNo, CL_gtcXData clXData)
        {
            if (!File.Exists(csFile)) return null;
            vdInsert clInsert = NewFigure<vdInsert>(clVdDocument);
            clInsert.InsertionPoint = new gPoint(clPoint.X, clPoint.Y, clPoint.Z);
            clInsert.Scale = dScale;
            clInsert.Label = csPointNo;
            return AddFigure(clVdDocument, clInsert, csLayer, clXData);
        }

        public static vdHandle BlockInsert_HDL(vdDocument clVdDocument, string csFile, Point3D clPoint, double dScale, double dRotation, string csLayer, CL_gtcXData clXData)
        {
            return BlockInsert_HDL(clVdDocument, csFile, clPoint, dScale, dRotation, csLayer, null, clXData);
        }

        public static void SetActiveLayer(vdDocument clVdDocument, string csLayer)
        {
            clVdDocument.ActiveLayer = Layer(clVdDocument, csLayer);
        }

        public static void HighLightEntity(vdDocument clVdDocument, vdHandle clHandle, bool bHighLight)
        {
            vdFigure clFigure = clVdDocument.FindFromHandle(clHandle, typeof(vdFigure)) as vdFigure;
            if (clFigure != null) clFigure.HighLight = bHighLight;
        }

        public static void DeleteEntity(vdDocument clVdDocument, vdHandle clHandle)
        {
            vdFigure clFigure = clVdDocument.FindFromHandle(clHandle, typeof(vdFigure)) as vdFigure;
            if (clFigure != null) clFigure.Deleted = true;
        }

        /// <summary>
        /// Markierung am Punkt (im Stand-in ein Kreis mit dem Radius)
        /// </summary>
        public static vdHandle CreateSphere(vdDocument clVdDocument, Point3D clPoint, double dRadius, string csLayer, Color clColor, CL_gtcXData clXData)
        {
            vdCircle clCircle = NewFigure<vdCircle>(clVdDocument);
            clCircle.Center = new gPoint(clPoint.X, clPoint.Y, clPoint.Z);
            clCircle.Radius = dRadius;
            clCircle.PenColor.SystemColor = clColor;
            return AddFigure(clVdDocument, clCircle, csLayer, clXData);
        }

        private static vdHandle CreatePolyline3D(vdDocument clVdDocument, PolyLine3D clPoly, VdConstFill? eFill, double dWidth, string csLayer, vdColor clColor, CL_gtcXData clXData)
        {
            vdPolyline clPline = NewFigure<vdPolyline>(clVdDocument);
            foreach (Point3D clPoint in clPoly) clPline.VertexList.Add(new gPoint(clPoint.X, clPoint.Y, clPoint.Z));
            clPline.Flag = clPoly.Closed ? VdConstPlineFlag.PlFlagCLOSE : VdConstPlineFlag.PlFlagOPEN;
            clPline.PenWidth = dWidth;
            clPline.PenColor = clColor;
            if (eFill.HasValue)
            {
                clPline.HatchProperties = new vdHatchProperties { FillMode = eFill.Value };
                clPline.HatchProperties.FillColor.SystemColor = clColor.SystemColor;
                clPline.HatchProperties.FillColor.ColorIndex = clColor.ColorIndex;
            }
            return AddFigure(clVdDocument, clPline, csLayer, clXData);
        }

        public static vdHandle CreatePolyline3D(vdDocument clVdDocument, PolyLine3D clPoly, VdConstFill eFill, double dWidth, string csLayer, Color clColor, CL_gtcXData clXData)
        {
            return CreatePolyline3D(clVdDocument, clPoly, eFill, dWidth, csLayer, new vdColor { SystemColor = clColor }, clXData);
        }

        public static vdHandle CreatePolyline3D(vdDocument clVdDocument, PolyLine3D clPoly, double dWidth, string csLayer, Color clColor, CL_gtcXData clXData)
        {
            return CreatePolyline3D(clVdDocument, clPoly, null, dWidth, csLayer, new vdColor { SystemColor = clColor }, clXData);
        }

        public static vdHandle CreatePolyline3D(vdDocument clVdDocument, PolyLine3D clPoly, VdConstFill eFill, double dWidth, string csLayer, Color clColor, string csLinetype, int nLinetypeScale, CL_gtcXData clXData)
        {
            return CreatePolyline3D(clVdDocument, clPoly, eFill, dWidth, csLayer, new vdColor { SystemColor = clColor }, clXData);
        }

        public static vdHandle CreatePolyline3D(vdDocument clVdDocument, PolyLine3D clPoly, double dWidth, string csLayer, Color clColor, string csLinetype, int nLinetypeScale, CL_gtcXData clXData)
        {
            return CreatePolyline3D(clVdDocument, clPoly, null, dWidth, csLayer, new vdColor { SystemColor = clColor }, clXData);
        }

        public static vdHandle CreatePolyline3D(vdDocument clVdDocument, PolyLine3D clPoly, double dPenWidth, string csLayer, int nColorIndex, CL_gtcXData clXData)
        {
            return CreatePolyline3D(clVdDocument, clPoly, null, dPenWidth, csLayer, new vdColor { ColorIndex = nColorIndex }, clXData);
        }

        /// <summary>
        /// Die Polylinie am nächsten Benutzerpunkt, mit diesem Punkt
        /// </summary>
        public static vdHandle GetPolygon(vdDocument clVdDocument, string csPrompt, out Point3D clPickedPoint)
        {
            gPoint clPt;
            clPickedPoint = null;
            clVdDocument.Prompt(csPrompt);
            StatusCode sc = clVdDocument.ActionUtility.getUserPoint(out clPt);
            clVdDocument.Prompt(null);
            if (sc != StatusCode.Success) return null;

            clPickedPoint = new Point3D(clPt.x, clPt.y, clPt.z);
            gPoint clPixel = clVdDocument.World2PixelMatrix.Transform(clPt);
            vdFigure clFigure = clVdDocument.ActiveLayOut.GetEntityFromPoint(new Point((int)clPixel.x, (int)clPixel.y), clVdDocument.ActiveLayOut.Render.GlobalProperties.PickSize, false);
            return clFigure is vdPolyline ? clFigure.Handle : null;
        }

        public static bool Is3DLineObject(vdFigure clFigure)
        {
            return clFigure is vdPolyline || clFigure is vdArc;
        }

        /// <summary>
        /// Die Punkte einer Polylinie bzw. eines Bogens (vom Anfang bis zum Ende, höchstens 5° je Teilstück)
        /// </summary>
        public static PolyLine3D GetPolyVekFromEntity(vdFigure clFigure, bool bWCS)
        {
            PolyLine3D clPoly = new PolyLine3D();
            vdPolyline clPline = clFigure as vdPolyline;
            vdArc clArc = clFigure as vdArc;
            if (clPline != null)
            {
                foreach (Vertex clVertex in clPline.VertexList) clPoly.Add(new Point3D(clVertex.x, clVertex.y, clVertex.z));
                clPoly.Closed = clPline.Flag == VdConstPlineFlag.PlFlagCLOSE;
            }
            else if (clArc != null)
            {
                double dSweep = (clArc.EndAngle - clArc.StartAngle) % (2 * Math.PI);
                if (dSweep <= 0.0) dSweep += 2 * Math.PI;
                int nParts = Math.Max(2, (int)Math.Ceiling(dSweep / (Math.PI / 36)));
                for (int i = 0; i <= nParts; i++)
                {
                    double dAngle = clArc.StartAngle + dSweep * i / nParts;
                    clPoly.Add(new Point3D(clArc.Center.x + clArc.Radius * Math.Cos(dAngle), clArc.Center.y + clArc.Radius * Math.Sin(dAngle), clArc.Center.z));
                }
            }
            else return null;
            return clPoly;
        }

        public static bool GetBlockRefInsertPosition(vdFigure clFigure, out Point3D clPoint)
        {
            vdInsert clInsert = clFigure as vdInsert;
            clPoint = clInsert == null ? null : new Point3D(clInsert.InsertionPoint.x, clInsert.InsertionPoint.y, clInsert.InsertionPoint.z);
            return clInsert != null;
        }

        /// <summary>
        /// Versetzt das Polygon im Grundriss um m_dAbstand nach links (m_bDoLinksVomPolygon) bzw. rechts; die Höhen bleiben.
        /// Die Ecken liegen im Schnitt der versetzten Kanten; clKanten[i].Pkt1 ist der i-te versetzte Punkt.
        /// </summary>
        public static bool Poly3D_Versetzen(PolyLine3D clPoly, out PolyLine3D clOutPoly, out List<Line3D> clKanten, CL_gtcPolyOffsetParameter clParameter)
        {
            clOutPoly = null;
            clKanten = new List<Line3D>();
            int n = clPoly.Count;
            if (n < 2) return false;

            double dAbstand = clParameter.m_bDoLinksVomPolygon ? clParameter.m_dAbstand : -clParameter.m_dAbstand;
            int nSegments = clPoly.Closed ? n : n - 1;
            List<LINE_2D> liOffset = new List<LINE_2D>();
            for (int s = 0; s < nSegments; s++)
            {
                Point3D a = clPoly[s], b = clPoly[(s + 1) % n];
                double dLen = a.Distance2D(b), dNx = -(b.Y - a.Y) / dLen * dAbstand, dNy = (b.X - a.X) / dLen * dAbstand;
                LINE_2D clLine = new LINE_2D();
                clLine.p1 = new Point3D(a.X + dNx, a.Y + dNy, a.Z);
                clLine.p2 = new Point3D(b.X + dNx, b.Y + dNy, b.Z);
                liOffset.Add(clLine);
            }

            clOutPoly = new PolyLine3D { Closed = clPoly.Closed };
            for (int i = 0; i < n; i++)
            {
                LINE_2D clIn = clPoly.Closed || i > 0 ? liOffset[(i - 1 + nSegments) % nSegments] : null;
                LINE_2D clOut = clPoly.Closed || i < n - 1 ? liOffset[i % nSegments] : null;
                Point3D clCorner = new Point3D(clOut != null ? clOut.p1 : clIn.p2);
                CLgtcTG.gtcIntersectionPosition ePosition = CLgtcTG.gtcIntersectionPosition.STD_OUT;
                if (clIn != null && clOut != null) CLgtcTG.intersect_ls_where(clIn, clOut, clCorner, ref ePosition);
                clCorner.Z = clPoly[i].Z;
                clOutPoly.Add(clCorner);
            }
            for (int i = 0; i < n; i++)
                clKanten.Add(new Line3D(clOutPoly[i], clOutPoly[i + 1 < n ? i + 1 : (clPoly.Closed ? 0 : i)]));
            return true;
        }

        /// <summary>
        /// Der nächstliegende Farbindex der Standard-CAD-Farbtabelle
        /// </summary>
        public static int ColorArgbToIndex(vdDocument clVdDocument, int nArgb)
        {
            Color clColor = Color.FromArgb(nArgb);
            return 1 + Enumerable.Range(0, s_IndexColors.Length).OrderBy(i => Math.Pow(s_IndexColors[i].R - clColor.R, 2)
                + Math.Pow(s_IndexColors[i].G - clColor.G, 2) + Math.Pow(s_IndexColors[i].B - clColor.B, 2)).First();
        }

        /// <summary>
        /// Die zuletzt dem aktiven Layout hinzugefügte Figur
        /// </summary>
        public static vdFigure LastEntity(vdDocument clVdDocument)
        {
            return clVdDocument.ActiveLayOut.Entities.LastOrDefault();
        }
    }
}
