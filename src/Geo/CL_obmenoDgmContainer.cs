/*
 * Keeps the DGMs of a data set by integer key in a dictionary that XmlSerializer can handle. New
 * keys come from NewKey, which raises MaxKey, and both the dictionary and MaxKey are public
 * properties, so they are written and read back together. Removing a DGM deletes its head-point
 * figure and takes its key out of every point's and line's KeysOfDedicatedDgms before the entry
 * itself is dropped.
 */
using System.Collections.Generic;
using gtc.VDRAW;
using VectorDraw.Professional.vdObjects;
using obmeno.Utilities;

namespace obmeno.Geo
{
    // ----------------------------------------------------------------------------
    // public class: CL_obmenoDgmContainer
    // ----------------------------------------------------------------------------
    public class CL_obmenoDgmContainer
    {
        // internal variables
        private int m_nMaxKey = 0;
        private SerializableDictionary<int, CL_obmenoDgm> m_DgmContainer = new SerializableDictionary<int, CL_obmenoDgm>();

        public SerializableDictionary<int, CL_obmenoDgm> DgmEntries
        {
            get { return m_DgmContainer; }
            set { m_DgmContainer = value; }
        }

        /// <summary>
        /// Settable so that XML reading restores the counter; if it stayed 0, NewKey would hand out
        /// 1 again and clash with stored keys.
        /// </summary>
        public int MaxKey
        {
            get { return m_nMaxKey; }
            set { m_nMaxKey = value; }
        }

        /// <summary>
        /// Each read consumes a key: starting from 0 the reads give 1, then 2. Because Remove never
        /// lowers m_nMaxKey, keys are not reused.
        /// </summary>
        public int NewKey
        {
            get { return ++m_nMaxKey; }
        }

        public CL_obmenoDgm GetValue(int nKey)
        {
            CL_obmenoDgm clDgm = null;
            // TryGetValue leaves clDgm null for an unknown key, so callers get null rather than an
            // exception.
            m_DgmContainer.TryGetValue(nKey, out clDgm);
            return clDgm;
        }

        // Entfernt das DGM: Kopfpunkt löschen, Schlüssel aus Punkten und Linien nehmen
        public void Remove(CL_obmenoDgm clDgm, vdDocument VdDocument, CL_obmenoPointContainer clPoints, CL_obmenoLineContainer clLines)
        {
            foreach (KeyValuePair<int, CL_obmenoDgm> clDgmEntry in m_DgmContainer)
            {
                // Matches the entry by value; if clDgm is not in the container, the loop ends
                // without changing anything.
                if (clDgmEntry.Value != clDgm) continue;

                CL_gtcVDRAW.DeleteEntity(VdDocument, clDgm.Attributes.m_VdHandle);
                // The key is removed from every point and line, not only from those drawn for this
                // DGM.
                foreach (CL_obmenoPoint clPoint in clPoints.PointEntries.Values)
                    clPoint.KeysOfDedicatedDgms.Remove(clDgmEntry.Key);
                foreach (CL_obmenoLine clLine in clLines.LineEntries.Values)
                    clLine.KeysOfDedicatedDgms.Remove(clDgmEntry.Key);
                m_DgmContainer.Remove(clDgmEntry.Key);
                // Returning right after the dictionary is changed keeps the enumeration from
                // advancing over a modified collection, which would throw.
                return;
            }
        }

        // Entfernt das DGM, dessen Kopfpunkt diesen Handle hat
        public void Remove(vdHandle _VdHandle, vdDocument VdDocument, CL_obmenoPointContainer clPoints, CL_obmenoLineContainer clLines)
        {
            foreach (CL_obmenoDgm clDgm in m_DgmContainer.Values)
            {
                // The first DGM whose head point has this handle is removed; the return stops the
                // outer loop over Values before it sees the changed dictionary.
                if (clDgm.Attributes.m_VdHandle == _VdHandle)
                {
                    Remove(clDgm, VdDocument, clPoints, clLines);
                    return;
                }
            }
        }
    }
}
