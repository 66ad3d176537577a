/*
 * Issues unique point-number strings and holds the layer and description defaults that are copied
 * into newly created points. m_UsedPointNo is the shared registry: NewPointNo,
 * PreviewOfNextPointNo and VerifyPointNo read it, while NewPointNo, AddPointNo and the container's
 * Draw methods add to it. Numbers are produced either as a plain counter ("1", "2") or, when
 * automatic numbering is off, as PointName, an underscore and a second counter ("A_1"). Layer and
 * description each pair a flag with a text, and their setters keep the two consistent.
 */
using gtc.GEO;
using LINQtoCSV;
using obmeno.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Render;

namespace obmeno.Geo
{
    public class CL_obmenoPointManager
    {
        // internal variables
        internal string m_csPointName = string.Empty;
        /// <summary>
        /// Counter for the named mode, exposed as PunktNo; m_nDefaultPointNo is the counter for the
        /// plain mode. Both start at 1 and are only ever increased.
        /// </summary>
        internal int m_nPointNo = 1;
        internal int m_nDefaultPointNo = 1;
        internal bool m_bPunktNo_Auto = true;
        internal bool m_bNoDescription = true;
        internal string m_csDescriptionText = string.Empty;
        internal bool m_bLayer_Auto = true;
        internal string m_csLayername = string.Empty;
        /// <summary>
        /// Used numbers as strings; both modes share this list, and their formats differ, so "5"
        /// and "A_5" never collide.
        /// </summary>
        internal List<string> m_UsedPointNo = new List<string>();

        // default constructor
        public CL_obmenoPointManager()
        {
        }

        // manage PointNo
        public bool PunktNo_Auto
        {
            get { return m_bPunktNo_Auto; }
            set { m_bPunktNo_Auto = value; }
        }

        public int PunktNo
        {
            get { return m_nPointNo; }
            set { m_nPointNo = value; }
        }

        public string PointName
        {
            get { return m_csPointName; }
            set { m_csPointName = value; }
        }

        /// <summary>
        /// Loops until a free string appears, advancing the active counter past every used one:
        /// with m_nDefaultPointNo at 3 and "3" and "4" used, it returns "5", leaves the counter at
        /// 6 and registers "5". Each read consumes a number.
        /// </summary>
        public string NewPointNo
        {
            get
            {
                string csNewPointNo = string.Empty;
                do
                {
                    if (m_bPunktNo_Auto)
                        csNewPointNo = string.Format("{0}", m_nDefaultPointNo++);
                    else
                        csNewPointNo = string.Format("{0}_{1}", m_csPointName, m_nPointNo++);
                }
                while (m_UsedPointNo.Contains(csNewPointNo));

                m_UsedPointNo.Add(csNewPointNo);
                return csNewPointNo;
            }
        }

        public string PreviewOfNextPointNo
        {
            get
            {
                string csNewPointNo = string.Empty;
                // Works on copies of both counters and registers nothing, so the result equals
                // what NewPointNo returns next as long as the list, mode and name stay unchanged.
                int nDefaultPointNo = m_nDefaultPointNo;
                int nPointNo = m_nPointNo;
                do
                {
                    if (m_bPunktNo_Auto)
                        csNewPointNo = string.Format("{0}", nDefaultPointNo++);
                    else
                        csNewPointNo = string.Format("{0}_{1}", m_csPointName, nPointNo++);
                }
                while (m_UsedPointNo.Contains(csNewPointNo));

                return csNewPointNo;
            }
        }

        // manage Layer
        public bool DoAutoLayer
        {
            get { return m_bLayer_Auto; }
            set 
            { 
                m_bLayer_Auto = value;
                // Switching back to automatic drops any custom layer name.
                if (m_bLayer_Auto) m_csLayername = string.Empty;
            }
        }

        public string Layername
        {
            get { return m_csLayername; }
            set 
            { 
                m_csLayername = value;
                // A blank name turns automatic layer mode on and a non-blank one turns it off, so
                // the flag and the name never disagree.
                m_bLayer_Auto = string.IsNullOrWhiteSpace(m_csLayername);
            }
        }

        public string ActualLayername(string csStandardLayername)
        {
            // E.g. with Layername set to "Survey", ActualLayername("Points") returns "Survey";
            // after DoAutoLayer = true it returns "Points".
            return m_bLayer_Auto ? csStandardLayername : m_csLayername;
        }

        // manage Description
        public bool DoNoDescription
        {
            get { return m_bNoDescription; }
            set 
            { 
                m_bNoDescription = value;
                if (m_bNoDescription) m_csDescriptionText = string.Empty;
            }
        }

        public string DescriptionText
        {
            get { return m_csDescriptionText; }
            set 
            { 
                m_csDescriptionText = value;
                // Same rule as Layername: blank text means no description, and ActualDescription
                // then returns an empty string.
                m_bNoDescription = string.IsNullOrWhiteSpace(m_csDescriptionText);
            }
        }

        public string ActualDescription()
        {
            return m_bNoDescription ? string.Empty : m_csDescriptionText;
        }

        public bool VerifyPointNo(string _csPointName, ref int _nStartIndex)
        {
            string csPointName = _csPointName;
            int nStartIndex = _nStartIndex;
            string csNewPointNo = string.Empty;

            do
            {
                // Searches for the first free name_index from the given start; nothing is
                // registered here.
                csNewPointNo = string.Format("{0}_{1}", csPointName, nStartIndex++);
            }
            while (m_UsedPointNo.Contains(csNewPointNo));

            // correcturterm
            nStartIndex--;

            // The loop leaves nStartIndex one past the free index, hence the decrement before this
            // line. Example: with "A_1" and "A_2" used and a start of 1, it tries A_1, A_2 and
            // A_3, ends at 4, is corrected to 3, returns false and writes 3 back; it returns true
            // only if the start index itself was free.
            bool bOK = (nStartIndex == _nStartIndex);
            _nStartIndex = nStartIndex;
            return bOK;
        }

        // point management
        public CL_obmenoPoint GetNew_obmenoPoint(Point3D clPoint, CL_obmenoPointSymbol cl_obmenoPointSymbol,  string csPrecision, string csDevice)
        {
            CL_obmenoPoint m_ObmenoPoint = new CL_obmenoPoint(clPoint);
            // Reading NewPointNo both generates and registers the number, so each created point
            // consumes one, even if the point is later discarded.
            m_ObmenoPoint.Attributes.PointNo = NewPointNo;
            m_ObmenoPoint.Attributes.Code = cl_obmenoPointSymbol.Code;
            m_ObmenoPoint.Attributes.Scale = cl_obmenoPointSymbol.Scale;
            // The layer follows the manager's override when automatic layer mode is off.
            m_ObmenoPoint.Attributes.Layername = ActualLayername(cl_obmenoPointSymbol.Layername);
            // Only the file name of the symbol's relative path is stored; the container resolves
            // it back through FullFilenameBySymbol.
            m_ObmenoPoint.Attributes.Symbol = Path.GetFileName(cl_obmenoPointSymbol.PathRelative_Symbol);
            m_ObmenoPoint.Attributes.Description = ActualDescription();
            m_ObmenoPoint.Attributes.Precision = csPrecision;
            m_ObmenoPoint.Attributes.DeviceInfo = csDevice;
            m_ObmenoPoint.Attributes.CreatedAt = DateTime.Now;
            m_ObmenoPoint.Attributes.LastChangedAt = DateTime.Now;

            return m_ObmenoPoint;
        }

        // control points dont need a PointNo
        public CL_obmenoPoint GetNew_ControlPoint(Point3D clPoint, CL_obmenoPointSymbol cl_obmenoPointSymbol, string csPrecision, string csDevice)
        {
            CL_obmenoPoint m_ObmenoPoint = new CL_obmenoPoint(clPoint);
            // An empty number uses no counter value and makes Draw insert the block without a
            // label; Symbol is not assigned, so it keeps whatever the attributes constructor sets.
            m_ObmenoPoint.Attributes.PointNo = string.Empty;
            m_ObmenoPoint.Attributes.Code = cl_obmenoPointSymbol.Code;
            m_ObmenoPoint.Attributes.Scale = cl_obmenoPointSymbol.Scale;
            m_ObmenoPoint.Attributes.Layername = ActualLayername(cl_obmenoPointSymbol.Layername);
            m_ObmenoPoint.Attributes.Description = ActualDescription();
            m_ObmenoPoint.Attributes.Precision = csPrecision;
            m_ObmenoPoint.Attributes.DeviceInfo = csDevice;
            m_ObmenoPoint.Attributes.CreatedAt = DateTime.Now;
            m_ObmenoPoint.Attributes.LastChangedAt = DateTime.Now;

            return m_ObmenoPoint;
        }

        public CL_obmenoPoint GetNew_obmenoPoint(Point3D clPoint, CL_obmenoPointSymbol cl_obmenoPointSymbol, string csPrecision, string csDevice, eOBMENO_XDataID eOBMENO_XData)
        {
            CL_obmenoPoint m_ObmenoPoint = new CL_obmenoPoint(clPoint);
            m_ObmenoPoint.Attributes.PointNo = NewPointNo;
            m_ObmenoPoint.Attributes.Code = cl_obmenoPointSymbol.Code;
            m_ObmenoPoint.Attributes.Scale = cl_obmenoPointSymbol.Scale;
            // Same as the first factory, plus the XData id stored in the attributes.
            m_ObmenoPoint.Attributes.obmenoXDataID = eOBMENO_XData;
            m_ObmenoPoint.Attributes.Layername = ActualLayername(cl_obmenoPointSymbol.Layername);
            m_ObmenoPoint.Attributes.Symbol = Path.GetFileName(cl_obmenoPointSymbol.PathRelative_Symbol);
            m_ObmenoPoint.Attributes.Description = ActualDescription();
            m_ObmenoPoint.Attributes.Precision = csPrecision;
            m_ObmenoPoint.Attributes.DeviceInfo = csDevice;
            m_ObmenoPoint.Attributes.CreatedAt = DateTime.Now;
            m_ObmenoPoint.Attributes.LastChangedAt = DateTime.Now;

            return m_ObmenoPoint;
        }

        public bool Contains(string csNewPointNo)
        {
            return m_UsedPointNo.Contains(csNewPointNo);
        }

        public void AddPointNo(string csNewPointNo)
        {
            // Prevents duplicates, in the same way that the container's Draw records numbers.
            if (!m_UsedPointNo.Contains(csNewPointNo))
                m_UsedPointNo.Add(csNewPointNo);
        }

        public void RemovePointNo(string csPointNo)
        {
            // Frees a number, but the counters never step back, so NewPointNo will not reissue a
            // number below its current counter; VerifyPointNo or manual entry can reuse it.
            m_UsedPointNo.Remove(csPointNo);
        }

        public void RemovePointNo(CL_obmenoPoint clObmenoPoint)
        {
            m_UsedPointNo.Remove(clObmenoPoint.Attributes.PointNo);
        }
    }
}
