/*
 * Holds one measured line as an in-memory 3D polyline with its control points and attributes, and
 * mirrors edits onto the matching entity in a VectorDraw document. Vertex edits hand the current
 * vertex object to the control-point container, so those calls run before the vertex is changed or
 * removed. Each mutating method stamps Attributes.LastChangedAt. Closing, area mode and vertex
 * removal rebuild the description: the previously appended length and area suffixes are stripped,
 * and fresh ones are appended, with the area taken from a triangulation of the closed outline.
 * Drawing deletes the previous entity by its stored handle before creating a new one, then redraws
 * the control-point spheres.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using gtc;
using gtc.DGM;
using gtc.GEO;
using gtc.VDRAW;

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
    /// <summary>
    /// Class for a line of a DGM-model of a transect line (LINE, DITCH...)
    /// contains a polyline and all MTSpoints that where measured for generating the dgm model
    /// as well as the attributes of the transect line
    /// </summary>
    public class CL_obmenoLine
    {
        /// <summary>
        /// List of 3DPoints representing the lines of a transect
        /// </summary>
        public PolyLine3D Polyline { get; set; }

        /// <summary>
        /// The attributes of a transect
        /// </summary>
        public CL_PaL_LineAttributes Attributes { get; set; }

        /// <summary>
        /// List of OBMENOPoints (containing the orientation values for every point) that represent the control points of a line
        /// </summary>
        public CL_obmenoPointContainer ControlPoints { get; set; }

        /// <summary>
        /// Keys of ObmenoDgms that are based on this line
        /// </summary>
        public List<int> KeysOfDedicatedDgms { get; set; }

        /// <summary>
        /// Parameterless ctor
        /// </summary>
        public CL_obmenoLine()
        {
            // All four members start non-null, so the methods below can use them on a fresh
            // instance without null checks.
            Polyline        = new PolyLine3D();
            Attributes      = new CL_PaL_LineAttributes();
            
            ControlPoints   = new CL_obmenoPointContainer();
            KeysOfDedicatedDgms = new List<int>();

        }
        
        #region Methods
        /// <summary>
        /// Adds Point to polyline and to list
        /// </summary>
        /// <param name="clNewObmenoPoint"></param>
        /// <param name="nIndexPoint"></param>
        public void AddPoint(CL_obmenoPoint clNewObmenoPoint, int nIndexPoint)
        {
            // The control point goes into the container while a new Point3D built from its
            // coordinates is inserted at nIndexPoint. nIndexPoint must be a valid insert position
            // for Polyline, and it has no effect on where the container stores the control point.
            ControlPoints.Add(clNewObmenoPoint);
            Polyline.Insert(nIndexPoint, new Point3D(clNewObmenoPoint.obmenoPoint));
            Attributes.LastChangedAt = DateTime.Now;
        }

        /// <summary>
        /// Reverses the direction of the line (polyline and entry in vd-file)
        /// </summary>
        /// <param name="clVdDocument"></param>
        public void Reverse(vdDocument clVdDocument)
        {
            // The in-memory vertex order is reversed first. The drawn entity is found through
            // Attributes.VdrawHandle; when that handle is null or names no vdPolyline, only the
            // in-memory order changes, though the timestamp is still updated.
            Polyline.Invers();
            if (Attributes.VdrawHandle != null)
            {
                vdPolyline clVdPlineEntry = clVdDocument.FindFromHandle(Attributes.VdrawHandle, typeof(vdPolyline)) as vdPolyline;
                if (clVdPlineEntry != null)
                {
                    clVdPlineEntry.Reverse();
                    clVdPlineEntry.Invalidate(); clVdPlineEntry.Update();
                }
            }
            Attributes.LastChangedAt = DateTime.Now;
        }

        /// <summary>
        /// Flattens the line onto one height: each vertex gets Z = dNewZ (e.g. 12.5 on all of them)
        /// while X and Y stay, and the control-point container is given the same value.
        /// </summary>
        public void Update_Z_Value(double dNewZ)
        {
            for (int i = 0; i < Polyline.Count; i++)
                this.Polyline[i].Z = dNewZ;
            ControlPoints.Update_Z_Value(dNewZ);
            Attributes.LastChangedAt = DateTime.Now;
        }

        /// <summary>
        /// Updates the coordinates of a point
        /// </summary>
        /// <param name="clNewPoint"></param>
        /// <param name="nIndexPoint"></param>
        public void UpdatePoint(Point3D clNewPoint, int nIndexPoint)
        {            
            // The container receives the vertex before it is overwritten; swapping these two lines
            // would hand it a vertex that already holds clNewPoint.
            ControlPoints.Update(Polyline[nIndexPoint], clNewPoint);
            Polyline[nIndexPoint].Set(clNewPoint);
            Attributes.LastChangedAt = DateTime.Now;
        }

        /// <summary>
        /// Removes a Point from polyline and from list
        /// </summary>
        /// <param name="nIndexPoint"></param>
        /// <param name="clVdDocument"></param>
        public void RemovePoint(int nIndexPoint, vdDocument clVdDocument)
        {
            // Out-of-range indices, including any index on an empty polyline, are ignored without
            // touching the timestamp or the description.
            if (nIndexPoint < 0 || nIndexPoint >= Polyline.Count)
                return;
            // The control point is removed while the vertex still exists, because the vertex is
            // what is passed to find it. Afterwards the description is rebuilt, so its length
            // suffix matches the shorter line.
            ControlPoints.Remove(Polyline[nIndexPoint], clVdDocument);
            Polyline.RemoveAt(nIndexPoint);
            Attributes.LastChangedAt = DateTime.Now;
            this.UpdateLineDescription(clVdDocument);
        }

        /// <summary>
        /// Closes the slected line in the document
        /// </summary>
        /// <param name="clVdDocument"></param>
        /// <param name="Close"></param>
        public void LineClose(vdDocument clVdDocument, bool Close)
        {
            // Without a drawing handle or a matching vdPolyline nothing changes, so
            // Polyline.Closed and Attributes.Closed only change together with the drawn entity's
            // flag.
            if (Attributes.VdrawHandle == null)
                return;

            vdPolyline clVdPlineEntry = clVdDocument.FindFromHandle(Attributes.VdrawHandle, typeof(vdPolyline)) as vdPolyline;
            if (clVdPlineEntry != null)
            {
                // Areas stay closed: any open or close request on an area line returns here, after
                // the lookup and before any change.
                if (this.Attributes.IsArea)
                    return;

                if (Close)
                    clVdPlineEntry.Flag = VdConstPlineFlag.Closed;
                else
                    clVdPlineEntry.Flag = VdConstPlineFlag.Open;
                Polyline.Closed = Close;
                Attributes.Closed = Close;
                // The description is rebuilt after the closed state changes, and the entity is
                // refreshed last so it shows the new flag.
                SetAttributesDescriptionLenghtOrSurface(clVdPlineEntry, clVdDocument);
                clVdPlineEntry.Invalidate(); clVdPlineEntry.Update();

            }
        }

        /// <summary>
        /// Turns the line into a filled area. It closes the drawn entity, the polyline and the
        /// attributes, and sets IsArea before rebuilding the description so the area suffix is
        /// included. It then gives the entity a color fill in its pen color index with alpha
        /// blending 155. Like LineClose, it does nothing when the handle is missing or unresolved.
        /// </summary>
        public void ChangeToArea(vdDocument clVdDocument)
        {
            if (Attributes.VdrawHandle == null)
                return;

            vdPolyline clVdPlineEntry = clVdDocument.FindFromHandle(Attributes.VdrawHandle, typeof(vdPolyline)) as vdPolyline;
            if (clVdPlineEntry != null)
            {
                clVdPlineEntry.Flag = VdConstPlineFlag.Closed;
                Polyline.Closed = true;
                Attributes.Closed = true;
                Attributes.IsArea = true;
                SetAttributesDescriptionLenghtOrSurface(clVdPlineEntry, clVdDocument);
                
                clVdPlineEntry.HatchProperties = new vdHatchProperties();
                clVdPlineEntry.HatchProperties.FillMode = VdConstFill.VdFillModeColor;
                clVdPlineEntry.HatchProperties.FillColor.ColorIndex = clVdPlineEntry.PenColor.ColorIndex;
                clVdPlineEntry.HatchProperties.FillColor.AlphaBlending = 155;
                clVdPlineEntry.Invalidate(); clVdPlineEntry.Update();                          
            }
        }

        /// <summary>
        /// Undoes ChangeToArea only in part. IsArea is cleared before the description is rebuilt,
        /// so the area suffix is dropped, and the fill is removed. The line stays closed in the
        /// entity, the polyline and the attributes.
        /// </summary>
        public void TurnOffArea(vdDocument clVdDocument)
        {
            if (Attributes.VdrawHandle == null)
                return;

            vdPolyline clVdPlineEntry = clVdDocument.FindFromHandle(Attributes.VdrawHandle, typeof(vdPolyline)) as vdPolyline;
            if (clVdPlineEntry != null)
            {
               
                Attributes.IsArea = false;
                SetAttributesDescriptionLenghtOrSurface(clVdPlineEntry, clVdDocument);
                clVdPlineEntry.HatchProperties = null;
                clVdPlineEntry.Invalidate(); clVdPlineEntry.Update();
            }
        }

        /// <summary>
        /// Gets the area of the lines (must be a valid polygon)
        /// </summary>
        public double Area3D(CL_gtcDGM_App clDgmApp)
        {
            // Lines not in area mode yield 0 without triangulating.
            double result = 0.0;
            if(!this.Attributes.IsArea)
                return result;
            // returns area in m2

            // Area calculation with triangulation (like Simple Mmodule)
            CL_gtcDGM clNewDGM = new CL_gtcDGM(clDgmApp);
            // The outline is triangulated as one closed breakline. Vertices are named #1, #2 and
            // so on, and the breakline lists those names in vertex order and then #1 again; e.g.
            // four vertices give points #1 to #4 and the breakline #1 #2 #3 #4 #1.
            List<gtcPointAttr> clBreakPoints = new List<gtcPointAttr>();
            List<string> breakLineStrings = new List<string>();
            string strValue = string.Empty;
            // Invers is applied to a new PolyLine3D built from Polyline, not to Polyline itself. A
            // positive Area therefore reverses only the point order fed to the triangulation,
            // while the line keeps its own order.
            PolyLine3D clPolyline = new PolyLine3D(Polyline);
            if (clPolyline.Area > 0)
                clPolyline.Invers();
            for (int i = 0; i < clPolyline.Count; i++)
            {
                gtcPointAttr point = new gtcPointAttr(clPolyline[i]);
                strValue = string.Format("#{0}", i + 1);
                point.m_csPunktnr = strValue;
                clBreakPoints.Add(point);
                breakLineStrings.Add(strValue);
            }
            breakLineStrings.Add("#1"); // the first point is in the polygon twice (fisrt and last)

            try
            {
                // Only the area written by Flaechen is used; the volume sum it also fills is
                // ignored. A failed triangulation leaves 0, and any exception also becomes 0
                // instead of reaching the description code.
                if (clNewDGM.DoTriangulationVektor(clBreakPoints, null, breakLineStrings, null, false))
                {
                    double volumeSum     = 0.0;
                    clNewDGM.Flaechen(ref volumeSum,  ref result);
                }
            }
            catch
            {
                result = 0.0;
            }

            return result;
        }

         /// <summary>
        /// Sets the description of a transect-line with the length of the line as well as the surface if the line is an area
        /// </summary>
        public void SetAttributesDescriptionLenghtOrSurface(vdPolyline VdPolyline, vdDocument clVdDocument)
        {
            // Strips the suffixes appended by an earlier call, so repeated calls don't pile them
            // up. First a last word ending in m² is removed, then a last word that parses as a
            // number once trailing m characters are trimmed, so a user word such as 200m at the
            // end goes too. E.g. Ditch 12.34m 5.67m² becomes Ditch 12.34m and then Ditch, which is
            // rebuilt as Ditch 15.00m for a non-area line of 3D length 15.
            if (!String.IsNullOrEmpty(Attributes.Description))
            {
                int lastindex1 = Attributes.Description.LastIndexOf(" ");
                if (lastindex1 >= 0 && Attributes.Description.EndsWith("m²"))
                    Attributes.Description = Attributes.Description.Substring(0, Attributes.Description.LastIndexOf(" "));
                int lastindex2 = Attributes.Description.LastIndexOf(" ");
                if (lastindex2 >= 0 && Attributes.Description.EndsWith("m") && double.TryParse(Attributes.Description.Substring(lastindex2 + 1).TrimEnd('m'), out _))
                    Attributes.Description = Attributes.Description.Substring(0, Attributes.Description.LastIndexOf(" "));
            }
            // Both numbers use two decimals, and each area call builds a new CL_gtcDGM_App. An
            // empty description yields a leading space, as in " 15.00m", which the stripping above
            // reduces back to empty on the next call.
            if (Attributes.IsArea)
            {
                //with triangulation method
                double area = Area3D(new CL_gtcDGM_App());
                Attributes.Description = Attributes.Description + " " + Polyline.Length3D().ToString("F2") + "m" + " " + area.ToString("F2") + "m²";
            }
            else
                Attributes.Description = Attributes.Description + " " + Polyline.Length3D().ToString("F2") + "m";
        }

        /// <summary>
        /// Sets the description of a transect-line with the length of the line as well as the surface if the line is an area
        /// </summary>
        public void UpdateLineDescription(vdDocument clVdDocument)
        {
            // Same suffix stripping and rebuild as SetAttributesDescriptionLenghtOrSurface, for
            // callers such as RemovePoint that only hold the document.
            vdPolyline VdPolyline = clVdDocument.FindFromHandle(Attributes.VdrawHandle, typeof(vdPolyline)) as vdPolyline;

            if (!String.IsNullOrEmpty(Attributes.Description))
            {
                int lastindex1 = Attributes.Description.LastIndexOf(" ");
                if (lastindex1 >= 0 && Attributes.Description.EndsWith("m²"))
                    Attributes.Description = Attributes.Description.Substring(0, Attributes.Description.LastIndexOf(" "));
                int lastindex2 = Attributes.Description.LastIndexOf(" ");
                if (lastindex2 >= 0 && Attributes.Description.EndsWith("m") && double.TryParse(Attributes.Description.Substring(lastindex2 + 1).TrimEnd('m'), out _))
                    Attributes.Description = Attributes.Description.Substring(0, Attributes.Description.LastIndexOf(" "));
            }
            if (Attributes.IsArea)
            {
                double area = Area3D(new CL_gtcDGM_App());
                Attributes.Description = Attributes.Description + " " + Polyline.Length3D().ToString("F2") + "m" + " " + area.ToString("F2") + "m²";
            }
            else
                Attributes.Description = Attributes.Description + " " + Polyline.Length3D().ToString("F2") + "m";
        }

        #endregion
         

        #region Draw 

        /// <summary>
        /// Replaces a control point's marker. Any earlier entity under its handle is deleted first
        /// so redraws don't stack spheres. A sphere of radius 0.1 is then created at the point on
        /// the line's layer and color, tagged with XData value 115, and its handle is stored on the
        /// point.
        /// </summary>
        public void DrawMeasuredPoint(vdDocument VdDocument, CL_obmenoPoint clPointEntry , string csApplicationName, string csTheme)
        {
            if (clPointEntry.Attributes.m_VdHandle != null)
                gtc.VDRAW.CL_gtcVDRAW.DeleteEntity(VdDocument, clPointEntry.Attributes.m_VdHandle);
            CL_gtcXData clXdata = new CL_gtcXData(csApplicationName, csTheme, 115);
            clPointEntry.Attributes.m_VdHandle = gtc.VDRAW.CL_gtcVDRAW.CreateSphere(VdDocument, clPointEntry.obmenoPoint, 0.1, this.Attributes.Layername, this.Attributes.gtcColor.SysColor, clXdata);
        }

        public void DrawAllMeasuredPoints(vdDocument VdDocument, string csApplicationName, string csTheme)
        {
            // Entries whose value comes back null are skipped.
            foreach (int PointKey in this.ControlPoints.PointEntries.Keys)
            {
                CL_obmenoPoint clPointEntry = this.ControlPoints.GetValue(PointKey);
                if (clPointEntry == null)
                    continue;
                this.DrawMeasuredPoint(VdDocument, clPointEntry, csApplicationName, csTheme);
            }
        }

        public void DropAllMeasuredPoints(vdDocument VdDocument)
        {
            // Points without a marker handle are skipped. The handle is cleared only when it
            // resolves to a figure, so a later DrawMeasuredPoint won't try to delete that figure
            // again.
            foreach (int key in this.ControlPoints.PointEntries.Keys)
            {
                CL_obmenoPoint clPointEntry = this.ControlPoints.GetValue(key);
                if (clPointEntry == null
                     || clPointEntry.Attributes.m_VdHandle == null)
                    continue;
                vdFigure clVdFigure = VdDocument.FindFromHandle(clPointEntry.Attributes.m_VdHandle, typeof(vdFigure)) as vdFigure;
                if (clVdFigure != null)
                {
                    clVdFigure.Deleted = true;
                    clPointEntry.Attributes.m_VdHandle = null;
                    clVdFigure.Update();
               }
            }
        }

        /// <summary>
        /// Recreates the line entity. The old one is deleted by m_VdHandle, the closed flag is
        /// copied onto the polyline, and one of four CreatePolyline3D calls is chosen by whether a
        /// symbol is set and whether the line is an area.
        /// </summary>
        internal void Draw(vdDocument VdDocument, string csApplicationName, string csTheme, eOBMENO_XDataID eXDataID)
        {
            vdHandle _VdHandle = null;
            CL_gtcXData clXData = new CL_gtcXData(csApplicationName, csTheme, (int)eXDataID);
            if (this.Attributes.m_VdHandle != null)
                gtc.VDRAW.CL_gtcVDRAW.DeleteEntity(VdDocument, this.Attributes.m_VdHandle);
            Polyline.Closed = this.Attributes.Closed;

            // if no symbol is to be displayed, display the line
            if (string.IsNullOrEmpty(this.Attributes.Symbol))
            {
                if (Attributes.IsArea)
                {
                    // Setting Alpha to 155 changes the color stored in Attributes, not just this
                    // drawing, so it stays on the line for later draws.
                    Attributes.gtcColor.Alpha = 155;
                    _VdHandle = gtc.VDRAW.CL_gtcVDRAW.CreatePolyline3D(VdDocument, this.Polyline, VdConstFill.VdFillModeColor, this.Attributes.Width, this.Attributes.Layername, this.Attributes.gtcColor.SysColor, clXData);
                }
                else
                    _VdHandle = gtc.VDRAW.CL_gtcVDRAW.CreatePolyline3D(VdDocument, this.Polyline, this.Attributes.Width, this.Attributes.Layername, this.Attributes.gtcColor.SysColor, clXData);

            }
            // otherwise display symbol
            else
            {

                if (Attributes.IsArea)
                {
                    Attributes.gtcColor.Alpha = 155;
                    _VdHandle = gtc.VDRAW.CL_gtcVDRAW.CreatePolyline3D(VdDocument, this.Polyline, VdConstFill.VdFillModeColor, this.Attributes.Width, this.Attributes.Layername, this.Attributes.gtcColor.SysColor, this.Attributes.Symbol, 1, clXData);

                }
                else
                    _VdHandle = gtc.VDRAW.CL_gtcVDRAW.CreatePolyline3D(VdDocument, this.Polyline, this.Attributes.Width, this.Attributes.Layername, this.Attributes.gtcColor.SysColor, this.Attributes.Symbol, 1, clXData);

            }
            // The new handle replaces the old one for the next redraw or lookup, and the
            // control-point markers are redrawn after the line.
            this.Attributes.m_VdHandle = _VdHandle;

            DrawAllMeasuredPoints(VdDocument, csApplicationName, csTheme);
        }


        /// <summary>
        /// Draws with the Line XData id.
        /// </summary>
        public void Draw(vdDocument VdDocument, string csApplicationName, string csTheme)
        {
            Draw(VdDocument, csApplicationName, csTheme, eOBMENO_XDataID.Line);
        }
        #endregion

    }
}
