/*
 * Wraps one 3D coordinate together with its attribute record, a nested container of control points
 * and a list of integer keys, and places it in a VectorDraw document as a block insert. Draw and
 * DrawControlPoint store the handle of the inserted block in Attributes.m_VdHandle. Update with a
 * document, and the container's Remove and GetValue(vdHandle), depend on that handle to find the
 * figure again, so Draw must have run before the drawing can follow coordinate changes. The string
 * properties supply the coordinates with two decimals.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Forms;
using VectorDraw.Actions;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Render;
using gtc.GEO;
using LINQtoCSV;
using obmeno.Utilities;
using gtc.VDRAW;

namespace obmeno.Geo
{
    // ----------------------------------------------------------------------------
    // public class: CL_obmenoPoint
    // ----------------------------------------------------------------------------
    public class CL_obmenoPoint
    {
        /// <summary>
        /// The coordinate itself; Update changes this object in place through Set, so every holder
        /// of this reference sees the new values.
        /// </summary>
        public gtc.GEO.Point3D obmenoPoint
        {
            get;
            set;
        }

        // das obmeno-Attribut
        public CL_PaL_PointAttributes Attributes
        {
            get;
            set;
        }

        // Passpunktberechnung ------------------------------------
        // container for control points accessable     
        public CL_obmenoPointContainer ControlPoints
        {
            get;
            set;
        }

        // zugeordnete Dgm-Keys
        public List<int> KeysOfDedicatedDgms
        {
            // Keys of the Dgm entries this point is assigned to; the container's CountDgmPoints
            // counts the points whose list contains a given key.
            get;
            set;
        }
        // Passpunktberechnung ------------------------------------

        public CL_obmenoPoint()
        {
            obmenoPoint = new gtc.GEO.Point3D();
            Attributes = new CL_PaL_PointAttributes();

            // Passpunktberechnung
            ControlPoints = new CL_obmenoPointContainer();
            KeysOfDedicatedDgms = new List<int>();
        }

        // Zuweisung eines Punktobjektes
        public CL_obmenoPoint(gtc.GEO.Point3D clNewPoint)
        {
            // A separate Point3D object is created from the argument instead of storing the
            // caller's reference.
            obmenoPoint = new gtc.GEO.Point3D(clNewPoint);
            Attributes = new CL_PaL_PointAttributes();

            // Passpunktberechnung
            ControlPoints = new CL_obmenoPointContainer();
            KeysOfDedicatedDgms = new List<int>();
        }

        // Zuweisung eines Punktobjektes
        public CL_obmenoPoint(gtc.GEO.Point3D clNewPoint, string csPointNo, CL_obmenoPointSymbol clPointSymbol)
        {
            obmenoPoint = new gtc.GEO.Point3D(clNewPoint);
            Attributes = new CL_PaL_PointAttributes();

            // Passpunktberechnung
            ControlPoints = new CL_obmenoPointContainer();
            KeysOfDedicatedDgms = new List<int>();

            // Point number, code, layer, scale and symbol are taken from the arguments; the symbol
            // is stored as the relative path given, whereas the manager's factory keeps only the
            // file name.
            Attributes.PointNo = csPointNo;
            Attributes.Code = clPointSymbol.Code;
            Attributes.Layername = clPointSymbol.Layername;
            Attributes.Scale = clPointSymbol.Scale;
            Attributes.Symbol = clPointSymbol.PathRelative_Symbol;
        }

        // X2String
        public string X2String
        {
            get
            {
                // Formats with two fixed decimals in the current culture, e.g. X = 3.14159 gives
                // "3.14", or "3,14" where a comma is the decimal separator.
                return obmenoPoint.X.ToString("F2");
            }
        }

        // Y2String
        public string Y2String
        {
            get
            {
                return obmenoPoint.Y.ToString("F2");
            }
        }

        // Z2String
        public string Z2String
        {
            get
            {
                return obmenoPoint.Z.ToString("F2");
            }
        }

        // Passpunktberechnung ------------------------------------
        // public method to add a control point to the obmenoPoint
        public void AddControlPoint(CL_obmenoPoint clNewObmenoPoint)
        {
            // The container issues the next running key, so the same point object added twice ends
            // up under two different keys.
            ControlPoints.Add(clNewObmenoPoint);
        }

        // public method to add a list of control points to the obmenoPoint
        public void AddControlPoints(List<CL_obmenoPoint> clNewObmenoPoints)
        {
            // Elements are added in list order, each under a freshly issued key; an empty list
            // adds nothing.
            for (int nIndex = 0; nIndex < clNewObmenoPoints.Count; nIndex++)
                ControlPoints.Add(clNewObmenoPoints[nIndex]);
        }
        // Passpunktberechnung ------------------------------------

        // Aktualisieren eines Punktobjektes
        public void Update(gtc.GEO.Point3D clNewPoint)
        {
            // Only the stored data changes here; a figure already drawn stays where it is unless
            // the overload taking a vdDocument is used.
            obmenoPoint.Set(clNewPoint);
            Attributes.LastChangedAt = DateTime.Now;
        }

        // Aktualisieren eines Punktobjektes
        public void Update(gtc.GEO.Point3D clNewPoint, vdDocument clVdDocument)
        {
            obmenoPoint.Set(clNewPoint);
            Attributes.LastChangedAt = DateTime.Now;

            // Looks up the drawn figure through the attributes; if nothing has been drawn yet or
            // the figure is not a block insert, only the data is updated.
            vdInsert m_PointBlock = Attributes.VdrawFigure(clVdDocument) as vdInsert;
            if (m_PointBlock != null)
            {
                m_PointBlock.InsertionPoint.SetValue(clNewPoint.X, clNewPoint.Y, clNewPoint.Z);
                // Invalidate followed by Update makes VectorDraw recompute and repaint the insert
                // at its new insertion point.
                m_PointBlock.Invalidate();
                m_PointBlock.Update();
            }
        }

        // Draw a VD-Block to the Display
        public void Draw(vdDocument clVdDocument, string csBlockPktSymbol, string csApplicationName, string csTheme)
        {
            // Attaches the application name, the theme and the Point id from eOBMENO_XDataID as
            // extended data to the block about to be inserted.
            CL_gtcXData m_XData = new CL_gtcXData(csApplicationName, csTheme, (int)eOBMENO_XDataID.Point);

            vdHandle InsertHdl = null;
            // A non-blank point number is passed as the block's label; for a blank number, as with
            // control points created by the manager, the overload without a label is used.
            if (!String.IsNullOrWhiteSpace(Attributes.PointNo))
                InsertHdl = CL_gtcVDRAW.BlockInsert_HDL(clVdDocument, 
                                                        csBlockPktSymbol, 
                                                        obmenoPoint, 
                                                        Attributes.Scale, 
                                                        0.0,
                                                        Attributes.Layername,
                                                        Attributes.PointNo,
                                                        m_XData);
            else
                InsertHdl = CL_gtcVDRAW.BlockInsert_HDL(clVdDocument,
                                                        csBlockPktSymbol,
                                                        obmenoPoint,
                                                        Attributes.Scale,
                                                        0.0,
                                                        Attributes.Layername,
                                                        m_XData);
            // Overwrites any earlier handle, so drawing the same point twice leaves only the
            // newest insert reachable through the attributes.
            Attributes.m_VdHandle = InsertHdl;
        }

        /// <summary>
        /// Places a block at the passed Point's coordinates but takes scale, layer and label from
        /// this instance's Attributes; the resulting handle is stored on the passed Point, not on
        /// this one.
        /// </summary>
        public void DrawControlPoint(vdDocument clVdDocument, string csBlockPktSymbol, string csApplicationName, string csTheme, CL_obmenoPoint Point, eOBMENO_XDataID xData)
        {
            CL_gtcXData m_XData = new CL_gtcXData(csApplicationName, csTheme, (int)eOBMENO_XDataID.Point);

            vdHandle InsertHdl = null;
            if (!String.IsNullOrWhiteSpace(Attributes.PointNo))
                InsertHdl = CL_gtcVDRAW.BlockInsert_HDL(clVdDocument,
                                                        csBlockPktSymbol,
                                                        Point.obmenoPoint,
                                                        Attributes.Scale,
                                                        0.0,
                                                        Attributes.Layername,
                                                        Attributes.PointNo,
                                                        m_XData);
            else
                InsertHdl = CL_gtcVDRAW.BlockInsert_HDL(clVdDocument,
                                                        csBlockPktSymbol,
                                                        Point.obmenoPoint,
                                                        Attributes.Scale,
                                                        0.0,
                                                        Attributes.Layername,
                                                        m_XData);
            // Storing the handle on Point lets the container holding it find and delete this
            // insert through Remove or GetValue(vdHandle).
            Point.Attributes.m_VdHandle = InsertHdl;
        }
    }
}
