/*
 * Keeps a per-layer snapshot of lock and freeze state for a VectorDraw document and can apply it
 * back. CL_gV_LayerSettings is a list of CL_gV_LayerState records. Create fills it from every
 * layer of a document, and AddIfNotExists appends one layer, creating that layer in the document
 * if it is missing. SetDrawing and SetDrawing1 push the recorded flags back onto the document's
 * layers and drop entries whose layer cannot be found or created. Serialize and Deserialize store
 * the list as XML, so a snapshot can be restored later against a document.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace obmeno.VD_Tools
{
    /// <summary>
    /// One layer's saved state. XmlSerializer writes only the public LayerName, Locked and Frozen
    /// properties, because the backing fields are internal.
    /// </summary>
    public class CL_gV_LayerState
    {
        internal string m_csName;
        internal bool m_bLocked;
        internal bool m_bFrozen;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor. The defaults describe an unlocked,
        /// unfrozen layer named "0", and deserialization then overwrites them from the XML.
        /// </summary>
        public CL_gV_LayerState()
        {
            m_csName = "0";
            m_bLocked = false;
            m_bFrozen = false;
        }

        public CL_gV_LayerState(string csName,
                                  bool bLocked,
                                  bool bFrozen)
        {
            m_csName = csName;
            m_bLocked = bLocked;
            m_bFrozen = bFrozen;
        }

        public string LayerName
        {
            get { return m_csName; }
            set { m_csName = value; }
        }

        public bool Locked
        {
            get { return m_bLocked; }
            set { m_bLocked = value; }
        }

        public bool Frozen
        {
            get { return m_bFrozen; }
            set { m_bFrozen = value; }
        }
    }
    /// <summary>
    /// XmlInclude registers the element type, and the serializer emits one element per list item
    /// through the inherited List&lt;T&gt; enumeration.
    /// </summary>
    [XmlInclude(typeof(CL_gV_LayerState))]
    public class CL_gV_LayerSettings : System.Collections.Generic.List<CL_gV_LayerState>
    {
        public CL_gV_LayerSettings()
            : base()
        {
        }

        /// <summary>
        /// Takes an immediate snapshot of clVDpro. This is the same as the parameterless
        /// constructor followed by Create.
        /// </summary>
        public CL_gV_LayerSettings(vdDocument clVDpro)
            : base()
        {
            Create(clVDpro);
        }

        /// <summary>
        /// Matches the stored name case-sensitively with ordinal comparison, scanning from the end
        /// and stopping at the first hit. Names that differ only by case count as different here.
        /// </summary>
        public bool Exists(string csLayerName)
        {
            CL_gV_LayerState clLayerState = null;
            for (int i = Count - 1; i >= 0; i--)
            {
                clLayerState = this[i];
                if (clLayerState.m_csName.Equals(csLayerName))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Does nothing if the name is already recorded. Otherwise it finds or creates the layer in
        /// the document and records that layer's actual Lock and Frozen values, not defaults, under
        /// the name the document reports.
        /// </summary>
        internal void AddIfNotExists(string csLayerName,
                                    vdDocument clVDpro)
        {
            if (Exists(csLayerName)) return;
            vdLayer vdLay = GetOrCreateLayer(clVDpro, csLayerName);
            CL_gV_LayerState clLayerState = new CL_gV_LayerState(vdLay.Name,
                                                                 vdLay.Lock,
                                                                 vdLay.Frozen);
            Add(clLayerState);
        }

        /// <summary>
        /// Replaces the whole list with one entry per document layer, in the document's layer
        /// order. Clear discards any entries added earlier.
        /// </summary>
        public void Create(vdDocument clVDpro)
        {
            CL_gV_LayerState clLayerState = null;
            vdLayer vdLay = null;

            Clear();
            for (int i = 0; i < clVDpro.Layers.Count; i++)
            {
                vdLay = clVDpro.Layers[i];
                clLayerState = new CL_gV_LayerState(
                                                        vdLay.Name,
                                                        vdLay.Lock,
                                                        vdLay.Frozen
                                                    );
                Add(clLayerState);
            }
        }

        /// <summary>
        /// Returns null for a null document or when the lookup or add throws. Otherwise it returns
        /// the existing layer of that name or a newly added one, so this overload creates a missing
        /// layer whenever the add succeeds.
        /// </summary>
        internal vdLayer GetOrCreateLayer(vdDocument clVDpro,
                                            string csLayerName)
        {
            vdLayer lay = null;
            if (clVDpro == null)
                return null;
            try
            {
                lay = clVDpro.Layers.FindName(csLayerName);
                if (lay == null)
                    lay = clVDpro.Layers.Add(csLayerName);
                return lay;
            }
            catch
            { return null; }
        }

        /// <summary>
        /// Unlike the two-argument overload, this one creates a missing layer only if its name
        /// matches an entry of liSpecialLayers, ignoring case. An entry ending in '*' matches by
        /// prefix, e.g. "HLP*" matches "hlp_grid", and any other entry must match the whole name.
        /// With a null list or no match the result is null and nothing is added.
        /// </summary>
        internal vdLayer GetOrCreateLayer(vdDocument clVDpro,
                                          string csLayerName,
                                          System.Collections.Generic.List<string> liSpecialLayers)
        {
            vdLayer lay = null;
            if (clVDpro == null)
                return null;
            try
            {
                lay = clVDpro.Layers.FindName(csLayerName);
                if (lay == null && liSpecialLayers != null)
                {
                    for (int i = 0; i < liSpecialLayers.Count; i++)
                    {
                        if (liSpecialLayers[i].EndsWith("*"))
                        {
                            string root = liSpecialLayers[i].Substring(0,
                                                    liSpecialLayers[i].Length - 1);
                            if (csLayerName.StartsWith(root,
                                            StringComparison.InvariantCultureIgnoreCase))
                            {
                                lay = clVDpro.Layers.Add(csLayerName);
                                break;
                            }
                        }
                        else
                        {
                            if (csLayerName.Equals(liSpecialLayers[i],
                                            StringComparison.InvariantCultureIgnoreCase))
                            {
                                lay = clVDpro.Layers.Add(csLayerName);
                                break;
                            }
                        }
                    }
                    return lay;
                }
                else
                    return lay;
            }
            catch { return null; }
        }

        /// <summary>
        /// Passes a null special-layer list, so layers missing from the document are never created.
        /// Their entries are removed from this list instead of being applied.
        /// </summary>
        public void SetDrawing1(vdDocument clVDpro)
        {
            CL_gV_LayerState clLaySet = null;
            vdLayer vLay = null;
            // Walking backwards keeps the indices still to be visited valid after Remove shifts
            // later elements down.
            for (int i = Count - 1; i >= 0; i--)
            {
                clLaySet = this[i];
                vLay = GetOrCreateLayer(clVDpro, clLaySet.m_csName, null);
                if (vLay == null)
                {
                    Remove(clLaySet);
                    clLaySet = null;
                }
                else
                {
                    vLay.Frozen = clLaySet.m_bFrozen;
                    vLay.Lock = clLaySet.m_bLocked;
                }
            }
        }

        /// <summary>
        /// Works like SetDrawing1, but a missing layer whose name matches liSpecialLayers is
        /// created and then gets the recorded Frozen and Lock flags. After the call the list holds
        /// only entries that now have a layer in the document.
        /// </summary>
        public void SetDrawing(vdDocument clVDpro,
                                System.Collections.Generic.List<string> liSpecialLayers)
        {
            CL_gV_LayerState clLaySet = null;
            vdLayer vLay = null;
            for (int i = Count - 1; i >= 0; i--)
            {
                clLaySet = this[i];
                vLay = GetOrCreateLayer(clVDpro, clLaySet.m_csName, liSpecialLayers);
                if (vLay == null)
                {
                    Remove(clLaySet);
                    clLaySet = null;
                }
                else
                {
                    vLay.Frozen = clLaySet.m_bFrozen;
                    vLay.Lock = clLaySet.m_bLocked;
                }
            }
        }

        /// <summary>
        /// Writes the list as XML to strFileName and overwrites any existing file. A null or empty
        /// name writes nothing. I/O and serialization exceptions are caught here and not passed to
        /// the caller.
        /// </summary>
        public virtual void Serialize(string strFileName)
        {
            if (strFileName == null || !(strFileName.Length > 0)) return;

            TextWriter tw = null;
            try
            {
                tw = new StreamWriter(strFileName);
                XmlSerializer xmlSer = new XmlSerializer(this.GetType());
                xmlSer.Serialize(tw, this);
            }
            catch (Exception e)
            {
                string strEx = e.Message;
                if (e.InnerException != null)
                {
                    strEx = e.InnerException.Message;
                }
            }
            finally
            {
                // Closing in finally releases the file even when serialization throws.
                if (tw != null) tw.Close();
            }
        }

        /// <summary>
        /// Returns true only after the file was read and parsed. The current entries are cleared
        /// and replaced only at that point, so a missing file or bad XML returns false and leaves
        /// the list as it was.
        /// </summary>
        public Boolean Deserialize(string strFilename)
        {
            if (string.IsNullOrEmpty(strFilename))
                return false;

            try
            {
                CL_gV_LayerSettings clLayerSettings;
                XmlSerializer xmlSer = new XmlSerializer(typeof(CL_gV_LayerSettings));
                FileStream fs = new FileStream(strFilename, FileMode.Open);

                try
                {
                    clLayerSettings = (CL_gV_LayerSettings)xmlSer.Deserialize(fs);
                    fs.Close();
                    Clear();
                    // Items from the temporary deserialized list are moved over as the same
                    // objects.
                    for (int i = 0; i < clLayerSettings.Count; i++)
                        Add(clLayerSettings[i]);
                    return true;
                }
                catch (Exception e)
                {
                    string strEx = e.Message;
                    if (e.InnerException != null)
                    {
                        strEx = e.InnerException.Message;
                    }
                    // On a parse failure the stream is closed here before false is returned.
                    if (fs != null) fs.Close();
                    return false;
                }
            }
            catch (Exception e)
            {
                string strEx = e.Message;
                if (e.InnerException != null)
                {
                    strEx = e.InnerException.Message;
                }
                return false;
            }
        }
    }
}
