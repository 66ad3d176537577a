/*
 * Stores points in a serializable dictionary under integer keys issued by a running counter, and
 * keeps the VectorDraw figures in step when points are removed or redrawn. Lookups by handle, key
 * or coordinate are linear scans that return the first match or null. Removal deletes the drawn
 * figure located through the point's handle, empties the point's control-point container and drops
 * the entry. The Draw methods resolve each point's symbol file through a symbol collection, draw
 * the point, and can record its point number in a CL_obmenoPointManager so that later numbering
 * skips it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
using System.IO;
using LINQtoCSV;
using obmeno.Utilities;
using gtc.VDRAW;

namespace obmeno.Geo
{
    // ----------------------------------------------------------------------------
    // public class: CL_obmenoPointContainer
    // ----------------------------------------------------------------------------
    public class CL_obmenoPointContainer
    {
        // internal variables
        private int m_nMaxKey = 0;
        /// <summary>
        /// m_nMaxKey is the highest key issued so far; keys start at 1 and are not handed out again
        /// after a removal, so the key sequence can have gaps.
        /// </summary>
        private SerializableDictionary<int, CL_obmenoPoint> m_PointsContainer = new SerializableDictionary<int, CL_obmenoPoint>();

        // public constructor
        public CL_obmenoPointContainer()
        {
        }

        public SerializableDictionary<int, CL_obmenoPoint> PointEntries
        {
            get { return m_PointsContainer; }
            // Replacing the dictionary does not adjust MaxKey; if MaxKey is lower than a key
            // already present, a later Add can produce a key that already exists.
            set { m_PointsContainer = value; }
        }

        public int MaxKey
        {
            get { return m_nMaxKey; }
            set { m_nMaxKey = value; }
        }

        public int NewKey
        {
            // Each read advances the counter: with MaxKey 4, reading NewKey returns 5 and leaves
            // MaxKey at 5, so any read, even for display, consumes a key.
            get { return ++m_nMaxKey; }
        }

        public void Add(CL_obmenoPoint clPointEntry)
        {
            m_PointsContainer.Add(NewKey, clPointEntry);
        }

        private void Remove(KeyValuePair<int, CL_obmenoPoint> clPointEntry, vdDocument VdDocument)
        {
            // A point that was never drawn has no handle and skips the document step.
            if (clPointEntry.Value.Attributes.m_VdHandle != null)
            {
                vdFigure m_VdFigure = VdDocument.FindFromHandle(clPointEntry.Value.Attributes.m_VdHandle, typeof(vdFigure)) as vdFigure;
                if (m_VdFigure != null)
                {
                    // Marking the figure Deleted, then invalidating, updating and redrawing the
                    // whole document removes it from view; this redraw runs once per removed
                    // point.
                    m_VdFigure.Deleted = true;
                    m_VdFigure.Invalidate();
                    m_VdFigure.Update();
                    VdDocument.Redraw(true);
                }
            }

            // delete here all control points if any
            clPointEntry.Value.ControlPoints.PointEntries.Clear();            
            m_PointsContainer.Remove(clPointEntry.Key);
        }

        public void Remove(gtc.GEO.Point3D clPoint, vdDocument VdDocument)
        {
            foreach (KeyValuePair<int, CL_obmenoPoint> clPointEntry in m_PointsContainer)
            {
                // Compares with Point3D.Equals; only the first matching entry is removed, even if
                // several points share these coordinates.
                if (clPointEntry.Value.obmenoPoint.Equals(clPoint))
                {
                    Remove(clPointEntry, VdDocument);
                    // Returning right after the removal keeps the foreach from advancing over a
                    // dictionary that has just changed.
                    return;
                }
            }
        }

        public void Remove(CL_obmenoPoint clObmenoPoint, vdDocument VdDocument)
        {
            foreach (KeyValuePair<int, CL_obmenoPoint> clPointEntry in m_PointsContainer)
            {
                // Reference comparison: CL_obmenoPoint declares no == operator, so only the same
                // object matches, not a point with equal data.
                if (clPointEntry.Value == clObmenoPoint)
                {
                    Remove(clPointEntry, VdDocument);
                    return;
                }
            }
        }

        public void RemoveAll(vdDocument VdDocument)
        {
            while (m_PointsContainer.Count > 0)
            {
                // Repeatedly removes the current first element until the count is zero, which
                // avoids changing the dictionary inside a foreach; each step deletes that point's
                // figure and redraws.
                Remove(m_PointsContainer.ElementAt(0), VdDocument);
            }
        }

        public int CountDgmPoints(int nDgmKey)
        {
            int nCount = 0;
            foreach (KeyValuePair<int, CL_obmenoPoint> clKeyPoint in m_PointsContainer)
            {
                // Example: entries whose key lists are [1, 2], [2] and [3] give 2 for nDgmKey 2
                // and 0 for nDgmKey 5.
                if (clKeyPoint.Value.KeysOfDedicatedDgms.Contains(nDgmKey)) nCount++;
            }
            return nCount;
        }

        public CL_obmenoPoint GetValue(vdHandle _VdHandle)
        {
            foreach (KeyValuePair<int, CL_obmenoPoint> clPointEntry in m_PointsContainer)
            {
                // Returns the first point whose stored handle equals the argument; handles are set
                // by the point's Draw.
                if (clPointEntry.Value.Attributes.m_VdHandle == _VdHandle) return clPointEntry.Value;
            }

            return null;
        }

        public CL_obmenoPoint GetValue(int nKey)
        {
            foreach (KeyValuePair<int, CL_obmenoPoint> clPointEntry in m_PointsContainer)
            {
                // Scans the entries instead of indexing the dictionary, so a missing key returns
                // null.
                if (clPointEntry.Key.Equals(nKey)) return clPointEntry.Value;
            }

            return null;
        }

        public CL_obmenoPoint GetValue(gtc.GEO.Point3D clPoint)
        {
            foreach (KeyValuePair<int, CL_obmenoPoint> clPointEntry in m_PointsContainer)
            {
                if (clPointEntry.Value.obmenoPoint.Equals(clPoint)) return clPointEntry.Value;
            }

            return null;
        }

        public void SetValue(int nKey, CL_obmenoPoint clPointEntry)
        {
            // The indexer inserts or replaces the entry and leaves MaxKey unchanged, so keys above
            // MaxKey are not reserved against NewKey.
            m_PointsContainer[nKey] = clPointEntry;
        }

        public void Update_Z_Value(double dNewZ)
        {
            // Sets the same Z on every point and stamps each one; drawn figures are not moved.
            foreach (CL_obmenoPoint clPointEntry in m_PointsContainer.Values)
            {
                clPointEntry.obmenoPoint.Z = dNewZ;
                clPointEntry.Attributes.LastChangedAt = DateTime.Now;
            }
        }

        public void Update(gtc.GEO.Point3D clOldPoint, gtc.GEO.Point3D clNewPoint)
        {
            foreach (KeyValuePair<int, CL_obmenoPoint> clPointEntry in m_PointsContainer)
            {
                // Only the first point equal to clOldPoint is moved, in place, and its figure is
                // not updated.
                if (clPointEntry.Value.obmenoPoint.Equals(clOldPoint))
                {
                    clPointEntry.Value.obmenoPoint.Set(clNewPoint);
                    clPointEntry.Value.Attributes.LastChangedAt = DateTime.Now;
                    return;
                }
            }
        }

        public void Draw(vdDocument clVdDocument, CL_obmenoPointSymbolCollection clPointSymbolCollection, string csApplicationName, string csTheme)
        {
            foreach (int nKey in m_PointsContainer.Keys)
            {
                // The symbol file is chosen by code only, and unlike the overload below, no point
                // numbers are recorded.
                CL_obmenoPoint m_ObmenoPoint = GetValue(nKey);
                string csSymbolFilename = clPointSymbolCollection.FullFilenameByCode(m_ObmenoPoint.Attributes.Code);

                m_ObmenoPoint.Draw(clVdDocument, 
                                csSymbolFilename, 
                                csApplicationName, 
                                csTheme);
            }
        }

        public void Draw(vdDocument clVdDocument, CL_obmenoPointManager clPointManager, CL_obmenoPointSymbolCollection clPointSymbolCollection, string csApplicationName, string csTheme)
        {
            // Iterating a snapshot of the keys lets entries be removed inside the loop without
            // breaking the enumeration.
            foreach (int nKey in m_PointsContainer.Keys.ToList())
            {
                CL_obmenoPoint clObmenoPoint = GetValue(nKey);

                // A null value means a key is stored without a point; every entry holding null is
                // removed, iterating over a snapshot of the pairs.
                if (clObmenoPoint == null)
                {
                    // delete points with invalid key or where key is not linked to a valid CL_ObmenoPoint
                    foreach (KeyValuePair<int, CL_obmenoPoint> m_pKeyValuePair in m_PointsContainer.ToList())
                    {
                        if (m_pKeyValuePair.Value == clObmenoPoint)
                            m_PointsContainer.Remove(m_pKeyValuePair.Key);
                    }
                }
                else
                {
                    string m_sPointSymbolFilename = string.Empty;

                    // The point's own symbol file is preferred only if it is set and its resolved
                    // path exists on disk; otherwise the file registered for its code is used.
                    if (!String.IsNullOrEmpty(clObmenoPoint.Attributes.Symbol) && File.Exists(clPointSymbolCollection.FullFilenameBySymbol(clObmenoPoint.Attributes.Symbol)))
                        m_sPointSymbolFilename = clPointSymbolCollection.FullFilenameBySymbol(clObmenoPoint.Attributes.Symbol);
                    else
                        m_sPointSymbolFilename = clPointSymbolCollection.FullFilenameByCode(clObmenoPoint.Attributes.Code);

                    clObmenoPoint.Draw(clVdDocument,
                                    m_sPointSymbolFilename,
                                    csApplicationName,
                                    csTheme);

                    // Records the drawn point's number in the manager so NewPointNo skips it; a
                    // number already listed is not added twice, and an empty number is recorded
                    // like any other.
                    if (clPointManager != null && !clPointManager.m_UsedPointNo.Contains(clObmenoPoint.Attributes.PointNo))
                        clPointManager.m_UsedPointNo.Add(clObmenoPoint.Attributes.PointNo); // list was not updated if the point has the default pointNo
                }
            }
        }

        public void DrawNew(vdDocument clVdDocument, CL_obmenoPointManager clPointManager, CL_obmenoPointSymbolCollection clPointSymbolCollection, string csApplicationName, string csTheme)
        {
            // Enumerates the live key collection, so nothing in this loop may add or remove
            // entries; null values are not filtered out.
            foreach (int nKey in m_PointsContainer.Keys)
            {
                CL_obmenoPoint clObmenoPoint = GetValue(nKey);

                string m_sPointSymbolFilename = string.Empty;
                // Unlike Draw, the symbol path is used whenever Symbol is set, without checking
                // that the file exists.
                if (String.IsNullOrEmpty(clObmenoPoint.Attributes.Symbol))
                    m_sPointSymbolFilename = clPointSymbolCollection.FullFilenameByCode(clObmenoPoint.Attributes.Code);
                else
                    m_sPointSymbolFilename = clPointSymbolCollection.FullFilenameBySymbol(clObmenoPoint.Attributes.Symbol);

                clObmenoPoint.Draw(clVdDocument,
                                m_sPointSymbolFilename,
                                csApplicationName,
                                csTheme);

                if (clPointManager != null && !clPointManager.m_UsedPointNo.Contains(clObmenoPoint.Attributes.PointNo))
                    clPointManager.m_UsedPointNo.Add(clObmenoPoint.Attributes.PointNo); // list was not updated if the point has the default pointNo
            }
        }
    }
}
