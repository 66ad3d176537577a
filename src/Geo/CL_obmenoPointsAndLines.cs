using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using gtc.VDRAW;
using VectorDraw.Professional.vdCollections;
using obmeno.VD_Tools;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Actions;

using obmeno.Utilities;

namespace obmeno.Geo
{
    /// <summary>
    /// Holds the points, lines and digital terrain models (DGMs) of one data set, plus the file
    /// they are saved to. Points and lines are tied to DGMs by the DGM keys in their
    /// KeysOfDedicatedDgms, not by being stored inside the DGM.
    /// </summary>
    public class CL_obmenoPointsAndLines
    {

        private CL_obmenoPointContainer m_Points = new CL_obmenoPointContainer();
        private CL_obmenoLineContainer m_Lines = new CL_obmenoLineContainer();
        private CL_obmenoDgmContainer m_DGMs = new CL_obmenoDgmContainer();

        private string m_csFullFileName = string.Empty;


        /// <summary>
        /// XML serialization of this class needs a public parameterless constructor. An instance
        /// built this way has an empty file name, so Save writes nothing until FullFileName is set.
        /// </summary>
        public CL_obmenoPointsAndLines()
        {

        }

        public CL_obmenoPointsAndLines(string csFullFileName)
        {
            m_csFullFileName = csFullFileName;
        }


        public string FullFileName
        {
            get { return m_csFullFileName; }
            set { m_csFullFileName = value; }
        }


        /// <summary>
        /// The containers have public setters so the XML serializer can replace them on load.
        /// Callers that keep a reference to an old container will not see the loaded data.
        /// </summary>
        public CL_obmenoPointContainer Points
        {
            get {  return m_Points; }
            set {  m_Points = value; }
        }

        public CL_obmenoLineContainer Lines
        {
            get { return m_Lines; }
            set {  m_Lines = value; }
        }

        public CL_obmenoDgmContainer DGMs
        {
            get { return m_DGMs; }
            set { m_DGMs = value; }
        }


        /// <summary>
        /// Fügt ein Punkt hinzu.
        /// </summary>
        /// <param name="cl_obmenoPoint">Punkt</param>
        public void Add(CL_obmenoPoint cl_obmenoPoint)
        {
            Points.PointEntries.Add(Points.NewKey, cl_obmenoPoint);
        }


        /// <summary>
        /// Fügt Punkt hinzu und speichert ihn in Datei.
        /// </summary>
        /// <param name="cl_obmenoPoint">Punkt</param>
        public void AddAndSave(CL_obmenoPoint cl_obmenoPoint)
        {
            // The point is added before saving, so the written XML and CSV already contain it.
            Points.PointEntries.Add(Points.NewKey, cl_obmenoPoint);
            Save();

        }
        

        /// <summary>
        /// Zeichnet Punkt, fügt ihn hinzu  und speichert ihn in Datei.
        /// </summary>
        /// <param name="cl_obmenoPoint">Punkt</param>
        /// <param name="VdDocument">Zeichnung</param>
        /// <param name="csBlockPktSymbol">Block des Punktsymbols</param>
        /// <param name="csApplicationName">Applikationsname</param>
        /// <param name="csTheme">Namen des zu verwendenden Themas</param>
        public void DrawAddAndSave(CL_obmenoPoint cl_obmenoPoint, VectorDraw.Professional.vdObjects.vdDocument VdDocument, string csBlockPktSymbol, string csApplicationName, string csTheme)
        {
            // Drawing comes first. If Draw throws, the point is neither added nor saved.
            cl_obmenoPoint.Draw(VdDocument, csBlockPktSymbol, csApplicationName, csTheme);
            Points.PointEntries.Add(Points.NewKey, cl_obmenoPoint);
            Save();
        }


        /// <summary>
        /// Aktualisiert Punkt und speichert ihn in Datei. Zeichnet Punkt neu.
        /// </summary>
        /// <param name="cl_obmenoPoint">Punkt</param>
        /// <param name="VdDocument">Zeichnung</param>
        /// <param name="csBlockPktSymbol">Block des Punktsymbols</param>
        /// <param name="csApplicationName">Applikationsname</param>
        /// <param name="csTheme">Namen des zu verwendenden Themas</param>
        public void UpdateAndSave(CL_obmenoPoint cl_obmenoPoint, VectorDraw.Professional.vdObjects.vdDocument VdDocument, string csBlockPktSymbol, string csApplicationName, string csTheme)
        {
            // A point without a drawing handle, or whose handle is no longer in the document, is
            // simply drawn anew. Otherwise the old block is marked deleted first so the drawing
            // does not show it twice.
            if (cl_obmenoPoint.Attributes.m_VdHandle != null)
            {
                vdFigure vdFig = (vdFigure)VdDocument.FindFromHandle(cl_obmenoPoint.Attributes.m_VdHandle, typeof(vdFigure));
                if (vdFig != null)
                {
                    // Block löschen
                    vdFig.Deleted = true;
                    vdFig.Invalidate();
                    vdFig.Update();
                    VdDocument.Redraw(true);
                }
            }

            // The point object is updated in place and is expected to be in Points already.
            // Nothing is added here, so Save writes whatever the container holds.
            cl_obmenoPoint.Draw( VdDocument,  csBlockPktSymbol,  csApplicationName,  csTheme);
            VdDocument.Redraw(true);

            Save();
        }


        /// <summary>
        /// Entfernt Punkt und speichert ohne Punkt in Datei.
        /// </summary>
        /// <param name="cl_obmenoPoint">Punkt</param>
        /// <param name="VdDocument">Zeichnung</param>
        public void RemoveAndSave(CL_obmenoPoint cl_obmenoPoint, VectorDraw.Professional.vdObjects.vdDocument VdDocument)
        {
            Points.Remove(cl_obmenoPoint, VdDocument);
            Save();
        }


        /// <summary>
        /// Fügt eine Linie hinzu.
        /// </summary>
        /// <param name="clObmenoLine">Linie</param>
        public void Add(CL_obmenoLine clObmenoLine)
        {
            Lines.LineEntries.Add(Lines.NewKey, clObmenoLine);
        }


        /// <summary>
        /// Fügt Linie hinzu und speichert ihn in Datei.
        /// </summary>
        /// <param name="clObmenoLine">Linie</param>
        public void AddAndSave(CL_obmenoLine clObmenoLine)
        {
            Lines.LineEntries.Add(Lines.NewKey, clObmenoLine);
            Save();
        }

        
        /// <summary>
        /// Aktualisiert Linie und speichert ihn in Datei. Zeichnet Linie neu.
        /// </summary>
        /// <param name="clObmenoLine">Linie</param>
        /// <param name="VdDocument">Zeichnung</param>
        /// <param name="clLineSymbol">Linien-Symbol</param>
        /// <param name="csApplicationName">Applikationsname</param>
        /// <param name="csTheme">Namen des zu verwendenden Themas</param>
        public void UpdateAndSave(CL_obmenoLine clObmenoLine, VectorDraw.Professional.vdObjects.vdDocument VdDocument, CL_obmenoLineSymbol clLineSymbol, string csApplicationName, string csTheme)
        {
            if (clObmenoLine.Attributes.m_VdHandle != null)
            {
                vdFigure zel = (vdFigure)VdDocument.FindFromHandle(clObmenoLine.Attributes.m_VdHandle, typeof(vdFigure));
                if (zel != null) { zel.Deleted = true; zel.Invalidate(); zel.Update(); }

            }

            // The symbol's colour and width are copied onto the line before drawing, so the
            // redrawn line and the saved data both carry the symbol's style.
            clObmenoLine.Attributes.gtcColor.SysColor = clLineSymbol.gtcColor.SysColor;
            clObmenoLine.Attributes.Width = clLineSymbol.Width;
            clObmenoLine.Draw(VdDocument, csApplicationName, csTheme);
            VdDocument.Redraw(true);

            Save();
        }


        /// <summary>
        /// Entfernt Linie und speichert ohne Linie in Datei.
        /// </summary>
        /// <param name="clObmenoLine">Linie</param>
        /// <param name="VdDocument">Zeichnung</param>
        public void RemoveAndSave(CL_obmenoLine clObmenoLine, VectorDraw.Professional.vdObjects.vdDocument VdDocument)
        {
            // The drawn figure is marked deleted before the line leaves the container, while its
            // handle can still be read from the line's attributes.
            if (clObmenoLine.Attributes.m_VdHandle != null)
            {
                vdFigure zel = (vdFigure)VdDocument.FindFromHandle(clObmenoLine.Attributes.m_VdHandle, typeof(vdFigure));
                if (zel != null) { zel.Deleted = true; zel.Invalidate(); zel.Update(); VdDocument.Redraw(true); }

            }
            Lines.Remove(clObmenoLine, VdDocument);
            Save();
        }


        /// <summary>
        /// Erzeugt neues Digitales Geländemodell (DGM) und gibt den identifizierenden Schlüssel zurück.
        /// </summary>
        /// <returns></returns>
        public int AddDGM()
        {
            // The name comes from the new key, e.g. key 3 gives "DGM_3". The new DGM is only held
            // in memory. It reaches the file with the next Save.
            int nKey = m_DGMs.NewKey;
            string csDgmName = "DGM_" + nKey.ToString();
            m_DGMs.DgmEntries.Add(nKey, new CL_obmenoDgm(csDgmName));
            return nKey;
        }


        /// <summary>
        /// Schließt das Digitale Geländemodell (DGM) ab und speichert die Daten in einer Datei.
        /// </summary>
        /// <param name="nDgmKey">DGM-Kopfpunkt-Schlüssel</param>
        /// <param name="csDgmName">DGM-Dateiname</param>
        public void CloseAndSaveDGM(int nDgmKey, string csDgmName)
        {
            // Save runs even when the key is unknown, so the file is rewritten in either case.
            CL_obmenoDgm clDgm = m_DGMs.GetValue(nDgmKey);
            if (clDgm != null)
            {
                // The centre point is fixed at the moment of closing. Points or lines assigned to
                // the DGM later do not move it until the DGM is closed again.
                clDgm.obmenoPoint = MidPointDgm(nDgmKey);
                clDgm.Attributes.Code = "DGM";
                // The description later serves as the file name in CreateDgm.
                clDgm.Attributes.Description = csDgmName;
            }
            Save();

        }


        /// <summary>
        /// Schließt das Digitale Geländemodell (DGM) ab bzw. aktualisiert es. Zeichnet das Digitale Geländemodell (DGM) und speichert die Daten in einer Datei.
        /// </summary>
        /// <param name="nDgmKey">DGM-Kopfpunkt-Schlüssel</param>
        /// <param name="csDgmName">DGM-Name bzw. Blockname im Symbol des Digitalen Geländemodells (DGM)</param>
        /// <param name="clVdDocument">Zeichnung</param>
        /// <param name="clPointSymbolCollection">Punktsymbol-Sammlung</param>
        /// <param name="csApplicationName">Applikationsname</param>
        /// <param name="csTheme">Namen des zu verwendenden Themas</param>
        public void DrawCloseAndSaveDGM(int nDgmKey, string csDgmName, vdDocument clVdDocument, CL_obmenoPointSymbolCollection clPointSymbolCollection, string csApplicationName, string csTheme)
        {
            // Saving happens inside CloseAndSaveDGM, before drawing. Whatever Draw changes on the
            // DGM reaches the file only with the next Save.
            CloseAndSaveDGM(nDgmKey, csDgmName);
            CL_obmenoDgm clDgm = m_DGMs.GetValue(nDgmKey);
            if (clDgm != null)
                clDgm.Draw(clVdDocument,  clPointSymbolCollection,  csApplicationName, csTheme);
        }


        /// <summary>
        /// Entfernt das Digitales Geländemodell (DGM) und speichert die Daten in einer Datei.
        /// </summary>
        /// <param name="nDgmKey">DGM-Schlüssel</param>
        /// <param name="VdDocument">Zeichnung</param>
        public void RemoveAndSaveDGM(int nDgmKey, vdDocument VdDocument)
        {
            CL_obmenoDgm clDgm = m_DGMs.GetValue(nDgmKey);
            if (clDgm != null)
                m_DGMs.Remove(clDgm,  VdDocument,  m_Points,  m_Lines);

            Save();
        }

        public void RemoveAndSaveDGM(vdHandle _VdHandle, vdDocument VdDocument)
        {
            m_DGMs.Remove(_VdHandle, VdDocument, m_Points, m_Lines);
            Save();
        }



        /// <summary>
        /// Gibt die Anzahl der dem digitalen Gelände-Modell zugeordneten Punkte zurück.
        /// </summary>
        /// <param name="nDgmKey">digitales Gelände-Modell-Schlüssel</param>
        /// <returns>Anzahl der dem digitalen Gelände-Modell zugeordneten Punkte</returns>
        public int CountDgmPoints(int nDgmKey)
        {
            // The result includes whatever m_Lines.CountDgmPoints counts for the key. CreateDgm
            // compares this total, not the number of single points, with its minimum of three.
            int nCount = 0 ;
            nCount += m_Points.CountDgmPoints(nDgmKey);
            nCount += m_Lines.CountDgmPoints(nDgmKey);
            

            return nCount;
        }


        /// <summary>
        /// Gibt den Mittelpunkt anhand der Punktkoordinaten des dem digitalen Gelände-Modell zugeordneten Bestands
        /// zurück. ! es wird immer der Mittelwert aller Punkte welche dem DGM hinterlegt sind gebildet und genutzt !         
        /// </summary>
        /// <param name="nDgmKey">digitales Gelände-Modell-Schlüssel</param>
        /// <returns>Mittelpunkt der Punktkoordinaten</returns>

        public gtc.GEO.Point3D MidPointDgm(int nDgmKey)
        {
            gtc.GEO.Point3D clPoint = new gtc.GEO.Point3D();
            int nCount = 0;

            // Every assigned point and every vertex of every assigned line counts once. A position
            // used by both a point and a line vertex, or by two lines, therefore weighs more in
            // the mean.
            foreach (KeyValuePair<int, CL_obmenoPoint> entry in m_Points.PointEntries)
            {
                if (entry.Value.KeysOfDedicatedDgms.Contains(nDgmKey))
                {
                    clPoint.Add(entry.Value.obmenoPoint);
                    nCount += 1;
                }
            }

            foreach (KeyValuePair<int, CL_obmenoLine> entry in m_Lines.LineEntries)
            {
                if (entry.Value.KeysOfDedicatedDgms.Contains(nDgmKey))
                    foreach (gtc.GEO.Point3D clVertex in entry.Value.Polyline) { clPoint.Add(clVertex); nCount += 1; }
            }

            // Example: (0,0,0) and (2,4,6) sum to (2,4,6), and dividing by 2 gives (1,2,3). With
            // exactly one position the sum already is the result. With none, the freshly
            // constructed point is returned unchanged.
            if (nCount > 1)
                clPoint.Divide(nCount);

            return clPoint;
        }

        /// <summary>
        /// Erzeugt ein digitales Gelände-Modell (DGM).
        /// </summary>
        /// <param name="clVdDocument">Zeichnung</param>
        /// <param name="clDgmApp">DGM-Applikation</param>
        /// <param name="nDgmKey">digitales Gelände-Modell-Schlüssel</param>
        /// <param name="csDgmPath">Dateipfad des digitalen Gelände-Modells</param>
        /// <returns>digitales Gelände-Modell</returns>
        public gtc.DGM_VD.CL_gtcDGM_VDRAW CreateDgm(vdDocument clVdDocument, gtc.DGM.CL_gtcDGM_App clDgmApp, int nDgmKey, string csDgmPath)
        {
            CL_obmenoDgm clObmenoDgm = m_DGMs.GetValue( nDgmKey) ;
            // Fewer than three assigned positions cannot form a triangle, so null is returned
            // before any DGM object is built.
            if (clObmenoDgm == null || CountDgmPoints(nDgmKey) < 3) return null;
            gtc.DGM_VD.CL_gtcDGM_VDRAW clDgmVD = new gtc.DGM_VD.CL_gtcDGM_VDRAW(clDgmApp, clVdDocument);

            // Passed by reference to every AddNewPunkt call, so the same counter carries through
            // all points of this DGM.
            int nPointNo = -1;

            foreach(KeyValuePair<int, CL_obmenoPoint> entry in m_Points.PointEntries)
            {
                if(entry.Value.KeysOfDedicatedDgms.Contains(nDgmKey))
                    clDgmVD.Punkte.AddNewPunkt(entry.Value.obmenoPoint, entry.Value.Attributes.PointNo, ref nPointNo);
            }

            foreach(KeyValuePair<int, CL_obmenoLine> entry in m_Lines.LineEntries)
            {
                if(entry.Value.KeysOfDedicatedDgms.Contains(nDgmKey))
                clDgmVD.PolygonLaden(entry.Value.Polyline);
            }

            // If fewer than three points end up in Punkte, the object is returned without
            // preparation, triangulation or file output. A null return means the DGM is missing,
            // has too few positions, or data preparation failed.
            if (clDgmVD.Punkte.Count > 2)
            {
                if (!clDgmVD.PrepareData(false)) return null;
                clDgmVD.DoTriangulation(false);
                // An empty or whitespace path skips writing the file. The triangulated object is
                // still returned.
                if (!string.IsNullOrWhiteSpace(csDgmPath))
                {
                    // The file is named after the DGM description, which CloseAndSaveDGM sets.
                    clDgmVD.FileName_Pkt = System.IO.Path.Combine(csDgmPath, clObmenoDgm.Attributes.Description);
                    clDgmVD.SaveDgmToFile();
                }
            }

            return clDgmVD;
        }


        /// <summary>
        /// Aktualisiert die digitalen Gelände-Modelle (DGM).
        /// </summary>
        /// <param name="clVdDocument">Zeichnung</param>
        /// <param name="clDgmApp">DGM-Applikation</param>
        /// <param name="nDgmKeys">Listenelemente mit digitalem Gelände-Modell-Schlüssel</param>
        /// <param name="csDgmPath">Dateipfad des digitalen Gelände-Modells</param>
        public void UpdateDGMs(vdDocument clVdDocument, gtc.DGM.CL_gtcDGM_App clDgmApp, List<int> nDgmKeys, string csDgmPath)
        {
            // The built DGM objects are not kept. Each key is rebuilt and, given a path, written
            // to its file. Keys that yield null are skipped without notice.
            for (int i = 0; i < nDgmKeys.Count; i++)
            {
                CreateDgm(clVdDocument, clDgmApp, nDgmKeys[i], csDgmPath);
            }
        }



        /// <summary>
        /// Prüft auf Existenz und Inhalt der XProperties einer Figur
        /// </summary>
        /// <param name="clVdFigure">ein VectorDraw-Element vom Type vdFigure</param>
        /// <param name="_eXDataID">der Erkennungsschlüssel der zu prüfende Figur</param>
        /// <param name="csApplicationName">der Applikationname mit dem die Figur gezeichnet wurde</param>
        /// <returns>true wenn Figur erkannt wird, andernfalls false</returns>
        internal bool Check_XData(vdFigure clVdFigure, eOBMENO_XDataID _eXDataID, string csApplicationName)
        {
            vdXProperties XProps = clVdFigure.XProperties;

            // The marker is read from the second XProperty (index 1), so at least two entries are
            // required. Its name must equal the application name, and its value must be a boxed
            // int, or the unboxing cast throws.
            if (XProps == null || XProps.Count < 2) return false;
            if (XProps[1].Name != csApplicationName) return false;
            int n = (int)XProps[1].PropValue;

            return n == (int)_eXDataID;
        }

        /// <summary>
        /// Prüft auf Existenz und Inhalt der XProperties einer Linie und überprüft die Spezifikation des Linientyps.
        /// </summary>
        /// <param name="clVdFigure">ein VectorDraw-Element vom Type vdFigure</param>
        /// <param name="csApplicationName">der Applikationname mit dem die Figur gezeichnet wurde</param>
        /// <returns>true wenn Figur erkannt wird, andernfalls false</returns>
        internal bool Check_XData_Line(vdFigure clVdFigure, string csApplicationName)
        {
            vdXProperties XProps = clVdFigure.XProperties;

            if (XProps == null || XProps.Count < 2) return false;
            if (XProps[1].Name != csApplicationName) return false;
            int n = (int)XProps[1].PropValue;

            // Line, stake-out line and fix line are all accepted as lines. Any other marker value,
            // including point markers, is rejected.
            switch (n)
            {
                case (int)eOBMENO_XDataID.Line:
                case (int)eOBMENO_XDataID.StakeOutLine:
                case (int)eOBMENO_XDataID.FixLine:
                    return true;

                default:
                    return false;
            }
        }


        /// <summary>
        /// Erlaubt die Selektierung eines OBMENO-Punktes bzw. seines ihm zugeordneten Blockes innerhalb einer Zeichnung.
        /// </summary>
        /// <param name="clVdDocument">Zeichnung</param>
        /// <param name="csPrompt">Hinweistext für den Anwender</param>
        /// <param name="clPoint">Punkt</param>
        /// <returns>Handle des vdFigure-Elementes</returns>
        public vdHandle Select_Point(vdDocument clVdDocument, string csPrompt, out CL_obmenoPoint clPoint)
        {
            vdHandle VdHandle = null;
            gtc.GEO.Point3D clPickedPoint = null;
            bool b3DPointBySnap = false;
            clPoint = null;

            // A cancelled or failed pick returns null without raising an error.
            StatusCode clState = CL_obmenoVDRAW.PickDrawingItem(clVdDocument, ref VdHandle, out clPickedPoint, out b3DPointBySnap);
            if (clState != StatusCode.Success) return null;

            clPoint = m_Points.GetValue(VdHandle);
            // An item that is not a known point is un-highlighted before the exception, so a
            // rejected pick leaves no highlight behind.
            if (clPoint == null)
            {
                CL_gtcVDRAW.HighLightEntity(clVdDocument, VdHandle, false);
                VdHandle = null;
                throw new Exception("Gewähltes Objekt nicht zulässig");
            }
            if (VdHandle != null)
                CL_gtcVDRAW.HighLightEntity(clVdDocument, VdHandle, true);

            return VdHandle;
        }


        /// <summary>
        /// Erlaubt die Selektierung einer OBMENO-Linie bzw. ihrem zugeordneten Polyline/VDraw-Polyline innerhalb einer Zeichnung.
        /// </summary>
        /// <param name="clVdDocument">Zeichnung</param>
        /// <param name="csPrompt">Hinweistext für den Anwender</param>
        /// <param name="clLine">Linie</param>
        /// <returns>Handle des vdFigure-Elementes</returns>
        public vdHandle Select_Line(vdDocument clVdDocument, string csPrompt, out CL_obmenoLine clLine)
        {
            gtc.GEO.Point3D clPickedPoint;
            return Select_Line(clVdDocument, csPrompt, out clLine, out clPickedPoint);
        }


         /// <summary>
        /// Erlaubt die Selektierung einer OBMENO-Linie bzw. ihrem zugeordneten Polyline/VDraw-Polyline innerhalb einer Zeichnung.
        /// </summary>
        /// <param name="clVdDocument">Zeichnung</param>
        /// <param name="csPrompt">Hinweistext für den Anwender</param>
        /// <param name="clLine">Linie</param>
        /// <returns>Handle des vdFigure-Elementes</returns>
        public vdHandle Select_Line(vdDocument clVdDocument, string csPrompt, out CL_obmenoLine clLine, out gtc.GEO.Point3D clPickedPoint)
        {
            clLine = null;
            clPickedPoint = null;

            vdHandle clVdHandle = CL_gtcVDRAW.GetPolygon(clVdDocument, csPrompt, out clPickedPoint);

            // A null handle from the polygon prompt is passed straight back. No exception is
            // raised for an empty pick.
            if (clVdHandle == null) return clVdHandle;
            clLine = m_Lines.GetValue(clVdHandle);
            if (clLine == null)
            {
                CL_gtcVDRAW.HighLightEntity(clVdDocument, clVdHandle, false);
                clVdHandle = null;
                throw new Exception("Gewähltes Objekt nicht zulässig");
            }
            if (clVdHandle != null)
                CL_gtcVDRAW.HighLightEntity(clVdDocument, clVdHandle, true);

            return clVdHandle;
        }

        /// <summary>
        /// Erlaubt die Selektierung eines OBMENO-Punktes oder einer OBMENO-Linie innerhalb einer Zeichnung.
        /// </summary>
        /// <param name="clVdDocument">Zeichnung</param>
        /// <param name="csPrompt">Hinweistext für den Anwender</param>
        /// <param name="clPoint">Punkt, der vollständig belegt wird, wenn er selektiert wurde, andernfalls null</param>
        /// <param name="clLine">Linie, die vollständig belegt wird, wenn sie selektiert wurde, andernfalls null</param>
        /// <param name="bPointSelected">Kennung, ob der Punkt selektiert wurde</param>
        /// <param name=" clVdHndlFigure">VectorDraw-Handle des selektierten Kanalisationsgraphik-Symbols</param>
        /// <returns>true, bei Akzeptanz des selektierten Kanalisationsgraphik-Symbols durch den Anwender, andernfalls false</returns>
        public bool Select_PointOrLine(vdDocument clVdDocument, string csPrompt, out CL_obmenoPoint clPoint, out CL_obmenoLine clLine, out bool bPointSelected, out vdHandle clVdHndlFigure)
        {
            gtc.GEO.Point3D clPickedPoint = null;
            bool b3DPointBySnap = false;
            clPoint = null;
            clLine = null;
            bPointSelected = false;
            clVdHndlFigure = null;

            // Points are looked up first. The picked item is checked against the lines only when
            // it is not a known point.
            StatusCode clState = CL_obmenoVDRAW.PickDrawingItem(clVdDocument, ref clVdHndlFigure, out clPickedPoint, out b3DPointBySnap);
            if (clState != StatusCode.Success) return false;

            clPoint = m_Points.GetValue(clVdHndlFigure);
            if (clPoint == null)
            {
                clLine = m_Lines.GetValue(clVdHndlFigure);

                // For a line, the handle returned is the one stored with the line, which need not
                // equal the picked handle.
                if (clLine != null)
                    clVdHndlFigure = clLine.Attributes.VdrawHandle;
            }

            // On rejection the out handle still holds the picked handle, so callers can look the
            // item up in other collections.
            if (clPoint == null && clLine == null)
            {
                CL_gtcVDRAW.HighLightEntity(clVdDocument, clVdHndlFigure, false);
                return false;
            }

            bPointSelected = clPoint != null;
            if (clVdHndlFigure != null)
                CL_gtcVDRAW.HighLightEntity(clVdDocument, clVdHndlFigure, true);

            return true;
        }


        /// <summary>
        /// Erlaubt die Selektierung eines OBMENO-Punktes oder einer OBMENO-Linie innerhalb einer Zeichnung.
        /// </summary>
        /// <param name="clVdDocument">Zeichnung</param>
        /// <param name="csPrompt">Hinweistext für den Anwender</param>
        /// <param name="clPoint">Punkt, der vollständig belegt wird, wenn er selektiert wurde, andernfalls null</param>
        /// <param name="clLine">Linie, die vollständig belegt wird, wenn sie selektiert wurde, andernfalls null</param>
        /// <param name="bPointSelected">Kennung, ob der Punkt selektiert wurde</param>
        /// <returns>VectorDraw-Handle des selektierten Kanalisationsgraphik-Symbols</returns>
        public vdHandle Select_PointOrLine(vdDocument clVdDocument, string csPrompt, out CL_obmenoPoint clPoint, out CL_obmenoLine clLine, out bool bPointSelected)
        {
            vdHandle clVdHndlFigure = null;

            bool b = Select_PointOrLine(clVdDocument, csPrompt, out clPoint, out clLine, out bPointSelected, out clVdHndlFigure);
            // Only a rejected item that was actually picked throws. A failed pick leaves the
            // handle null and returns null quietly.
            if (!b && clVdHndlFigure != null)
            {
                CL_gtcVDRAW.HighLightEntity(clVdDocument, clVdHndlFigure, false);
                clVdHndlFigure = null;
                throw new Exception("Gewähltes Objekt nicht zulässig");
            }

            return clVdHndlFigure;
        }

        /// <summary>
        /// Same lookup as the six-argument overload, but a rejected item throws instead of
        /// returning false.
        /// </summary>
        public vdHandle Select_PointOrLine_Org(vdDocument clVdDocument, string csPrompt, out CL_obmenoPoint clPoint, out CL_obmenoLine clLine, out bool bPointSelected)
        {
            vdHandle VdHandleFigure = null;
            gtc.GEO.Point3D clPickedPoint = null;
            bool b3DPointBySnap = false;
            clPoint = null;
            clLine = null;
            bPointSelected = false;

            StatusCode clState = CL_obmenoVDRAW.PickDrawingItem(clVdDocument, ref VdHandleFigure, out clPickedPoint, out b3DPointBySnap);
            if (clState != StatusCode.Success) return null;

            clPoint = m_Points.GetValue(VdHandleFigure);
            if (clPoint == null)
            {
                clLine = m_Lines.GetValue(VdHandleFigure);

                if (clLine != null)
                    VdHandleFigure = clLine.Attributes.VdrawHandle;
            }

            if (clPoint == null && clLine == null)
            {
                CL_gtcVDRAW.HighLightEntity(clVdDocument, VdHandleFigure, false);
                VdHandleFigure = null;
                throw new Exception("Gewähltes Objekt nicht zulässig");
            }

            bPointSelected = clPoint != null;
            if (VdHandleFigure != null)
                CL_gtcVDRAW.HighLightEntity(clVdDocument, VdHandleFigure, true);

            return VdHandleFigure;
        }


        /// <summary>
        /// Erlaubt die Selektierung eines OBMENO-Punktes /-Linie und weiterhin eines AutoCAD-Punktes / -Linie innerhalb der Zeichnung.
        /// </summary>
        /// <param name="clVdDocument">Zeichnung</param>
        /// <param name="clFixAndStakeOutPoints">Sammlung der Festpunkte & Absteckpunkte</param>
        /// <param name="clOBMENOPoint">Punkt</param>
        /// <param name="clOBMENOLine">Linie</param>
        /// <param name="bIsObmeno">Punkt bzw. Linie ist ein Punkt/Linie aus dem OBMENO-Punkte-Linien-Bestand, true; andernfalls false</param>
        /// <param name="bPointSelected">Punkt bzw. Linie ist ausgewählt, true bei ausgewählt, andernfalls false</param>
        /// <param name="clPoint3D">Punkt</param>
        /// <param name="clPolyline">Polylinie</param>
        /// <param name="bPicked">Punkt bzw. Linie ist ausgewählt, true bei ausgewählt, andernfalls false</param>
        /// <returns></returns>
        public vdHandle Select_PointOrLine(vdDocument clVdDocument, string csPrompt, CL_obmenoFixAndStakeOutPoints clFixAndStakeOutPoints, out CL_obmenoPoint clOBMENOPoint, out CL_obmenoLine clOBMENOLine, out bool bIsObmeno, out bool bPointSelected, out gtc.GEO.Point3D clPoint3D, out gtc.GEO.PolyLine3D clPolyline, out bool bPicked)
        {
            vdHandle VdHndlFigure = null;
            bool b3DPointBySnap = false;
            clPoint3D = null;
            clOBMENOPoint = null;
            clOBMENOLine = null;
            clPolyline = null;
            bIsObmeno = true;
            bPicked = false;

            // The fourth out argument reports whether an OBMENO point was chosen. From here on
            // b3DPointBySnap means "a point was selected", and that is what bPointSelected finally
            // returns.
            bool b = Select_PointOrLine(clVdDocument, "Punkt oder Linie wählen", out clOBMENOPoint, out clOBMENOLine, out b3DPointBySnap, out VdHndlFigure);
            if (!b)
            {

                // Items outside the OBMENO points and lines are tried as fix points first, then as
                // stake-out points. Both still count as OBMENO, so bIsObmeno stays true.
                clOBMENOPoint = clFixAndStakeOutPoints.FixPoints.GetValue(VdHndlFigure);
                if (clOBMENOPoint == null)
                    clOBMENOPoint = clFixAndStakeOutPoints.StakeOutPoints.GetValue(VdHndlFigure);

                if (clOBMENOPoint == null)
                {
                    bIsObmeno = false;
                    // Only here does bPicked change. For items found in the OBMENO data it stays
                    // false even though something was selected.
                    bPicked = CL_obmenoVDRAW.CheckPickedItemAsValidPointOrPolyLine(clVdDocument, VdHndlFigure, out clPoint3D, out clPolyline, b3DPointBySnap);

                    // A foreign item that is neither a valid point nor a valid polyline clears the
                    // handle, so nothing is highlighted and null is returned.
                    if (!bPicked)
                        VdHndlFigure = null;

                    // A foreign item counts as a selected point only when a 3D point came back. A
                    // polyline leaves bPointSelected false.
                    if (clPoint3D != null)
                        b3DPointBySnap = true;
                }
                else
                    b3DPointBySnap = true;
            }

            bPointSelected = b3DPointBySnap;
            if (VdHndlFigure != null)
                gtc.VDRAW.CL_gtcVDRAW.HighLightEntity(clVdDocument, VdHndlFigure, true);
           
            return VdHndlFigure;
        }

                /// <summary>
        /// Schreibt die Datei mit den OBMENO_Punkt-Daten im CSV-Format.
        /// </summary>
        /// <param name="csFilePath">Dateipfadangabe</param>
        /// <returns>true bei erfolgreichem Schreiben, andernfalls false</returns>
        public bool WriteToCsv(string csFilePath)
        {
            if (string.IsNullOrWhiteSpace(csFilePath))
                return false;

            List<CL_CSV_PointSymbolOut> clAusgabepunkte = new List<CL_CSV_PointSymbolOut>();

            // Written with ';' between fields, no header row and en-US number format. Decimals
            // therefore use '.', which cannot clash with the separator. With
            // EnforceCsvColumnAttribute, only members marked as CSV columns are written.
            LINQtoCSV.CsvFileDescription clCsvFileDescription = new LINQtoCSV.CsvFileDescription
            {
                SeparatorChar = ';',
                FirstLineHasColumnNames = false,
                EnforceCsvColumnAttribute = true,
                FileCultureInfo = new System.Globalization.CultureInfo("en-US")
            };

            foreach (KeyValuePair<int, CL_obmenoPoint> entry in Points.PointEntries)
            {
                clAusgabepunkte.Add(new CL_CSV_PointSymbolOut
                {id = entry.Value.Attributes.PointNo,pX = entry.Value.obmenoPoint.X,pY = entry.Value.obmenoPoint.Y,pZ = entry.Value.obmenoPoint.Z,layer = entry.Value.Attributes.Layername});
            }

            // Any exception while writing is caught, logged and turned into false, so Save carries
            // on even when the CSV cannot be written.
            try
            {
                LINQtoCSV.CsvContext clCSV_Context = new LINQtoCSV.CsvContext();
                clCSV_Context.Write<CL_CSV_PointSymbolOut>(clAusgabepunkte, csFilePath, clCsvFileDescription);
            }


            catch
            {
                Logger.writeToLogFile("PAL to CSV Konvertierung fehlgeschlagen");
                return false;
            }

            return true;
        }



        /// <summary>
        /// Schreibt die Datei mit den OBMENO_Punkt-Daten im CSV-Format.
        /// </summary>
        /// <param name="csFilePath">Dateipfadangabe</param>
        /// <returns>true bei erfolgreichem Schreiben, andernfalls false</returns>
        public bool WriteToCsvWithAllItems(string csFilePath)
        {
            if (string.IsNullOrWhiteSpace(csFilePath))
                return false;

            List<CL_CSV_PointSymbolOutComplett> clAusgabepunkte = new List<CL_CSV_PointSymbolOutComplett>();

            // Same format as WriteToCsv, with code and description added per point. This variant
            // is not called by Save.
            LINQtoCSV.CsvFileDescription clCsvFileDescription = new LINQtoCSV.CsvFileDescription
            {
                SeparatorChar = ';',
                FirstLineHasColumnNames = false,
                EnforceCsvColumnAttribute = true,
                FileCultureInfo = new System.Globalization.CultureInfo("en-US")
            };

            foreach (KeyValuePair<int, CL_obmenoPoint> entry in Points.PointEntries)
            {
                clAusgabepunkte.Add(new CL_CSV_PointSymbolOutComplett
                {id = entry.Value.Attributes.PointNo,pX = entry.Value.obmenoPoint.X, pY = entry.Value.obmenoPoint.Y, pZ = entry.Value.obmenoPoint.Z, layer = entry.Value.Attributes.Layername, 
                    code = entry.Value.Attributes.Code, description = entry.Value.Attributes.Description
                });
            }

            try
            {
                LINQtoCSV.CsvContext clCSV_Context = new LINQtoCSV.CsvContext();
                clCSV_Context.Write<CL_CSV_PointSymbolOutComplett>(clAusgabepunkte, csFilePath, clCsvFileDescription);
            }


            catch
            {
                Logger.writeToLogFile("PAL to CSV Konvertierung fehlgeschlagen");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Serialisiert die XML-Datei.
        /// </summary>
        /// <returns>true im Erfolgsfall, andernfalls false</returns>
        public bool SerializeXML()
        {   
            // Uses the stored file name without checking it. Save is the path that skips an empty
            // name.
            return Cl_XmlSerDeser<CL_obmenoPointsAndLines>.SerializeXmlFile(m_csFullFileName, this);

        }

        /// <summary>
        /// Serialisiert die XML-Datei.
        /// </summary>
        /// <returns>true im Erfolgsfall, andernfalls false</returns>
        public bool SerializeXML(string filename)
        {
            return Cl_XmlSerDeser<CL_obmenoPointsAndLines>.SerializeXmlFile(filename, this);

        }

        /// <summary>
        /// Speichert die Daten
        /// </summary>
        public void Save()
        {
            // Without a file name nothing is written. The in-memory changes of the calling Add,
            // Update or Remove method are kept regardless.
            if (!string.IsNullOrWhiteSpace(m_csFullFileName)) 
            {
                // Both writes report success as a bool, but Save ignores both results. A failed
                // XML write does not stop the CSV write.
                SerializeXML(m_csFullFileName);
                // The CSV lands beside the XML with only the extension changed, e.g. "proj.xml"
                // gives "proj.csv". It holds the short point list.
                WriteToCsv(System.IO.Path.ChangeExtension(m_csFullFileName, ".csv"));
            }
            
        }
    }


  

}
