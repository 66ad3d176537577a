using VectorDraw.Geometry;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;

namespace obmeno.VD_Tools
{
    /// <summary>
    /// Merkt sich eine Ansicht (Mittelpunkt und Größe) und zeigt sie in einem Ansichtsfenster
    /// </summary>
    public class CL_VdView
    {
        private gPoint m_ViewCenter = new gPoint();
        private double m_dViewSize;

        // merkt sich die Ansicht des aktiven Layouts (csViewName: Name der gemerkten Ansicht)
        public void GetActiveLayOut(vdDocument vdDoc, string csViewName)
        {
            // A new gPoint is stored rather than the layout's own instance, so later panning
            // leaves the remembered center unchanged.
            m_ViewCenter = new gPoint(vdDoc.ActiveLayOut.ViewCenter);
            m_dViewSize = vdDoc.ActiveLayOut.ViewSize;
        }

        // zeigt die gemerkte Ansicht im aktiven Ansichtsfenster des aktiven Layouts
        public void SetActiveViewPort(vdDocument vdDoc)
        {
            vdViewport clVP = vdDoc.ActiveLayOut.ActiveViewPort;
            // A fresh gPoint per call keeps the viewport from sharing the stored instance.
            clVP.ViewCenter = new gPoint(m_ViewCenter);
            clVP.ViewSize = m_dViewSize;
        }
    }
}
