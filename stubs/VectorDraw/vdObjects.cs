// Stand-in für die CAD-Komponente VectorDraw (nicht in einer Registry verfügbar):
// das Dokument mit Layern, Layouts und Figuren; Benutzereingaben stellt der Aufrufer in eine Warteschlange.
using System;
using System.Collections.Generic;
using System.Linq;
using VectorDraw.Actions;
using VectorDraw.Geometry;
using VectorDraw.Professional.ActionUtilities;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Render;

namespace VectorDraw.Professional.vdObjects
{
    /// <summary>
    /// Kennung einer Figur, eindeutig im Dokument (verglichen wird das Objekt)
    /// </summary>
    public class vdHandle
    {
        internal vdHandle() { }
    }

    public class vdDocument
    {
        private readonly vdLayout m_Model;

        public vdDocument()
        {
            Layers = new vdLayers();
            ActiveLayer = Layers.Add("0");
            LayOuts = new vdLayouts(this);
            m_Model = new vdLayout(this, "Model");
            ActiveLayOut = m_Model;
            ActiveActionRender = new vdRender { GlobalProperties = GlobalRenderProperties };
            CommandAction = new vdCommandAction(this);
        }

        public vdLayers Layers { get; private set; }
        public vdLayer ActiveLayer { get; set; }
        public vdLayouts LayOuts { get; private set; }
        public vdLayout ActiveLayOut { get; set; }
        public vdColor ActivePenColor { get; } = new vdColor();
        public vdImages Images { get; } = new vdImages();
        public vdCommandAction CommandAction { get; private set; }
        public vdRender ActiveActionRender { get; private set; }
        public vdActionUtility ActionUtility { get; } = new vdActionUtility();
        public OsnapMode osnapMode { get; set; }
        public vdRenderGlobalProperties GlobalRenderProperties { get; } = new vdRenderGlobalProperties();
        public Matrix World2PixelMatrix { get; } = new Matrix();
        public Matrix Pixel2ViewMatrix { get; } = new Matrix();
        public Matrix View2WorldMatrix { get; } = new Matrix();

        /// <summary>
        /// Prompt and Redraw do nothing in this stub, whereas in VectorDraw they show the prompt
        /// text to the user and repaint the drawing.
        /// </summary>
        public void Prompt(string csPrompt) { }
        public void Redraw(bool bForce) { }

        /// <summary>
        /// Die Figur mit dieser Kennung aus allen Layouts, wenn sie vom verlangten Typ ist
        /// </summary>
        public object FindFromHandle(vdHandle clHandle, Type clType)
        {
            if (clHandle == null) return null;
            return Figures.FirstOrDefault(f => f.Handle == clHandle && clType.IsInstanceOfType(f));
        }

        internal IEnumerable<vdFigure> Figures
        {
            get { return new[] { m_Model }.Concat(LayOuts).SelectMany(l => l.Entities); }
        }
    }

    public class vdColor
    {
        public System.Drawing.Color SystemColor { get; set; }
        public int ColorIndex { get; set; }
        public byte AlphaBlending { get; set; }
    }

    public class vdHatchProperties
    {
        public VdConstFill FillMode { get; set; }
        public vdColor FillColor { get; } = new vdColor();
    }

    public class vdXProperty
    {
        public string Name { get; set; }
        public object PropValue { get; set; }
    }

    public class vdXProperties : List<vdXProperty> { }

    public class vdFilterObject
    {
        public vdStringArray Layers { get; } = new vdStringArray();
        public vdStringArray Types { get; } = new vdStringArray();
    }

    /// <summary>
    /// Benutzereingaben: die Punkte, an denen der Anwender klickt, stellt der Aufrufer (Host) mit QueueUserPoint bereit
    /// </summary>
    public class vdActionUtility
    {
        private readonly Queue<gPoint> m_UserPoints = new Queue<gPoint>();

        public void QueueUserPoint(gPoint clPoint) { m_UserPoints.Enqueue(clPoint); }

        /// <summary>
        /// Here a point comes only from points queued beforehand with QueueUserPoint, and an empty
        /// queue gives Cancel, whereas VectorDraw waits for the user to pick a point on screen.
        /// </summary>
        public StatusCode getUserPoint(out gPoint clPoint)
        {
            clPoint = m_UserPoints.Count > 0 ? m_UserPoints.Dequeue() : null;
            return clPoint != null ? StatusCode.Success : StatusCode.Cancel;
        }
    }
}

namespace VectorDraw.Professional.ActionUtilities
{
    using VectorDraw.Professional.vdFigures;
    using VectorDraw.Professional.vdObjects;

    public class vdCommandAction
    {
        private readonly vdDocument m_Document;

        internal vdCommandAction(vdDocument clDocument) { m_Document = clDocument; }

        /// <summary>
        /// Fügt dem aktiven Layout einen Bogen hinzu (Winkel im Bogenmaß, gegen den Uhrzeigersinn ab +X)
        /// </summary>
        public void CmdArc(gPoint clCenter, double dRadius, double dStartAngle, double dEndAngle)
        {
            vdArc clArc = new vdArc();
            clArc.SetUnRegisterDocument(m_Document);
            clArc.setDocumentDefaults();
            clArc.Center = new gPoint(clCenter);
            clArc.Radius = dRadius;
            clArc.StartAngle = dStartAngle;
            clArc.EndAngle = dEndAngle;
            m_Document.ActiveLayOut.Entities.AddItem(clArc);
        }

        /// <summary>
        /// Zoom has an empty body in this stub and leaves the view unchanged, unlike VectorDraw,
        /// where it changes the displayed view.
        /// </summary>
        public void Zoom(string csMode, int nParam1, int nParam2) { }
    }
}
