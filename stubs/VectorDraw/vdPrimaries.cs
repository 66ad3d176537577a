// Stand-in für die CAD-Komponente VectorDraw (nicht in einer Registry verfügbar):
// Figur, Layer und Layout; ausgewählt wird in Weltkoordinaten (Pixel = Welt, siehe Matrix).
using System;
using System.Linq;
using VectorDraw.Geometry;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Render;

namespace VectorDraw.Professional.vdPrimaries
{
    public class vdFigure
    {
        public enum VisibilityEnum { Visible, Invisible }

        public vdHandle Handle { get; internal set; }
        public bool Deleted { get; set; }
        public bool HighLight { get; set; }
        public VisibilityEnum visibility { get; set; }
        public vdXProperties XProperties { get; } = new vdXProperties();
        public vdColor PenColor { get; set; } = new vdColor();
        public double PenWidth { get; set; }
        public vdLayer Layer { get; set; }
        internal vdDocument Document { get; private set; }

        public void SetUnRegisterDocument(vdDocument clDocument) { Document = clDocument; }

        /// <summary>
        /// Layer und Farbe aus dem Dokument übernehmen
        /// </summary>
        public void setDocumentDefaults()
        {
            Layer = Document.ActiveLayer;
            PenColor = new vdColor();
        }

        public void Invalidate() { }
        public void Update() { }

        /// <summary>
        /// Abstand im Grundriss zum Punkt; Figuren ohne Fangbereich liefern MaxValue
        /// </summary>
        internal virtual double Distance2D(gPoint clPoint) { return double.MaxValue; }
    }

    public class vdLayer
    {
        public string Name { get; set; }
        public bool Lock { get; set; }
        public bool Frozen { get; set; }
    }

    public class vdImageDef
    {
        public string FileName { get; set; }
    }

    public class vdLayout
    {
        private readonly vdDocument m_Document;

        internal vdLayout(vdDocument clDocument, string csName)
        {
            m_Document = clDocument;
            Name = csName;
            Entities = new vdEntities();
        }

        public string Name { get; set; }
        public vdEntities Entities { get; private set; }
        public vdViewport ActiveViewPort { get; set; }
        public VdConstSpaceMode SpaceMode { get; set; }
        public vdRender Render { get { return m_Document.ActiveActionRender; } }

        // die Ansicht: Mittelpunkt und Höhe
        public gPoint ViewCenter { get; set; } = new gPoint();
        public double ViewSize { get; set; } = 1.0;

        /// <summary>
        /// Die nächste sichtbare, nicht gelöschte Figur innerhalb von nPickSize Pixeln um den Punkt,
        /// bei gleichem Abstand die zuletzt hinzugefügte
        /// </summary>
        public vdFigure GetEntityFromPoint(System.Drawing.Point clPixel, int nPickSize, bool bReserved)
        {
            gPoint clPoint = new gPoint(clPixel.X, clPixel.Y);
            return Entities.AsEnumerable().Reverse().Where(f => !f.Deleted && f.visibility == vdFigure.VisibilityEnum.Visible)
                .Select(f => new { clFigure = f, dDist = f.Distance2D(clPoint) }).Where(c => c.dDist <= nPickSize)
                .OrderBy(c => c.dDist).Select(c => c.clFigure).FirstOrDefault();
        }
    }
}
