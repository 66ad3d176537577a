/*
 * Holds a point's attributes in a form XmlSerializer can write and read. The drawing handle of the
 * point's block is marked XmlIgnore, so it is null after reading back from XML until it is set
 * again.
 */
using System;
using System.Xml.Serialization;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace obmeno.Geo
{
    // ----------------------------------------------------------------------------
    // public class: CL_PaL_PointAttributes
    // ----------------------------------------------------------------------------
    public class CL_PaL_PointAttributes
    {
        /// <summary>
        /// Defaults to Point, so a new attributes object carries the point id unless obmenoXDataID
        /// is set.
        /// </summary>
        private eOBMENO_XDataID m_eXDataID = eOBMENO_XDataID.Point;

        public string PointNo { get; set; }
        public string Code { get; set; }
        public string Layername { get; set; }
        public double Scale { get; set; }
        public string Symbol { get; set; }
        public string Description { get; set; }
        public string Precision { get; set; }
        public string DeviceInfo { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime LastChangedAt { get; set; }

        /// <summary>
        /// A public read/write property, so XmlSerializer writes and restores the id along with the
        /// other attributes.
        /// </summary>
        public eOBMENO_XDataID obmenoXDataID
        {
            get { return m_eXDataID; }
            set { m_eXDataID = value; }
        }

        // Handle des Blockes in der Zeichnung (wird nicht gespeichert)
        [XmlIgnore]
        public vdHandle m_VdHandle = null;

        // die Figur des Punktes in der Zeichnung, null wenn keine
        public vdFigure VdrawFigure(vdDocument clVdDocument)
        {
            // The 'as' cast gives null whenever the found object is not a vdFigure.
            return clVdDocument.FindFromHandle(m_VdHandle, typeof(vdFigure)) as vdFigure;
        }
    }
}
