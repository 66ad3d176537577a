/*
 * Keeps lines in a serializable dictionary keyed by integers that NewKey hands out in rising
 * order. Lookups scan the entries linearly, either by key or by drawing handle, and the handle of
 * a line or of any of its control points finds that line. Removal deletes the line's drawn entity,
 * empties its control points through their container and then drops the entry. The draw methods
 * forward to each line, and one variant also collects the point numbers of all control points into
 * a point manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using gtc;
using gtc.DGM;
using gtc.GEO;
using VectorDraw.Actions;
using VectorDraw.Geometry;
using VectorDraw.Professional.ActionUtilities;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;


using obmeno.Utilities;

namespace obmeno.Geo
{
    public class CL_obmenoLineContainer
    {
        /// <summary>
        /// Highest key issued so far; NewKey pre-increments it, so starting from 0 the first key is
        /// 1. SetValue does not update it, so callers that choose their own keys must keep MaxKey
        /// at or above them for NewKey to stay unique.
        /// </summary>
        int m_nMaxKey = 0;

        /// <summary>
        /// Lines of the container with their keys
        /// </summary>
        SerializableDictionary<int, CL_obmenoLine> m_LinesContainer = new SerializableDictionary<int, CL_obmenoLine>();

        /// <summary>
        /// Parameterless ctor
        /// </summary>
        public CL_obmenoLineContainer()
        {
           
        }

        /// <summary>
        /// Exposes the dictionary itself; assigning a new one replaces all lines without touching
        /// MaxKey.
        /// </summary>
        public SerializableDictionary<int, CL_obmenoLine> LineEntries
        {
            get { return m_LinesContainer; }
            set { m_LinesContainer = value; }
        }

        public int MaxKey
        {
            get { return this.m_nMaxKey; }
            set { this.m_nMaxKey = value; }
        }



        #region methods
        /// <summary>
        /// Every read consumes a key: with MaxKey at 7, the next read returns 8 and leaves MaxKey
        /// at 8.
        /// </summary>
        public int NewKey
        {
            get { return ++this.m_nMaxKey; }
        }

        /// <summary>
        /// Counts the points of all the lines within a Dgm-Model
        /// </summary>
        /// <param name="nDgmKey"></param>
        /// <returns></returns>
        public int CountDgmPoints(int nDgmKey)
        {
            // Sums polyline vertex counts, not control points, over lines whose DGM key list
            // contains nDgmKey; e.g. two such lines with 5 and 3 vertices give 8.
            int counter = 0;
            foreach (KeyValuePair<int, CL_obmenoLine> lineEntry in this.m_LinesContainer)
            {
                if (lineEntry.Value.KeysOfDedicatedDgms.Contains(nDgmKey))
                    counter += lineEntry.Value.Polyline.Count;
            }
            return counter;
        }

        /// <summary>
        /// Counts the lines belonging to a Dgm-Model (each line function should only belong to one Dgm)
        /// </summary>
        /// <param name="nDgmKey"></param>
        /// <returns></returns>
        public int CountDgmLines(int nDgmKey)
        {
            // A line counts once, however often nDgmKey appears in its list.
            int counter = 0;
            foreach (KeyValuePair<int, CL_obmenoLine> lineEntry in this.m_LinesContainer)
            {
                if (lineEntry.Value.KeysOfDedicatedDgms.Contains(nDgmKey))
                    counter += 1;
            }
            return counter;
        }


        #region Get, Set

        /// <summary>
        /// gets a LineEntry according to a key
        /// </summary>
        /// <param name="nKey"></param>
        /// <returns></returns>
        public CL_obmenoLine GetValue(int nKey)
        {
            // Scans all entries instead of using a dictionary lookup; a missing key gives null.
            foreach (KeyValuePair<int, CL_obmenoLine> lineEntry in this.m_LinesContainer)
            {
                if (lineEntry.Key.Equals(nKey))
                    return lineEntry.Value;
            }
            return null;
        }

        /// <summary>
        /// gets a LineEntry according to a vdHandle
        /// </summary>
        /// <param name="_VdHandle"></param>
        /// <returns></returns>
        public CL_obmenoLine GetValue(vdHandle _VdHandle)
        {
            // Returns the first line in enumeration order whose own handle, or whose control-point
            // marker handle, equals _VdHandle.
            foreach (KeyValuePair<int, CL_obmenoLine> lineEntry in this.m_LinesContainer)
            {
                if (lineEntry.Value.Attributes.m_VdHandle == _VdHandle)
                    return lineEntry.Value;
                foreach (KeyValuePair<int, CL_obmenoPoint> pointEntry in lineEntry.Value.ControlPoints.PointEntries)
                {
                    if (pointEntry.Value.Attributes.m_VdHandle == _VdHandle)
                        return lineEntry.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// retrieves the key of a clObmenoLine-entry, according to the vdHandle
        /// </summary>
        /// <param name="_VdHandle"></param>
        /// <returns></returns>
        public int GetKey(vdHandle _VdHandle)
        {
            // Unlike GetValue(vdHandle), only the line's own handle matches, not control-point
            // handles; -1 means no match.
            foreach (KeyValuePair<int, CL_obmenoLine> lineEntry in this.m_LinesContainer)
            {
                if (lineEntry.Value.Attributes.m_VdHandle == _VdHandle)
                    return lineEntry.Key;
            }
            return -1;
        }

        public void SetValue(int nKey, CL_obmenoLine clLineEntry)
        {
            // Adds the entry or replaces the one already under nKey.
            this.m_LinesContainer[nKey] = clLineEntry;
        }

        public bool Set(vdHandle _VdHandle, PolyLine3D clPolyLine)
        {
            CL_obmenoLine clLineEntry = this.GetValue(_VdHandle);
            if (clLineEntry == null)
                return false;
            // Swaps only the polyline object; control points, description and drawn entity stay as
            // they are. False means no line matched the handle.
            clLineEntry.Polyline = clPolyLine;
            return true;
        }
        #endregion

        #region remove Entries
        /// <summary>
        /// Removes a LineEntry according to KeyValuePair
        /// </summary>
        /// <param name="clLineEntry"></param>
        /// <param name="VdDocument"></param>
        /// <returns></returns>
        bool Remove(KeyValuePair<int, CL_obmenoLine> clLineEntry, vdDocument VdDocument)
        {
            // Deletes the drawn entity and redraws the document before the model changes, then
            // removes control points one at a time through their container. Taking ElementAt(0) in
            // a while loop avoids a foreach over PointEntries while it shrinks, and the loop ends
            // only if each Remove call takes that entry out.
            if (      clLineEntry.Value.Attributes.m_VdHandle != null)
            {
                vdFigure clVdFigure = VdDocument.FindFromHandle(clLineEntry.Value.Attributes.m_VdHandle, typeof(vdFigure)) as vdFigure;
                if (clVdFigure != null)
                {
                    clVdFigure.Deleted = true;
                    clVdFigure.Invalidate(); clVdFigure.Update();
                    VdDocument.Redraw(true);
                }
            }
            while (clLineEntry.Value.ControlPoints.PointEntries.Count > 0)
            {
                KeyValuePair<int, CL_obmenoPoint> pointEntry = clLineEntry.Value.ControlPoints.PointEntries.ElementAt(0);
                CL_obmenoPoint clPointEntry = pointEntry.Value;
                 clLineEntry.Value.ControlPoints.Remove(clPointEntry, VdDocument);                
            }
            // Returns the dictionary's result, true when the key was present.
            return this.m_LinesContainer.Remove(clLineEntry.Key);
        }

        /// <summary>
        /// Removes a LineEntry according to vdHandle
        /// </summary>
        /// <param name="_VdHandle"></param>
        /// <param name="VdDocument"></param>
        /// <returns></returns>
        public bool Remove(vdHandle _VdHandle, vdDocument VdDocument)
        {
            // Returning straight after the removal keeps the enumerator from advancing over the
            // changed dictionary.
            foreach (KeyValuePair<int, CL_obmenoLine> lineEntry in this.m_LinesContainer)
            {
                if (lineEntry.Value.Attributes.m_VdHandle == _VdHandle)
                {
                    return Remove(lineEntry, VdDocument);
                }
            }
            return false;
        }

        /// <summary>
        /// Removes a LineEntry according to Polyline3D-entry
        /// </summary>
        /// <param name="clObmenoLine"></param>
        /// <param name="VdDocument"></param>
        /// <returns></returns>
        public bool Remove(CL_obmenoLine clObmenoLine, vdDocument VdDocument)
        {
            // Matches by reference, so an equal but distinct line object is not found.
            foreach (KeyValuePair<int, CL_obmenoLine> lineEntry in this.m_LinesContainer)
            {
                if (lineEntry.Value == clObmenoLine)
                {
                    return Remove(lineEntry, VdDocument);
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Draws all the lines in the container
        /// </summary>
        public void Draw(vdDocument clVdDocument, string csApplicationName, string csTheme)
        {
            // Iterates a snapshot of the keys so entries can be removed inside the loop. A key
            // holding null is not drawn; instead every null-valued entry is dropped.
            foreach (int key in m_LinesContainer.Keys.ToList())
            {
                CL_obmenoLine lineEntry = this.GetValue(key);
                if (lineEntry == null)
                {
                    foreach (KeyValuePair<int, CL_obmenoLine> item in m_LinesContainer.ToList())
                    {
                        if (item.Value == lineEntry)
                            m_LinesContainer.Remove(item.Key);
                    }
                    continue;
                }
                lineEntry.Draw(clVdDocument, csApplicationName, csTheme);
            }
        }

        /// <summary>
        /// Draws all the lines in the container and fills the pointmanager's list with the pointNumbers
        /// </summary>
        public void Draw(vdDocument clVdDocument, CL_obmenoPointManager clPointManager, string csApplicationName, string csTheme)
        {
            // Iterates the live key collection, so nothing reached from here may add or remove
            // lines. Each control point's PointNo is added to m_UsedPointNo only if it is not
            // already listed.
            foreach (int key in m_LinesContainer.Keys)
            {
                CL_obmenoLine lineEntry = this.GetValue(key);
                lineEntry.Draw(clVdDocument, csApplicationName, csTheme);
                if (clPointManager != null)
                {
                    foreach (int pointKey in lineEntry.ControlPoints.PointEntries.Keys)
                    {
                        CL_obmenoPoint pointEntry = lineEntry.ControlPoints.GetValue(pointKey);
                        if (!clPointManager.m_UsedPointNo.Contains(pointEntry.Attributes.PointNo))
                            clPointManager.m_UsedPointNo.Add(pointEntry.Attributes.PointNo);
                    }
                }
            }
        }

        /// <summary>
        /// Draw all symbols for measured points
        /// </summary>
        public void DrawAllMeasuredPoints(vdDocument clVdDocument, string csApplicationName, string csTheme)
        {
            foreach (int key in m_LinesContainer.Keys)
            {
                CL_obmenoLine lineEntry = this.GetValue(key);
                lineEntry.DrawAllMeasuredPoints(clVdDocument, csApplicationName, csTheme);
            }
        }

        /// <summary>
        /// Drops all symbols for measured points
        /// </summary>
        public void DropAllMeasuredPoints(vdDocument clVdDocument)
        {
            // Markers are hidden by flagging their figures deleted; the line entities themselves
            // stay.
            foreach (int key in m_LinesContainer.Keys)
            {
                CL_obmenoLine lineEntry = this.GetValue(key);
                lineEntry.DropAllMeasuredPoints(clVdDocument);
            }
        }
        #endregion
    }
}
