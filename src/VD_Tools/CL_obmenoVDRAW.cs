/*
 * Wraps VectorDraw document operations for picking figures interactively, offsetting and copying
 * 3D polylines, finding intersections and importing points. The pick methods all run through
 * PickDrawingItem. It temporarily changes snap and selection-preview settings, turns a world click
 * into a pixel hit test and returns a figure handle through a ref parameter. Callers look the
 * figure up again by that handle, highlight it and convert it to a PolyLine3D or a block insert
 * point. Offset and copy results go into the drawing via CL_gtcVDRAW and are then highlighted and
 * redrawn. Each line of a KOO text file becomes a block insert chosen by its symbol key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using gtc.GEO;
using gtc.TG;
using gtc.VDRAW;
using obmeno.Geo;
using VectorDraw.Actions;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Render;

namespace obmeno.VD_Tools
{
    /// <summary>
    /// Holds only static helpers and no state of its own; all state lives in the vdDocument passed
    /// to each call.
    /// </summary>
    public class CL_obmenoVDRAW
    {
        #region (== Funktionen zu Elementen ==)

        /// <summary>
        /// Paints a marker circle straight onto the document's active action render with pen color
        /// index 0 and pen width 0.2.
        /// </summary>
        public static void GrDrawCircle(vdDocument clVdDocument, gPoint clCenter, double dRadius)
        {
            // The view is redrawn before painting so the circle lands on a freshly drawn view.
            clVdDocument.Redraw(true);

            vdCircle clCircle = new vdCircle();
            // The circle is tied to the document only for defaults and rendering. It is never
            // added to an entity collection, so it is drawn once and not stored in the drawing.
            clCircle.SetUnRegisterDocument(clVdDocument);
            clCircle.setDocumentDefaults();
            clCircle.Center = clCenter;
            clCircle.PenColor.ColorIndex = 0;
            clCircle.Radius = dRadius;
            clCircle.PenWidth = 0.2;
            clCircle.Draw(clVdDocument.ActiveActionRender);
        }
        /// <summary>
        /// Zeichnet einen Kreis am Mausklickpunkt
        /// </summary>
        public static void GrDrawCircle(vdDocument clVdDocument, gPoint clCenter)
        {
            // The radius is 0.25 drawing units minus one pixel size. With a pixel size of 0.01 the
            // circle gets radius 0.24.
            double dRadius = 0.25 - clVdDocument.ActiveActionRender.PixelSize;
            GrDrawCircle(clVdDocument, clCenter, dRadius);
        }

        /// <summary>
        /// Erwartet <paramref name="clVdHndlFigure"/> mit einem Wert, wenn eine Figur selektiert wurde, die
        /// anschließend mit der Methode <see cref="CL_gtcVDRAW.HighLightEntity"/> invertiert werden soll.
        /// Wenn <paramref name="clVdHndlFigure"/> nicht null ist, wird der vorherige Invertiervorgang rückgängig gemacht.
        /// In <paramref name="clVdHndlFigure"/> wird der Zeiger auf die Handle ggf. als Ergebnis zurückgegeben.
        /// </summary>
        public static StatusCode PickDrawingItem(vdDocument clVdDocument, ref vdHandle clVdHndlFigure, out Point3D clPoint, out bool bIsPoint)
        {
            // Picks one figure at a user click. Any figure highlighted by the previous pick is
            // reset first. On success the new handle goes back through clVdHndlFigure. The new
            // figure is not highlighted here; callers do that after looking it up again.
            vdFigure clVdFigure = null;
            clPoint = null;
            bIsPoint = false;
            // A non-null incoming handle marks the previous pick. Its figure is un-highlighted and
            // the handle cleared, so a cancelled pick always leaves clVdHndlFigure null.
            if (clVdHndlFigure != null)
            {
                clVdFigure = (vdFigure)clVdDocument.FindFromHandle(clVdHndlFigure, typeof(vdFigure));
                if (clVdFigure != null)
                    clVdFigure.HighLight = false;   // die vorher selektierte Figur wird wieder auf Normalansicht gesetzt
                clVdHndlFigure = null;
                clVdFigure = null;
            }

            vdActionUtility clActUtil = clVdDocument.ActionUtility;
            // The current snap mode is saved here and put back in the finally block, so the
            // temporary snap settings never outlive this call.
            OsnapMode eModeSave = clVdDocument.osnapMode;
            clVdDocument.GlobalRenderProperties.OsnapColor = System.Drawing.Color.Red;
            // While picking, the cursor snaps to end points, centres, nodes and intersections, and
            // the snap marker is drawn in red.
            clVdDocument.osnapMode = OsnapMode.END | OsnapMode.CEN | OsnapMode.NODE | OsnapMode.INTERS;

            // Selection preview is switched on only when it was off, and only in that case is it
            // switched back afterwards.
            vdRenderGlobalProperties.SelectionPreviewFlags ePreviewSave = clVdDocument.GlobalRenderProperties.SelectionPreview;
            if (ePreviewSave == vdRenderGlobalProperties.SelectionPreviewFlags.None)
                clVdDocument.GlobalRenderProperties.SelectionPreview = vdRenderGlobalProperties.SelectionPreviewFlags.BackgroundFigures;
            gPoint clPt = null;
            StatusCode sc = StatusCode.Cancel;
            try
            {
                // Blocks until the user clicks or cancels. The prompt is cleared and layer "0"
                // made active right after, whether or not a point was picked.
                sc = clActUtil.getUserPoint(out clPt);
                clVdDocument.Prompt(null);
                CL_gtcVDRAW.SetActiveLayer(clVdDocument, "0");
                if (sc == StatusCode.Success)
                {
                    // The picked world point is mapped to pixel coordinates and truncated to whole
                    // pixels. For example, 412.8 and 95.3 become the mouse point (412, 95). The
                    // hit test then searches within the render's pick size around that pixel.
                    gPoint clPlaneCc = clVdDocument.World2PixelMatrix.Transform(clPt);
                    System.Drawing.Point clMouse = new System.Drawing.Point((int)clPlaneCc.x, (int)clPlaneCc.y);
                    clVdFigure = clVdDocument.ActiveLayOut.GetEntityFromPoint(clMouse, clVdDocument.ActiveLayOut.Render.GlobalProperties.PickSize, false);
                    // A click on empty space returns Cancel. The handle stays null and the finally
                    // block still restores snap mode and preview.
                    if (clVdFigure == null)
                    {   // Fangen geklickter Punkt selektiert nichts
                        return StatusCode.Cancel;
                    }
                    clVdHndlFigure = clVdFigure.Handle;
                }
            }
            catch { sc = StatusCode.Cancel; }
            finally
            {
                clVdDocument.osnapMode = eModeSave;
                if (ePreviewSave == vdRenderGlobalProperties.SelectionPreviewFlags.None)
                    clVdDocument.GlobalRenderProperties.SelectionPreview = ePreviewSave;
            }
            return sc;
        }

        /// <summary>
        /// Picks a figure, then highlights it and returns its points when it is a 3D line object.
        /// The returned status is not used; only the handle decides.
        /// </summary>
        public static PolyLine3D PickPolyLine(vdDocument clVdDocument, ref vdHandle clVdHndlFigure)
        {
            Point3D pkt;
            bool bIsPoint;
            PickDrawingItem(clVdDocument, ref clVdHndlFigure, out pkt, out bIsPoint);
            // A null handle means nothing was picked, so there is no figure to look up.
            if (clVdHndlFigure == null)
                return null;
            vdFigure clVdFigure = (vdFigure)clVdDocument.FindFromHandle(clVdHndlFigure, typeof(vdFigure));
            // The figure stays highlighted and its handle stays set even when it is not a line
            // object and null is returned. The next PickDrawingItem call with this handle resets
            // the highlight.
            clVdFigure.HighLight = true;

            if (CL_gtcVDRAW.Is3DLineObject(clVdFigure))
            {
                return CL_gtcVDRAW.GetPolyVekFromEntity(clVdFigure, true);
            }
            else
                return null;
        }

        /// <summary>
        /// Classifies a picked figure. A 3D line object yields clPolyline. A block reference yields
        /// its insert position in clPoint. Anything else is un-highlighted and yields false, as
        /// does a handle that finds no figure.
        /// </summary>
        public static bool CheckPickedItemAsValidPointOrPolyLine(vdDocument clVdDocument, vdHandle clVdHndlFigure,
            out Point3D clPoint, out PolyLine3D clPolyline, bool bIsPoint)
        {
            clPolyline = null;
            clPoint = null;
            bIsPoint = false;

            if (bIsPoint)   // der angeklickte Punkt sollte bereits selektiert sein (CNTRL+E = Fangmodus Endpunkt)
                return true;

            // PickDrawingItem() lies in 'clVdHndlFigure' eine Handle zurück
            // damit sollte die zugehörige Figur zu erreichen sein
            vdFigure clVdFigure = (vdFigure)clVdDocument.FindFromHandle(clVdHndlFigure, typeof(vdFigure));
            if (clVdFigure != null)
            {
                clVdFigure.HighLight = true;

                // The line check runs before the block check, so a figure accepted by
                // Is3DLineObject is always returned as a polyline, never as a point.
                if (CL_gtcVDRAW.Is3DLineObject(clVdFigure))
                {
                    clPolyline = CL_gtcVDRAW.GetPolyVekFromEntity(clVdFigure, true);
                    bIsPoint = false;
                    return true;
                }
                
                // The block-reference test also fills clPoint, so on true the insert position is
                // already in place.
                if (CL_gtcVDRAW.GetBlockRefInsertPosition(clVdFigure, out clPoint))
                {
                    bIsPoint = true;
                    return true;
                }

                // Reached only when the figure is neither a line object nor a block reference; its
                // highlight is undone so a rejected pick leaves no visible mark.
                clVdFigure.HighLight = false;   // die vorher selektierte Figur wird wieder auf Normalansicht gesetzt
            }

            return false;
        }

        /// <summary>
        /// Combines PickDrawingItem and CheckPickedItemAsValidPointOrPolyLine. False means the pick
        /// was cancelled, hit nothing, or hit a figure of neither kind.
        /// </summary>
        public static bool PickPointOrPolyLine(vdDocument clVdDocument, ref vdHandle clVdHndlFigure,
            out Point3D clPoint, out PolyLine3D clPolyline, out bool bIsPoint)
        {
            clPolyline = null;
            clPoint = null;
            bIsPoint = false;
            // A non-success status ends the call with false before any lookup, so the check method
            // only ever sees a handle from a successful pick.
            StatusCode sc = PickDrawingItem(clVdDocument, ref clVdHndlFigure, out clPoint, out bIsPoint);
            if (sc != StatusCode.Success)
                return false;

            return CheckPickedItemAsValidPointOrPolyLine(clVdDocument, clVdHndlFigure, out clPoint, out clPolyline, bIsPoint);
        }

        /// <summary>
        /// Performs the same pick and classification as PickPointOrPolyLine, with the
        /// classification written out inline: polyline first, then block insert point, otherwise
        /// un-highlight and return false.
        /// </summary>
        public static bool PickPointOrPolyLine_Org(vdDocument clVdDocument, ref vdHandle clVdHndlFigure,
            out Point3D clPoint, out PolyLine3D clPolyline, out bool bIsPoint)
        {
            clPolyline = null;
            clPoint = null;
            bIsPoint = false;
            StatusCode sc = PickDrawingItem(clVdDocument, ref clVdHndlFigure, out clPoint, out bIsPoint);
            if (sc != StatusCode.Success)
                return false;

            if (bIsPoint)   // der angeklickte Punkt sollte bereits selektiert sein (CNTRL+E = Fangmodus Endpunkt)
                return true;

            // PickDrawingItem() lies in 'clVdHndlFigure' eine Handle zurück
            // damit sollte die zugehörige Figur zu erreichen sein
            vdFigure clVdFigure = (vdFigure)clVdDocument.FindFromHandle(clVdHndlFigure, typeof(vdFigure));
            // The figure looked up from the handle is highlighted before being classified, so a
            // valid result comes back already marked in the drawing.
            clVdFigure.HighLight = true;

            if (CL_gtcVDRAW.Is3DLineObject(clVdFigure))
            {
                clPolyline = CL_gtcVDRAW.GetPolyVekFromEntity(clVdFigure, true);
                bIsPoint = false;
                return true;
            }
            else if (CL_gtcVDRAW.GetBlockRefInsertPosition(clVdFigure, out clPoint))
            {
                bIsPoint = true;
                return true;
            }
            else
                clVdFigure.HighLight = false;   // die vorher selektierte Figur wird wieder auf Normalansicht gesetzt

            return false;
        }

        /// <summary>
        /// Asks for a single click without snap changes or hit testing. Returns the world
        /// coordinates as a new Point3D, or null when the user cancels.
        /// </summary>
        public static Point3D PickPoint(vdDocument clVdDocument)
        {
            vdActionUtility clActUtil = clVdDocument.ActionUtility;
            StatusCode sc;
            gPoint p;
            sc = clActUtil.getUserPoint(out p);
            // The command prompt is cleared whether the click succeeded or not.
            clVdDocument.Prompt(null);
            if (sc == StatusCode.Success)
                return new Point3D(p.x, p.y, p.z);
            else
                return null;
        }
        #endregion (== Funktionen zu Elementen ==)

        /// <summary>
        /// Bestimmt Versatzseite zu Kantenpolygon
        /// </summary>
        public static void GetSideOfPoly(Point3D clPoint, List<Point3D> clPolyPkt, out bool bLinks)
        {
            // Decides whether clPoint lies left of the polygon. A two-point polygon is checked by
            // direction angles; a longer one by the angle at the vertex nearest the point.
            bLinks = true;

            double dRwInit, dRwBlick;
            if (clPolyPkt.Count == 2)
            {
                dRwInit = gtcGeo.Richtungswinkel(clPolyPkt[0], clPolyPkt[1]);
                dRwBlick = gtcGeo.Richtungswinkel(clPolyPkt[0], clPoint);

                // Angles here use a full circle of 400 units. The difference is wrapped into 0 to
                // 400 and values above 200 mean left. Example: edge direction 300 and direction to
                // the point 50 give -250, wrapped to 150, so the point is on the right.
                dRwInit = dRwBlick - dRwInit;
                if (dRwInit < 0)
                    dRwInit += 400;

                if (dRwInit > 200)
                    bLinks = true;
                else
                    bLinks = false;
            }
            else
            {
                // Finds the vertex nearest to clPoint by 2D distance. When distances are equal the
                // earlier vertex wins, because only a strictly smaller distance replaces the
                // current one.
                int nKantenIndex = 0;
                double dDist = clPoint.Distance2D(clPolyPkt[0]);
                double dDist1;
                for (int i = 1; i < clPolyPkt.Count; i++)
                {
                    dDist1 = clPoint.Distance2D(clPolyPkt[i]);
                    if (dDist1 < dDist)
                    {
                        nKantenIndex = i;
                        dDist = dDist1;
                    }
                }
                // Moves the index so that three consecutive vertices exist. With 5 points, nearest
                // index 4 or 3 becomes 2, index 2 becomes 1, and index 1 or 0 stays as it is.
                if (nKantenIndex > clPolyPkt.Count - 3)
                    nKantenIndex = clPolyPkt.Count - 3;
                else if (nKantenIndex > 1)
                    nKantenIndex--;
                // Compares the angle at the middle vertex toward the next vertex with the angle
                // toward clPoint. A larger polygon angle means the point is on the left.
                dRwInit = gtcGeo.Brechungswinkel(clPolyPkt[nKantenIndex], clPolyPkt[nKantenIndex + 1], clPolyPkt[nKantenIndex + 2]);
                dRwBlick = gtcGeo.Brechungswinkel(clPolyPkt[nKantenIndex], clPolyPkt[nKantenIndex + 1], clPoint);

                if (dRwInit > dRwBlick)
                    bLinks = true;
                else
                    bLinks = false;
            }
        }

        /// <summary>
        /// Forwards to CL_gtcVDRAW.Poly3D_Versetzen and drops the offset polyline it returns,
        /// keeping only the offset edges and the success flag.
        /// </summary>
        internal static bool Poly3D_Versetzen(PolyLine3D clPolyPkt, out List<Line3D> clPktKante, CL_gtcPolyOffsetParameter clParameter)
        {
            PolyLine3D clPltPoly;

            return CL_gtcVDRAW.Poly3D_Versetzen(clPolyPkt, out clPltPoly, out clPktKante, clParameter);
        }

        public static vdHandle ChangeSidePoly3DOffset(vdDocument clVdDocument, CL_gtcPolyOffsetParameter clParameter, out PolyLine3D clPltPoly, CL_gtcXData clXData)
        {
            // Flips the side flag on the caller's parameter object itself. The change persists
            // after the call, and a second call returns to the original side.
            clParameter.m_bDoLinksVomPolygon = !clParameter.m_bDoLinksVomPolygon;

            return CreatePoly3DOffset(clVdDocument, clParameter, out clPltPoly, clXData);
        }

        public static vdHandle ChangeSidePoly3DOffset(vdDocument clVdDocument, CL_gtcPolyOffsetParameter clParameter, out PolyLine3D clPltPoly)
        {
            return ChangeSidePoly3DOffset(clVdDocument, clParameter, out clPltPoly, null);
        }

        /// <summary>
        /// Erstellt eine Versetzung des 3D-Polygons auf dem Layer aus den Parametern bzw. auf dem aktiven Layer.
        /// </summary>
        public static vdHandle CreatePoly3DOffset(vdDocument clVdDocument, CL_gtcPolyOffsetParameter clParameter, out PolyLine3D clPltPoly, CL_gtcXData clXData)
        {
            // Builds an offset of clParameter.m_clPoly and stores it as a new polyline entity. The
            // handle is null and clPltPoly stays null when the offset fails or yields fewer than
            // two edges.
            List<Line3D> clPktKante = new List<Line3D>();
            // The target layer defaults to the active layer and is replaced only by a non-empty
            // m_csLayer.
            string csLayerName = clVdDocument.ActiveLayer.Name;
            vdHandle clHndFigure = null;
            clPltPoly = null;

            if (Poly3D_Versetzen(clParameter.m_clPoly, out clPktKante, clParameter))
            {
                if (!String.IsNullOrEmpty(clParameter.m_csLayer))
                    csLayerName = clParameter.m_csLayer;
                if (clPktKante.Count > 1)
                {
                    clPltPoly = new PolyLine3D();
                    // The new polyline takes the first point of each offset edge in order. Three
                    // edges give three vertices, and the closed flag is copied from the source
                    // polygon.
                    for (int i = 0; i < clPktKante.Count; i++)
                        clPltPoly.Add(clPktKante[i].Pkt1);
                    clPltPoly.Closed = clParameter.m_clPoly.Closed;

                    // Optional thinning before the entity is created. The Wkl mode thins in 2D by
                    // the maximum angle m_dMaxWkl; any other non-Nein mode thins in 3D by
                    // m_dToleranz.
                    if (clParameter.m_eAusduennen != CL_gtcPolyOffsetParameter.eAusduennen.Nein)
                    {
                        if (clParameter.m_eAusduennen == CL_gtcPolyOffsetParameter.eAusduennen.Wkl)
                            clPltPoly.PunkteAusduennen_2D(clParameter.m_dMaxWkl);
                        else
                            clPltPoly.PunkteAusduennen_3D(clParameter.m_dToleranz);
                    }
                    // Pen width, color index and XData come from the caller. The new entity is
                    // highlighted only when a handle came back, and the view is redrawn either
                    // way.
                    clHndFigure = CL_gtcVDRAW.CreatePolyline3D(clVdDocument, clPltPoly, clParameter.m_dPenWidth, csLayerName, clParameter.m_nColorIndex, clXData);
                    if (clHndFigure != null)
                        CL_gtcVDRAW.HighLightEntity(clVdDocument, clHndFigure, true);
                    clVdDocument.Redraw(true);
                }
            }
            return clHndFigure;
        }

        public static vdHandle CreatePoly3DOffset(vdDocument clVdDocument, CL_gtcPolyOffsetParameter clParameter, out PolyLine3D clPltPoly)
        {
            return CreatePoly3DOffset(clVdDocument, clParameter, out clPltPoly, null);
        }

        /// <summary>
        /// Writes an existing PolyLine3D as a new entity on csToLayer, or on the active layer when
        /// csToLayer is empty. Then it highlights the entity and redraws.
        /// </summary>
        public static vdHandle CopyPoly3D(vdDocument clVdDocument, PolyLine3D clPolyLine, string csToLayer, double dPenWidth, int nColorIndex)
        {
            string csLayerName = clVdDocument.ActiveLayer.Name;
            vdHandle clHndFigure = null;

            if (!String.IsNullOrEmpty(csToLayer))
                csLayerName = csToLayer;

            clHndFigure = CL_gtcVDRAW.CreatePolyline3D(clVdDocument, clPolyLine, dPenWidth, csLayerName, nColorIndex, null);

            if (clHndFigure != null)
                CL_gtcVDRAW.HighLightEntity(clVdDocument, clHndFigure, true);
            clVdDocument.Redraw(true);
            return clHndFigure;
        }

        /// <summary>
        /// Copies a drawing figure by handle. It returns null for a null handle or for a figure
        /// that Is3DLineObject does not accept.
        /// </summary>
        public static vdHandle CopyPoly3D(vdDocument clVdDocument, vdHandle clVdHndlFigure, string csToLayer, double dPenWidth, int nColorIndex)
        {
            vdHandle clHndFigure = null;

            if (clVdHndlFigure == null)
                return null;

            vdFigure clVdFigure = (vdFigure)clVdDocument.FindFromHandle(clVdHndlFigure, typeof(vdFigure));
            if (CL_gtcVDRAW.Is3DLineObject(clVdFigure))
            {
                PolyLine3D clPolyLine = CL_gtcVDRAW.GetPolyVekFromEntity(clVdFigure, true);
                clHndFigure = CopyPoly3D(clVdDocument, clPolyLine, csToLayer, dPenWidth, nColorIndex);
            }
            return clHndFigure;
        }

        internal static void InterpoliereHoehe(Point3D PktKoord, Point3D PktVon1, Point3D PktNach1)
        {
            // Sets the point's height by linear interpolation along the horizontal distance from
            // PktVon1 to PktNach1. Example: Z values 10 and 20, segment length 4 and the point 1
            // from PktVon1 give 10 + 10 * 1 / 4 = 12.5.
            PktKoord.Z = PktVon1.Z + (PktNach1.Z - PktVon1.Z) * PktKoord.Distance2D(PktVon1) / PktVon1.Distance2D(PktNach1);
        }

        /// <summary>
        /// Berechnet den Schnittpunkt des 3D-Linie (clPkt1 - clPkt2) mit einem Polygon. Falls mehrere Schnittpunkte existieren,
        /// wird jener ermittelt, welcher den geringsten horizontalen Abstand zum Punkt 'clReferencePkt' aufweist. Die Höhe wird
        /// vom Polygon ermittelt.
        /// </summary>
        /// <param name="clPkt1">Punkt vom Linien-Style 'Trennlinien-Darstellung'</param>
        /// <param name="clPkt2">Punkt vom Linien-Style 'Trennlinien-Darstellung'</param>
        /// <param name="clReferencePkt">Punkt von der Kante 'Trennlinien-Darstellung'</param>
        /// <param name="clPolyLine">RSAP-Polygon</param>
        /// <param name="clIntersection">Schnittpunkt im 3D</param>
        public static bool Schnittpunkt(Point3D clPkt1, Point3D clPkt2, Point3D clReferencePkt, PolyLine3D clPolyLine, out Point3D clIntersection)
        {
            #region Deklarationen
            // Returns true if any polygon segment crosses the segment clPkt1 to clPkt2.
            // clIntersection takes the hit nearest clReferencePkt in 2D, with its height from the
            // polygon segment rather than from the line.
            CLgtcTG.gtcIntersectionPosition gtcIntersection = default(CLgtcTG.gtcIntersectionPosition);

            int i, nIndex1, nIndex2;
            double dMinX1, dMaxX1, dMinY1, dMaxY1;
            double dMinX2, dMaxX2, dMinY2, dMaxY2;

            LINE_2D li1 = new LINE_2D();
            LINE_2D li2 = new LINE_2D();
            Point3D clSchnittPkt = new Point3D();
            bool bRetVal = false;
            double dDistNearest = Double.MaxValue;
            #endregion

            clIntersection = new Point3D();

            li1.p1.Set(clPkt1);
            li1.p2.Set(clPkt2);
            dMinX1 = Math.Min(clPkt1.X, clPkt2.X);
            dMaxX1 = Math.Max(clPkt1.X, clPkt2.X);
            dMinY1 = Math.Min(clPkt1.Y, clPkt2.Y);
            dMaxY1 = Math.Max(clPkt1.Y, clPkt2.Y);
            // On an open polygon the loop stops at the last vertex. On a closed polygon the last
            // vertex pairs with vertex 0, so n points give n segments.
            for (i = 0; i < clPolyLine.Count; i++)
            {
                nIndex1 = i;
                nIndex2 = i + 1;
                if (i == clPolyLine.Count - 1)
                {   // letzter Punkt
                    if (!clPolyLine.Closed)
                        break;
                    nIndex2 = 0;
                }
                dMinX2 = Math.Min(clPolyLine[nIndex1].X, clPolyLine[nIndex2].X);
                dMaxX2 = Math.Max(clPolyLine[nIndex1].X, clPolyLine[nIndex2].X);
                dMinY2 = Math.Min(clPolyLine[nIndex1].Y, clPolyLine[nIndex2].Y);
                dMaxY2 = Math.Max(clPolyLine[nIndex1].Y, clPolyLine[nIndex2].Y);
                // Segments whose bounding boxes do not overlap cannot meet, so the costlier
                // intersection test is skipped for them.
                if (dMinX1 > dMaxX2 || dMaxX1 < dMinX2 || dMinY1 > dMaxY2 || dMaxY1 < dMinY2)
                {   // untersuchtes Polygon befindet sich wo anders, deshalb braucht auch keine
                    // Schnittpunktsberechnung durchgeführt werden
                    continue;
                }
                li2.p1.Set(clPolyLine[nIndex1]);
                li2.p2.Set(clPolyLine[nIndex2]);
                if (CLgtcTG.intersect_ls_where(li1, li2, clSchnittPkt, ref gtcIntersection))
                {
                    // Only the STD_ON position code counts as a hit; other positions reported by
                    // intersect_ls_where are ignored.
                    if (gtcIntersection == CLgtcTG.gtcIntersectionPosition.STD_ON)
                    {   // Schnittpunkt existiert
                        bRetVal = true;
                        double dDist = clSchnittPkt.Distance2D(clReferencePkt);
                        // The comparison is strict, so when two hits are equally near the
                        // reference point the first one found is kept.
                        if (dDist < dDistNearest)
                        {   // den geringsten Abstand zum Bezugspunkt ermitteln
                            dDistNearest = dDist;
                            clIntersection.Set(clSchnittPkt);
                            InterpoliereHoehe(clIntersection, clPolyLine[nIndex1], clPolyLine[nIndex2]);
                        }
                    }
                }
            }

            return bRetVal;
        }

        public static bool Schnittpunkt(PolyLine3D clPolyLine1, PolyLine3D clPolyLine2, Point3D clReferencePkt, out Point3D clIntersection)
        {
            #region Deklarationen
            // Tests every segment of clPolyLine1 against every segment of clPolyLine2. It keeps
            // the hit nearest clReferencePkt and takes its height from the clPolyLine2 segment.
            CLgtcTG.gtcIntersectionPosition gtcIntersection = default(CLgtcTG.gtcIntersectionPosition);
            int i, j, nIndex11, nIndex12, nIndex21, nIndex22;
            double dMinX1, dMaxX1, dMinY1, dMaxY1;
            double dMinX2, dMaxX2, dMinY2, dMaxY2;

            LINE_2D li1 = new LINE_2D();
            LINE_2D li2 = new LINE_2D();
            Point3D clSchnittPkt = new Point3D();
            bool bRetVal = false;
            double dDistNearest = Double.MaxValue;
            #endregion

            clIntersection = new Point3D();

            for (i = 0; i < clPolyLine1.Count; i++)
            {
                nIndex11 = i;
                nIndex12 = i + 1;
                if (i == clPolyLine1.Count - 1)
                {   // letzter Punkt
                    // For an open first polyline, reaching its last vertex ends the whole search
                    // and returns the result collected so far.
                    if (!clPolyLine1.Closed)
                        return bRetVal;
                    nIndex12 = 0;
                }
                li1.p1.Set(clPolyLine1[nIndex11]);
                li1.p2.Set(clPolyLine1[nIndex12]);
                dMinX1 = Math.Min(clPolyLine1[nIndex11].X, clPolyLine1[nIndex12].X);
                dMaxX1 = Math.Max(clPolyLine1[nIndex11].X, clPolyLine1[nIndex12].X);
                dMinY1 = Math.Min(clPolyLine1[nIndex11].Y, clPolyLine1[nIndex12].Y);
                dMaxY1 = Math.Max(clPolyLine1[nIndex11].Y, clPolyLine1[nIndex12].Y);
                for (j = 0; j < clPolyLine2.Count; j++)
                {
                    nIndex21 = j;
                    nIndex22 = j + 1;
                    if (j == clPolyLine2.Count - 1)
                    {   // letzter Punkt
                        if (!clPolyLine2.Closed)
                            break;
                        nIndex22 = 0;
                    }

                    dMinX2 = Math.Min(clPolyLine2[nIndex21].X, clPolyLine2[nIndex22].X);
                    dMaxX2 = Math.Max(clPolyLine2[nIndex21].X, clPolyLine2[nIndex22].X);
                    dMinY2 = Math.Min(clPolyLine2[nIndex21].Y, clPolyLine2[nIndex22].Y);
                    dMaxY2 = Math.Max(clPolyLine2[nIndex21].Y, clPolyLine2[nIndex22].Y);
                    if (dMinX1 > dMaxX2 || dMaxX1 < dMinX2 || dMinY1 > dMaxY2 || dMaxY1 < dMinY2)
                    {   // untersuchtes Polygon befindet sich wo anders, deshalb braucht auch keine
                        // Schnittpunktsberechnung durchgeführt werden
                        continue;
                    }
                    li2.p1.Set(clPolyLine2[nIndex21]);
                    li2.p2.Set(clPolyLine2[nIndex22]);
                    if (CLgtcTG.intersect_ls_where(li1, li2, clSchnittPkt, ref gtcIntersection))
                    {
                        if (gtcIntersection == CLgtcTG.gtcIntersectionPosition.STD_ON)
                        {   // Schnittpunkt existiert
                            bRetVal = true;
                            double dDist = clSchnittPkt.Distance2D(clReferencePkt);
                            if (dDist < dDistNearest)
                            {   // den geringsten Abstand zum Bezugspunkt ermitteln
                                dDistNearest = dDist;
                                clIntersection.Set(clSchnittPkt);
                                InterpoliereHoehe(clIntersection, clPolyLine2[nIndex21], clPolyLine2[nIndex22]);
                            }
                        }
                    }
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Works like the polyline-polyline Schnittpunkt with two differences. Open end segments
        /// are adjusted by 1.5 times dMaxDistance, and a hit counts only if it lies within
        /// dMaxDistance of clReferencePkt.
        /// </summary>
        public static bool SchnittpunktEX(PolyLine3D clPolyLine1, PolyLine3D clPolyLine2, Point3D clReferencePkt, double dMaxDistance, out Point3D clIntersection)
        {
            #region Deklarationen
            CLgtcTG.gtcIntersectionPosition gtcIntersection = default(CLgtcTG.gtcIntersectionPosition);
            int i, j, nIndex11, nIndex12, nIndex21, nIndex22;
            double dMinX1, dMaxX1, dMinY1, dMaxY1;
            double dMinX2, dMaxX2, dMinY2, dMaxY2;

            LINE_2D li1 = new LINE_2D();
            LINE_2D li2 = new LINE_2D();

            // Working copies of the segment end points. Adjusting them leaves the input polylines
            // unchanged.
            Point3D p11 = new Point3D();
            Point3D p12 = new Point3D();
            Point3D p21 = new Point3D();
            Point3D p22 = new Point3D();

            Point3D clSchnittPkt = new Point3D();
            bool bRetVal = false;
            double dDistNearest = Double.MaxValue;
            #endregion

            clIntersection = new Point3D();

            for (i = 0; i < clPolyLine1.Count; i++)
            {
                nIndex11 = i;
                nIndex12 = i + 1;
                if (i == clPolyLine1.Count - 1)
                {   // letzter Punkt
                    if (!clPolyLine1.Closed)
                        return bRetVal;
                    nIndex12 = 0;
                }
                p11.Set(clPolyLine1[nIndex11]);
                p12.Set(clPolyLine1[nIndex12]);
                // On an open polyline the first point is offset relative to its neighbour by 1.5
                // times dMaxDistance, so a limit of 2 gives an offset of 3. The last point is then
                // offset relative to the already adjusted neighbour point. For a two-point line
                // both offsets happen in the same pass.
                if (i == 0 && !clPolyLine1.Closed) p11.AddOffset3D(p12, dMaxDistance * 1.5);
                if (nIndex12 == clPolyLine1.Count - 1 && !clPolyLine1.Closed) p12.AddOffset3D(p11, dMaxDistance * 1.5);
                li1.p1.Set(p11);
                li1.p2.Set(p12);
                dMinX1 = Math.Min(p11.X, p12.X);
                dMaxX1 = Math.Max(p11.X, p12.X);
                dMinY1 = Math.Min(p11.Y, p12.Y);
                dMaxY1 = Math.Max(p11.Y, p12.Y);
                for (j = 0; j < clPolyLine2.Count; j++)
                {
                    nIndex21 = j;
                    nIndex22 = j + 1;
                    if (j == clPolyLine2.Count - 1)
                    {   // letzter Punkt
                        if (!clPolyLine2.Closed)
                            break;
                        nIndex22 = 0;
                    }
                    p21.Set(clPolyLine2[nIndex21]);
                    p22.Set(clPolyLine2[nIndex22]);
                    // The same end-point adjustment applied to the segments of clPolyLine2.
                    if (j == 0 && !clPolyLine2.Closed) p21.AddOffset3D(p22, dMaxDistance * 1.5);
                    if (nIndex22 == clPolyLine2.Count - 1 && !clPolyLine2.Closed) p22.AddOffset3D(p21, dMaxDistance * 1.5);

                    dMinX2 = Math.Min(p21.X, p22.X);
                    dMaxX2 = Math.Max(p21.X, p22.X);
                    dMinY2 = Math.Min(p21.Y, p22.Y);
                    dMaxY2 = Math.Max(p21.Y, p22.Y);
                    if (dMinX1 > dMaxX2 || dMaxX1 < dMinX2 || dMinY1 > dMaxY2 || dMaxY1 < dMinY2)
                    {   // untersuchtes Polygon befindet sich wo anders, deshalb braucht auch keine
                        // Schnittpunktsberechnung durchgeführt werden
                        continue;
                    }
                    li2.p1.Set(p21);
                    li2.p2.Set(p22);
                    if (CLgtcTG.intersect_ls_where(li1, li2, clSchnittPkt, ref gtcIntersection))
                    {
                        if (gtcIntersection == CLgtcTG.gtcIntersectionPosition.STD_ON)
                        {   // Schnittpunkt existiert
                            double dDist = clSchnittPkt.Distance2D(clReferencePkt);
                            // The success flag is set only here, so hits farther than dMaxDistance
                            // from the reference point never produce true.
                            if (dDist < dDistNearest && dDist <= dMaxDistance)
                            {   // den geringsten Abstand zum Bezugspunkt ermitteln
                                bRetVal = true;
                                dDistNearest = dDist;
                                clIntersection.Set(clSchnittPkt);
                                // The height is interpolated from the unadjusted clPolyLine2
                                // vertices, not from the offset working points.
                                InterpoliereHoehe(clIntersection, clPolyLine2[nIndex21], clPolyLine2[nIndex22]);
                            }
                        }
                    }
                }
            }

            return bRetVal;
        }

        internal static obmenoResult ScanLine_Standard_KOO(string csLine, bool bTrennDeziKomma, out string csPointNo, out Point3D clPoint, out string csKzSymbol)
        {
            // Splits a line on spaces, tabs and semicolons into point number, X, Y, Z and an
            // optional symbol key, which defaults to "Default". Example: "P1 100.5 200.25 12.0 7"
            // gives point P1 at (100.5, 200.25, 12.0) with key 7.
            obmenoResult eRetVal = obmenoResult.Success;
            clPoint = new Point3D();
            csPointNo = string.Empty;
            csKzSymbol = "Default";

            char[] chSeparators = {' ', '\t', ';'}; // Trennzeichen
            string[] csLayoutList = csLine.Split(chSeparators, StringSplitOptions.RemoveEmptyEntries);     // Satz per Trennzeichen in Elemente zerlegen
            // Fewer than four fields cannot hold a name and three coordinates, so the line is
            // rejected before any parsing.
            if (csLayoutList.Length < 4)    // Liste enthält später 1)Name, 2)Koordinaten, 3)Schlüssel)
                return obmenoResult.ErrorFileFormat;

            double dCoord = 0.0;
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
            // With bTrennDeziKomma the numbers are parsed with German culture, where the comma is
            // the decimal separator; otherwise invariant culture is used.
            if (bTrennDeziKomma)
                ci = new System.Globalization.CultureInfo("de-DE");
            try
            {
                csPointNo = csLayoutList[0];
                // An unreadable coordinate leaves that axis at its initial value and marks the
                // result ErrorFileFormat. Parsing of the remaining fields continues.
                if (Double.TryParse(csLayoutList[1], System.Globalization.NumberStyles.Number, ci, out dCoord))
                    clPoint.X = dCoord;
                else eRetVal = obmenoResult.ErrorFileFormat;
                if (Double.TryParse(csLayoutList[2], System.Globalization.NumberStyles.Number, ci, out dCoord))
                    clPoint.Y = dCoord;
                else eRetVal = obmenoResult.ErrorFileFormat;
                if (Double.TryParse(csLayoutList[3], System.Globalization.NumberStyles.Number, ci, out dCoord))
                    clPoint.Z = dCoord;
                else eRetVal = obmenoResult.ErrorFileFormat;
                if (csLayoutList.Length > 4)
                    csKzSymbol = csLayoutList[4];
            }
            catch
            {
                eRetVal = obmenoResult.ErrorReadingFile;
            }
            return eRetVal;
        }

        public static obmenoResult LoadKooFileIntoDrawing(vdDocument clVdDocument, string csFilename_KOO, bool bTrennDeziKomma, CL_obmenoPointSymbolCollection clSymbolTable)
        {
            #region Parameterprüfung
            // Reads a KOO file and inserts one block per line at the point's coordinates. The
            // result is Success, or the first error found, which stops the import.
            if (clSymbolTable.Items.Count < 1)
                return obmenoResult.SymbolTableEmpty;

            if (!System.IO.File.Exists(csFilename_KOO))
                return obmenoResult.FileNotFound;
            #endregion

            // The reader is closed in the finally block, including when a line fails and the loop
            // breaks.
            System.IO.StreamReader clSReader = new System.IO.StreamReader(csFilename_KOO);
            if (clSReader == null)
                return obmenoResult.ErrorOpenFile;


            string csLine = string.Empty;
            string csPointNo = string.Empty;
            string csKzSymbol = string.Empty;
            Point3D clPoint = null;
            obmenoResult eSimaConResult = obmenoResult.Success;
            CL_obmenoPointSymbol item = null;

            vdHandle clVdHndInsert = null;
            try
            {
                // An empty file never enters the loop and returns Success. Blocks inserted before
                // a failing line stay in the drawing.
                while (!clSReader.EndOfStream)
                {
                    csLine = clSReader.ReadLine();

                    // zeilenweise im KOO-File befindliche Werte einlesen
                    eSimaConResult = ScanLine_Standard_KOO(csLine, bTrennDeziKomma, out csPointNo, out clPoint, out csKzSymbol);
                    if (eSimaConResult != obmenoResult.Success)
                        break;

                    // The symbol key picks the block file, scale and layer. If the block file does
                    // not exist the import stops with PointSymbolNotFound.
                    item = clSymbolTable.GetItem(csKzSymbol);
                    if (!System.IO.File.Exists(item.FullFilename))
                    {   // die dazugehörige Block-Datei für die Kennziffer (Symbol) existiert nicht
                        eSimaConResult = obmenoResult.PointSymbolNotFound;
                        break;
                    }
                    // The block is inserted at the scanned point with rotation 0.0, using the
                    // scale and layer from the symbol entry.
                    clVdHndInsert = CL_gtcVDRAW.BlockInsert_HDL(clVdDocument, item.FullFilename, clPoint, item.Scale, 0.0, item.Layername, null);
                    if (clVdHndInsert == null)
                    {   // es existiert keine Handle zur eingefügten Block-Datei
                        eSimaConResult = obmenoResult.ErrorInsertingPoint;
                        break;
                    }
                }
            }
            finally
            {
                clSReader.Close();  // Datei wieder schließen
            }

            return eSimaConResult;
        }

        /// <summary>
        /// Collects every vdPolyhatch on any layer through a filtered selection and deletes each
        /// one by its handle.
        /// </summary>
        public static void DeleteAllHatches(vdDocument clVdDocument)
        {
            vdSelection clSel = new vdSelection("DelHatches");
            clSel.SetUnRegisterDocument(clVdDocument);
            vdFilterObject clFilter = new vdFilterObject();
            // The filter lists each layer by name, so hatches on every current layer are selected.
            foreach (vdLayer lay in clVdDocument.Layers)
            {
                clFilter.Layers.AddItem(lay.Name);
            }

            // FilterSelection: Selektiere alle PolyHatches, die es auf allen Layern gibt
            clFilter.Types.AddItem("vdPolyhatch");
            clSel.FilterSelect(clFilter);

            // lösche alle gfundenen und selekieteten Schraffuren
            foreach (vdFigure fig in clSel)
            {
                CL_gtcVDRAW.DeleteEntity(clVdDocument, fig.Handle);
            }
        }

        /// <summary>
        /// Uses the same all-layer vdPolyhatch selection as DeleteAllHatches, but shows or hides
        /// the hatches instead of deleting them. No redraw is triggered here.
        /// </summary>
        public static void SetVisibilityOfAllHatches(vdDocument clVdDocument, bool bVisible)
        {
            vdSelection clSel = new vdSelection("DelHatches");
            clSel.SetUnRegisterDocument(clVdDocument);
            vdFilterObject clFilter = new vdFilterObject();
            foreach (vdLayer lay in clVdDocument.Layers)
            {
                clFilter.Layers.AddItem(lay.Name);
            }

            // FilterSelection: Selektiere alle PolyHatches, die es auf allen Layern gibt
            clFilter.Types.AddItem("vdPolyhatch");
            clSel.FilterSelect(clFilter);

            // Sichtbarkeit aller gefundenen und selektierten Schraffuren setzen
            foreach (vdFigure fig in clSel)
            {
                fig.visibility = bVisible ? vdFigure.VisibilityEnum.Visible : vdFigure.VisibilityEnum.Invisible;
            }
        }

        /// <summary>
        /// Converts screen pixel coordinates to world coordinates in two steps, pixel to view and
        /// then view to world. This is the reverse of the World2PixelMatrix step in
        /// PickDrawingItem.
        /// </summary>
        public static gPoint MouseToPlan(int x,int y, vdDocument vdDokument)
        {
            gPoint gMousePoint = new gPoint(x, y);                                  //gPoint aus den Mauskoordinaten erstellen
            gPoint pp = new gPoint();                                               //Erstelle neuen Punkt
            vdDokument.Pixel2ViewMatrix.TransformPt(gMousePoint, pp);               //transformieren der Klickkoord zu den Viewkoord
            gPoint pView = new gPoint();                                            //Erstelle neuen Punkt
            vdDokument.View2WorldMatrix.TransformPt(pp, pView);                     //transformieren der Viewkoord zum 3D Pkt
            // Returns a new point holding the world coordinates rather than the intermediate pView
            // object.
            return new gPoint(pView.x, pView.y, pView.z);       //gibt den Punkt in Weltkoordinaten zurück
        }
    }
}
