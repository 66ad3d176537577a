// Stand-in für die CAD-Komponente VectorDraw (nicht in einer Registry verfügbar):
// die Figurenarten, die obmeno und der gtc-Ersatz zeichnen.
using System;
using VectorDraw.Geometry;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Render;

namespace VectorDraw.Professional.vdFigures
{
    public class vdInsert : vdFigure
    {
        public gPoint InsertionPoint { get; set; } = new gPoint();
        public double Scale { get; set; } = 1.0;
        // die am Block angezeigte Beschriftung (z.B. die Punktnummer)
        public string Label { get; set; }

        internal override double Distance2D(gPoint clPoint)
        {
            return Math.Sqrt(Math.Pow(clPoint.x - InsertionPoint.x, 2) + Math.Pow(clPoint.y - InsertionPoint.y, 2));
        }
    }

    public class vdPolyline : vdFigure
    {
        public Vertexes VertexList { get; set; } = new Vertexes();
        public VdConstPlineFlag Flag { get; set; }
        public vdHatchProperties HatchProperties { get; set; }

        public void Reverse() { VertexList.Reverse(); }

        internal override double Distance2D(gPoint clPoint)
        {
            double dDist = double.MaxValue;
            int nSegments = Flag == VdConstPlineFlag.PlFlagCLOSE ? VertexList.Count : VertexList.Count - 1;
            for (int i = 0; i < nSegments; i++)
            {
                gPoint a = VertexList[i], b = VertexList[(i + 1) % VertexList.Count];
                double dx = b.x - a.x, dy = b.y - a.y, dLen2 = dx * dx + dy * dy;
                double t = dLen2 > 0.0 ? Math.Max(0.0, Math.Min(1.0, ((clPoint.x - a.x) * dx + (clPoint.y - a.y) * dy) / dLen2)) : 0.0;
                dDist = Math.Min(dDist, Math.Sqrt(Math.Pow(clPoint.x - a.x - t * dx, 2) + Math.Pow(clPoint.y - a.y - t * dy, 2)));
            }
            return dDist;
        }
    }

    public class vdCircle : vdFigure
    {
        public gPoint Center { get; set; } = new gPoint();
        public double Radius { get; set; }

        // zeichnet nur auf den Bildschirm; das Dokument bleibt unverändert
        public void Draw(vdRender clRender) { }

        internal override double Distance2D(gPoint clPoint)
        {
            return Math.Abs(Math.Sqrt(Math.Pow(clPoint.x - Center.x, 2) + Math.Pow(clPoint.y - Center.y, 2)) - Radius);
        }
    }

    /// <summary>
    /// Kreisbogen von StartAngle gegen den Uhrzeigersinn bis EndAngle (Bogenmaß ab +X)
    /// </summary>
    public class vdArc : vdCircle
    {
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }

        internal override double Distance2D(gPoint clPoint)
        {
            double dSweep = (EndAngle - StartAngle) % (2 * Math.PI);
            if (dSweep <= 0.0) dSweep += 2 * Math.PI;
            double dAngle = (Math.Atan2(clPoint.y - Center.y, clPoint.x - Center.x) - StartAngle) % (2 * Math.PI);
            if (dAngle < 0.0) dAngle += 2 * Math.PI;
            if (dAngle <= dSweep) return base.Distance2D(clPoint);
            double dToStart = Math.Sqrt(Math.Pow(clPoint.x - Center.x - Radius * Math.Cos(StartAngle), 2) + Math.Pow(clPoint.y - Center.y - Radius * Math.Sin(StartAngle), 2));
            double dToEnd = Math.Sqrt(Math.Pow(clPoint.x - Center.x - Radius * Math.Cos(EndAngle), 2) + Math.Pow(clPoint.y - Center.y - Radius * Math.Sin(EndAngle), 2));
            return Math.Min(dToStart, dToEnd);
        }
    }

    public class vdText : vdFigure
    {
        public string TextString { get; set; }
        public gPoint InsertionPoint { get; set; } = new gPoint();
        public double Height { get; set; }
        public VdConstHorJust HorJustify { get; set; }
        public VdConstVerJust VerJustify { get; set; }
        public double Rotation { get; set; }
    }

    public class vdImage : vdFigure
    {
        public gPoint InsertionPoint { get; set; } = new gPoint();
        public vdImageDef ImageDefinition { get; set; }
        public double Height { get; set; } = 1.0;
        public double ImageScale { get; set; } = 1.0;
        public VdConstImg Display { get; set; }

        // die Breite folgt aus der Höhe und dem Seitenverhältnis des Bildes
        public double Width
        {
            get
            {
                using (System.Drawing.Image clImage = System.Drawing.Image.FromFile(ImageDefinition.FileName))
                    return Height * clImage.Width / clImage.Height;
            }
        }
    }

    public class vdViewport : vdFigure
    {
        public gPoint Center { get; set; } = new gPoint();
        public double Width { get; set; }
        public double Height { get; set; }
        // die im Ansichtsfenster gezeigte Ansicht
        public gPoint ViewCenter { get; set; } = new gPoint();
        public double ViewSize { get; set; }
    }

    /// <summary>
    /// Schraffur (wird über ihren Typnamen "vdPolyhatch" gefiltert)
    /// </summary>
    public class vdPolyhatch : vdFigure { }
}
