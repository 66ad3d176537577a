using System;
using System.Xml.Serialization;
using gtc.VDRAW;
using VectorDraw.Professional.vdObjects;

namespace obmeno.Geo
{
    /// <summary>
    /// Attribute einer Linie
    /// </summary>
    public class CL_PaL_LineAttributes
    {
        public string Code { get; set; }
        public double Width { get; set; }
        public string Layername { get; set; }
        public CL_gtcColor gtcColor { get; set; }
        public string Description { get; set; }
        public string Symbol { get; set; }
        /// <summary>
        /// ChangeToArea sets Closed together with IsArea. TurnOffArea clears only IsArea, so a
        /// former area stays closed.
        /// </summary>
        public bool Closed { get; set; }
        public bool IsArea { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime LastChangedAt { get; set; }

        /// <summary>
        /// Handle der Polylinie in der Zeichnung (wird nicht gespeichert)
        /// </summary>
        [XmlIgnore]
        public vdHandle m_VdHandle = null;

        /// <summary>
        /// derselbe Handle
        /// </summary>
        public vdHandle VdrawHandle
        {
            // This is null until the line is drawn. Every Draw of the line replaces it with the
            // new entity's handle.
            get { return m_VdHandle; }
        }
    }
}
