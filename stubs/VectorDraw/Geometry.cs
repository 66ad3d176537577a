// Stand-in für die CAD-Komponente VectorDraw (nicht in einer Registry verfügbar):
// nur die Typen und Member, die obmeno und der gtc-Ersatz aufrufen; keine Darstellung, kein Dateiformat, keine Oberfläche.
using System.Collections.Generic;

namespace VectorDraw.Actions
{
    public enum StatusCode { Success, Cancel }
}

namespace VectorDraw.Geometry
{
    public class gPoint
    {
        public double x, y, z;

        public gPoint() { }
        public gPoint(double dX, double dY) : this(dX, dY, 0.0) { }
        public gPoint(double dX, double dY, double dZ) { SetValue(dX, dY, dZ); }
        public gPoint(gPoint clPoint) : this(clPoint.x, clPoint.y, clPoint.z) { }

        public void SetValue(double dX, double dY, double dZ) { x = dX; y = dY; z = dZ; }
    }

    public class Vertex : gPoint
    {
        public Vertex(gPoint clPoint) : base(clPoint) { }
    }

    public class Vertexes : List<Vertex>
    {
        public void Add(gPoint clPoint) { base.Add(new Vertex(clPoint)); }
        public void InsertAt(int nIndex, Vertex clVertex) { Insert(nIndex, clVertex); }
    }

    [System.Flags]
    public enum OsnapMode { NONE = 0, END = 1, CEN = 2, NODE = 4, INTERS = 8 }

    /// <summary>
    /// Transformation zwischen Welt-, Ansichts- und Pixelkoordinaten; im Stand-in die Einheitsmatrix
    /// </summary>
    public class Matrix
    {
        public gPoint Transform(gPoint clPoint) { return new gPoint(clPoint); }
        public void TransformPt(gPoint clSource, gPoint clDest) { clDest.SetValue(clSource.x, clSource.y, clSource.z); }
    }
}

namespace VectorDraw.Professional.Constants
{
    public enum VdConstPlineFlag { PlFlagOPEN = 0, PlFlagCLOSE = 1, Open = PlFlagOPEN, Closed = PlFlagCLOSE }
    public enum VdConstFill { VdFillModeNone, VdFillModeSolid, VdFillModeColor }
    public enum VdConstImg { VdImgShowNoWipe, VdImgShowTransparent }
    public enum VdConstHorJust { VdTextHorLeft }
    public enum VdConstVerJust { VdTextVerBase }
    public enum VdConstSpaceMode { vdViewPaper, vdPaperSpace }
}

namespace VectorDraw.Render
{
    public class vdRenderGlobalProperties
    {
        public enum SelectionPreviewFlags { None, BackgroundFigures }

        public System.Drawing.Color OsnapColor { get; set; }
        public SelectionPreviewFlags SelectionPreview { get; set; }
        public int PickSize { get; set; } = 5;
    }

    public class vdRender
    {
        public double PixelSize { get; set; }
        public vdRenderGlobalProperties GlobalProperties { get; set; }
    }
}
