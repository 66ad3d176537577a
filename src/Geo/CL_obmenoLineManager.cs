/*
 * Manages digitizing of lines in a VectorDraw document through a start, add, end-or-cancel cycle:
 * StartLine, StartArc or StartAppendToLine store the current line, its symbol and the document in
 * fields. Add calls then extend both the CL_obmenoLine model and the drawn vdPolyline, which is
 * found again through a stored handle. EndLine, EndAppendToLine, EndArc, CancelLine or CancelArc
 * finish or discard that shared state. Arc points are fitted to a circle and previewed as a
 * highlighted vdArc until EndArc turns the arc into a polyline. Other methods extend existing
 * lines at measured points, build offset lines and join two lines.
 */
using gtc.GEO;
using gtc.GEO.gtcTools;
using gtc.VDRAW;
using obmeno;
using obmeno.VD_Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using VectorDraw.Geometry;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace obmeno.Geo
{
    public class CL_obmenoLineManager
    {
        /// <summary>
        /// Creates the point objects for control points and holds the set of used point numbers
        /// that RemovePointNo releases from.
        /// </summary>
        public CL_obmenoPointManager obmenoPointManager { get; set; }
        /// <summary>
        /// Document set by each start method; EndArc, CancelArc and a CancelLine that finds a drawn
        /// polyline reset it to null, and later calls dereference it.
        /// </summary>
        internal vdDocument m_clVdDocument = null;
        /// <summary>
        /// Symbol whose width, color and linetype are used when the polyline or arc polyline is
        /// drawn.
        /// </summary>
        internal CL_obmenoLineSymbol m_obmenoCurrentLineSymbol = null;
        internal CL_obmenoLine m_obmenoCurrentLine = null;
        /// <summary>
        /// Handle of the drawn polyline; it stays null until AddPointToLine has two vertices, and
        /// RemoveLastPointOfLine resets it to null when it deletes a two-vertex polyline.
        /// </summary>
        internal vdHandle m_vdHndlDigiPolyLine = null;
        /// <summary>
        /// Preview arc: created on the first successful circle fit, moved on later fits, and
        /// deleted by EndArc or CancelArc.
        /// </summary>
        private vdFigure m_vdArc = null;
        /// <summary>
        /// Raw arc points in digitizing order; index 0 and the last entry give the arc's start and
        /// end angles.
        /// </summary>
        private List<Point3D> m_liPoints = new List<Point3D>();
        /// <summary>
        /// The properties below keep each flag and text pair consistent: a blank text means the
        /// flag is on, and turning the flag on clears the text.
        /// </summary>
        internal bool m_bNoDescription = true;
        internal string m_csDescriptionText = string.Empty;
        internal bool m_bLayer_Auto = true;
        internal string m_csLayername = string.Empty;

      public CL_obmenoLineManager(CL_obmenoPointManager clPointManager)
        {
            obmenoPointManager = clPointManager;
        }

      /// <summary>
      /// Builds a line from the symbol's code, width, color and linetype; layer and description
      /// pass through the manual overrides, and both timestamps get the same local-time moment.
      /// </summary>
      public CL_obmenoLine GetNew_obmenoLine(CL_obmenoLineSymbol _obmenoLineSymbol)
      {
          CL_obmenoLine clObmenoLine = new CL_obmenoLine();
          clObmenoLine.Attributes.Code = _obmenoLineSymbol.Code;
          clObmenoLine.Attributes.Width = _obmenoLineSymbol.Width;
          clObmenoLine.Attributes.Layername = ActualLayername(_obmenoLineSymbol.Layername);
          clObmenoLine.Attributes.gtcColor = new CL_gtcColor(_obmenoLineSymbol.gtcColor.SysColor);
          clObmenoLine.Attributes.Description = ActualDescription();
          clObmenoLine.Attributes.CreatedAt = DateTime.Now;
          clObmenoLine.Attributes.LastChangedAt = DateTime.Now;
          clObmenoLine.Attributes.Symbol = _obmenoLineSymbol.Linetype;
          return clObmenoLine;
      }

      #region Layer

      /// <summary>
      /// Setting false keeps any earlier name, so an empty override name can be returned by
      /// ActualLayername.
      /// </summary>
      public bool DoAutoLayer
      {
          get { return m_bLayer_Auto; }
          set
          {
              m_bLayer_Auto = value;
              if (m_bLayer_Auto) m_csLayername = string.Empty;
         }
      }

      public string Layername
      {
          get { return m_csLayername; }
          set
          {
              m_csLayername = value;
              // Null or whitespace, e.g. "  ", turns automatic layering back on, so
              // ActualLayername falls back to the symbol's layer.
              m_bLayer_Auto = string.IsNullOrWhiteSpace(m_csLayername);
          }
      }

      /// <summary>
      /// With automatic layering returns the given standard name, otherwise the manual override.
      /// </summary>
      public string ActualLayername(string csStandardLayername)
      {
          return m_bLayer_Auto ? csStandardLayername : m_csLayername;
      }

      #endregion

      #region Description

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
              // A blank text turns the no-description flag back on, so ActualDescription returns
              // an empty string.
              m_bNoDescription = string.IsNullOrWhiteSpace(m_csDescriptionText);
          }
      }

      public string ActualDescription()
      {
          return m_bNoDescription ? string.Empty : m_csDescriptionText;
      }

      #endregion

      /// <summary>
      /// Removes the point number of each control point of the line from the manager's used set;
      /// returns at once if the manager or the set is missing.
      /// </summary>
      public void RemovePointNo(CL_obmenoLine clObmenoLine)
      {
          if (obmenoPointManager == null || obmenoPointManager.m_UsedPointNo == null) return;
          foreach (CL_obmenoPoint clObmenoPoint in clObmenoLine.ControlPoints.PointEntries.Values)
          {
              obmenoPointManager.m_UsedPointNo.Remove(clObmenoPoint.Attributes.PointNo);
          }
     }

      #region Line
      /// <summary>
      /// Resets the handle because no polyline is drawn until the second point arrives.
      /// </summary>
      public CL_obmenoLine StartLine(vdDocument clVdDocument,
         CL_obmenoLineSymbol _obmenoLineSymbol)
      {
         m_obmenoCurrentLineSymbol = _obmenoLineSymbol;
         m_obmenoCurrentLine = GetNew_obmenoLine(_obmenoLineSymbol);
            m_vdHndlDigiPolyLine = null;
            m_clVdDocument = clVdDocument;
      
         return m_obmenoCurrentLine;
      }

      /// <summary>
      /// Adds a control point, then puts the vertex at the end when bAppend is true or at the front
      /// otherwise, and returns the argument unchanged.
      /// </summary>
      public Point3D AddPointToLine(
         Point3D clAktNewPoint,
         bool bAppend,
         CL_obmenoPointSymbol _obmenoPointSymbol, string csPrecision, string csDevice,
         string csApplicationName, string csTheme)
      {
          Point3D _clAktNewPoint = new Point3D(clAktNewPoint);
          CL_obmenoPoint clObmenoPoint = obmenoPointManager.GetNew_obmenoPoint(
              new Point3D(clAktNewPoint), _obmenoPointSymbol, csPrecision, csDevice);
          m_obmenoCurrentLine.ControlPoints.Add(clObmenoPoint);
          if (bAppend) m_obmenoCurrentLine.Polyline.Add(_clAktNewPoint);
          else m_obmenoCurrentLine.Polyline.Insert(0, _clAktNewPoint);

          // The drawn polyline is created only once two vertices exist; the linetype overload also
          // passes the factor 1. Before that the else branch runs with a null handle and changes
          // the drawing only if the lookup returns a polyline.
          if (m_obmenoCurrentLine.Polyline.Count == 2)
          {
             if (m_obmenoCurrentLineSymbol.Linetype != null) 
              m_vdHndlDigiPolyLine = CL_gtcVDRAW.CreatePolyline3D(m_clVdDocument,
              m_obmenoCurrentLine.Polyline,
              m_obmenoCurrentLineSymbol.Width, m_obmenoCurrentLine.Attributes.Layername,
              m_obmenoCurrentLineSymbol.gtcColor.SysColor, 
              m_obmenoCurrentLineSymbol.Linetype, 1, null);
              else m_vdHndlDigiPolyLine = CL_gtcVDRAW.CreatePolyline3D(m_clVdDocument,
              m_obmenoCurrentLine.Polyline,
              m_obmenoCurrentLineSymbol.Width, m_obmenoCurrentLine.Attributes.Layername,
              m_obmenoCurrentLineSymbol.gtcColor.SysColor, null);
          }
          else
          {
              vdPolyline curPline = (vdPolyline)m_clVdDocument.FindFromHandle(
                  m_vdHndlDigiPolyLine, typeof(vdPolyline));
              gPoint clVPoint = new gPoint(clAktNewPoint.X, 
                 clAktNewPoint.Y, clAktNewPoint.Z);
              if (curPline != null)
              {
                  // Inserting at index 0 mirrors Polyline.Insert(0, ...), so the drawn vertex
                  // order stays equal to the model's.
                  if (bAppend) curPline.VertexList.Add(clVPoint);
                  else curPline.VertexList.InsertAt(0,
                      new VectorDraw.Geometry.Vertex(clVPoint));
                  // Invalidate followed by Update redraws the entity with its new vertices; the
                  // same pair follows each edit below.
                  curPline.Invalidate();
                  curPline.Update();
              }
          }
          // Draws the measured point's marker for every added point, even before the polyline
          // exists.
          m_obmenoCurrentLine.DrawMeasuredPoint(m_clVdDocument, clObmenoPoint, 
             csApplicationName, csTheme);

          return clAktNewPoint;
      }

      /// <summary>
      /// Removes only the last vertex, even when points were inserted at the front. With fewer than
      /// two points nothing is removed and the last point or the default is returned. For example,
      /// A, B, C removes C and returns a new point equal to B.
      /// </summary>
      public Point3D RemoveLastPointOfLine()
      {
          if (m_obmenoCurrentLine.Polyline.Count < 2)
              return m_obmenoCurrentLine.Polyline.LastOrDefault();

          Point3D clLastPoint = m_obmenoCurrentLine.Polyline[
                 m_obmenoCurrentLine.Polyline.Count - 1];

          vdPolyline curPline = (vdPolyline)m_clVdDocument.FindFromHandle(
                  m_vdHndlDigiPolyLine, typeof(vdPolyline));
          if (curPline != null)
          {
              // A two-vertex polyline is deleted instead of shortened, and both handles are
              // cleared, so the next added point creates a new polyline.
              if (m_obmenoCurrentLine.Polyline.Count == 2)
              {
                  curPline.Deleted = true;
                  m_vdHndlDigiPolyLine = null;
                  m_obmenoCurrentLine.Attributes.m_VdHandle = null;
              }
              else
              {
                  curPline.VertexList.RemoveAt(curPline.VertexList.Count - 1);
              }
              curPline.Invalidate();
              curPline.Update();
              // The model is trimmed only inside this branch, i.e. only when the drawn polyline
              // was found.
              m_obmenoCurrentLine.Polyline.RemoveAt(
                  m_obmenoCurrentLine.Polyline.Count - 1);
              m_obmenoCurrentLine.ControlPoints.Remove(clLastPoint, m_clVdDocument);
          }
          clLastPoint = new Point3D(m_obmenoCurrentLine.Polyline[
                  m_obmenoCurrentLine.Polyline.Count - 1]);
          return clLastPoint;
      }

      /// <summary>
      /// With XData and no drawn polyline (fewer than two points) it returns null and keeps all
      /// state. Otherwise it measures the polyline, attaches the XData, moves the handle into the
      /// line's attributes and clears it here. The line stays current.
      /// </summary>
      public CL_obmenoLine EndLine(CL_gtcXData clXData)
      {
          if (clXData != null)
          {
              if (m_vdHndlDigiPolyLine == null) return null;

              vdPolyline curPline = (vdPolyline)m_clVdDocument.FindFromHandle(
                  m_vdHndlDigiPolyLine, typeof(vdPolyline));
              if (curPline != null)
              {
                  m_obmenoCurrentLine.SetAttributesDescriptionLenghtOrSurface(curPline,
                     m_clVdDocument);

                  clXData.Add_Standard_Obsolete(curPline);
                  curPline.Invalidate();
                  curPline.Update();
              }
          }
          
          m_obmenoCurrentLine.Attributes.m_VdHandle = m_vdHndlDigiPolyLine;
          m_vdHndlDigiPolyLine = null;
   
          return m_obmenoCurrentLine;
      }

      public void CancelLine()
      {
          // Without a drawn polyline only the point markers are removed; the current line and
          // document stay set.
          if (m_vdHndlDigiPolyLine == null)
          {
              if (m_clVdDocument != null) m_obmenoCurrentLine.ControlPoints.RemoveAll(m_clVdDocument);
              return;
          }
          vdPolyline curPline = (vdPolyline)m_clVdDocument.FindFromHandle(
             m_vdHndlDigiPolyLine, typeof(vdPolyline));

          if (curPline != null)
          {
              curPline.Deleted = true;
              curPline.Invalidate();
              curPline.Update();
          }
    
          // Markers are removed from the drawing before the point entries are cleared, and the
          // document is nulled last, because RemoveAll needs it.
          m_obmenoCurrentLine.ControlPoints.RemoveAll(m_clVdDocument);

          m_obmenoCurrentLine.Polyline.Clear();
          m_obmenoCurrentLine.ControlPoints.PointEntries.Clear();
          m_obmenoCurrentLine = null;
          m_vdHndlDigiPolyLine = null;
          m_clVdDocument = null;
      }

      /// <summary>
      /// Does nothing if the drawn polyline is not found; the model's closed flags are set only
      /// together with the drawing flag.
      /// </summary>
      public void CloseLine()
      {
         vdPolyline curPline = (vdPolyline)m_clVdDocument.FindFromHandle(
            m_vdHndlDigiPolyLine, typeof(vdPolyline));

         if (curPline != null)
         {
            curPline.Flag = VdConstPlineFlag.PlFlagCLOSE;
            m_obmenoCurrentLine.Polyline.Closed = true;
            m_obmenoCurrentLine.Attributes.Closed = true;
            m_obmenoCurrentLine.SetAttributesDescriptionLenghtOrSurface(curPline,
               m_clVdDocument);
            curPline.Invalidate();
            curPline.Update();
         }
      }

      /// <summary>
      /// Same as CloseLine, but also marks the line as an area and fills the polyline solid in its
      /// pen color index with alpha blending 155.
      /// </summary>
      public void CloseLineAsArea()
      {
          vdPolyline curPline = (vdPolyline)m_clVdDocument.FindFromHandle(
             m_vdHndlDigiPolyLine, typeof(vdPolyline));

          if (curPline != null)
          {
              curPline.Flag = VdConstPlineFlag.PlFlagCLOSE;
              m_obmenoCurrentLine.Polyline.Closed = true;
              m_obmenoCurrentLine.Attributes.Closed = true;
              m_obmenoCurrentLine.Attributes.IsArea = true;
              m_obmenoCurrentLine.SetAttributesDescriptionLenghtOrSurface(curPline,
                 m_clVdDocument);
              curPline.HatchProperties = new vdHatchProperties();
              curPline.HatchProperties.FillMode = VdConstFill.VdFillModeSolid;
              curPline.HatchProperties.FillColor.ColorIndex = curPline.PenColor.ColorIndex;
              curPline.HatchProperties.FillColor.AlphaBlending = 155;
              curPline.Invalidate();
              curPline.Update();
          }
      }

      #endregion

      #region Arc

      /// <summary>
      /// Prepares arc digitizing like StartLine; csPrecision and csDevice are not stored here.
      /// </summary>
      public CL_obmenoLine StartArc(vdDocument clVdDocument,
         CL_obmenoLineSymbol _obmenoLineSymbol, string csPrecision, string csDevice)
      {
         m_obmenoCurrentLineSymbol = _obmenoLineSymbol;
         m_obmenoCurrentLine = GetNew_obmenoLine(_obmenoLineSymbol);
            m_vdHndlDigiPolyLine = null;
            m_clVdDocument = clVdDocument;
           
         return m_obmenoCurrentLine;
      }

      /// <summary>
      /// Each point becomes a control point and a raw arc point. From the third point on, every
      /// call refits the circle over all points and updates the preview; a fit result other than 0
      /// leaves the preview as it was.
      /// </summary>
      public Point3D AddPointToArc(Point3D clAktNewPoint,
         CL_obmenoPointSymbol _obmenoPointSymbol, string csPrecision, string csDevice)
      {
         Point3D _clAktNewPoint = new Point3D(clAktNewPoint);
         CL_obmenoPoint clObmenoPoint = obmenoPointManager.GetNew_obmenoPoint(
            new Point3D(clAktNewPoint), _obmenoPointSymbol, csPrecision, csDevice);
         m_obmenoCurrentLine.ControlPoints.Add(clObmenoPoint);
         m_liPoints.Add(_clAktNewPoint);

         if (m_liPoints.Count >= 3)
         {
            // Circle 3D Points fitting ...
            gtcEllipse clCircle = new gtcEllipse();
            if (clCircle.Ausgleichung(m_liPoints, false) == 0)
            {
               // The center takes X and Y from the fit and Z from the latest point.
               Point3D clCenter = new Point3D(clCircle.m_dX, clCircle.m_dY, clAktNewPoint.Z);
               double dfStartAngle = clCenter.Richtungswinkel(m_liPoints[0]);
               double dfEndAngle = clCenter.Richtungswinkel(m_liPoints[m_liPoints.Count - 1]);
               // Both angles are converted by gtcGeo.RichtWklGon2MathCCRad before they are handed
               // to the arc.
               dfStartAngle = gtcGeo.RichtWklGon2MathCCRad(dfStartAngle);
               dfEndAngle = gtcGeo.RichtWklGon2MathCCRad(dfEndAngle);
               // Z component of the cross product of the vectors from the center to the first and
               // second points. For example, center (0,0), P0 (1,0), P1 (0,-1) gives 1*(-1) - 0*0
               // = -1, a clockwise turn.
               double dfDetPunkt = ((m_liPoints[0].X - clCenter.X) * (m_liPoints[1].Y - clCenter.Y)) - ((m_liPoints[0].Y - clCenter.Y) * (m_liPoints[1].X - clCenter.X));

               // Swapping the angles for a clockwise sequence lets the arc, taken counterclockwise
               // from start to end angle, still cover the side the digitized points lie on.
               if (dfDetPunkt < 0)
               {
                  double dfDummy = dfStartAngle;
                  dfStartAngle = dfEndAngle;
                  dfEndAngle = dfDummy;
               }
               if (m_vdArc != null)
               {
                  ((vdArc)m_vdArc).Center.SetValue(clCenter.X, clCenter.Y, clCenter.Z);
                  ((vdArc)m_vdArc).Radius = clCircle.m_dA;
                  ((vdArc)m_vdArc).StartAngle = dfStartAngle;
                  ((vdArc)m_vdArc).EndAngle = dfEndAngle;
                  m_vdArc.Invalidate();
                  m_vdArc.Update();
               }
               else
               {
                  // The preview is only created when a symbol is set. CmdArc adds the arc to the
                  // document, and LastEntity retrieves it so later fits can move it.
                  if (m_obmenoCurrentLineSymbol != null)
                  {
                     m_clVdDocument.CommandAction.CmdArc(new gPoint(clCircle.m_dX, clCircle.m_dY, 
                              clAktNewPoint.Z), clCircle.m_dA, dfStartAngle, dfEndAngle);
                        m_vdArc = CL_gtcVDRAW.LastEntity(m_clVdDocument);
                        m_vdArc.HighLight = true;
                  }
               }
            }
         }
         return clAktNewPoint;
      }

      /// <summary>
      /// Needs at least three points and a preview arc. It redraws the arc as a polyline carrying
      /// Line XData, replaces the model polyline with that shape, stores its handle and deletes the
      /// preview. Otherwise it cancels and returns null. Both paths clear the raw points and the
      /// document.
      /// </summary>
      public CL_obmenoLine EndArc(string csApplicationName, string csTheme)
      {
         if (m_liPoints.Count >= 3 && m_vdArc != null)
         {
            m_vdArc.HighLight = false;
            PolyLine3D polyArc = CL_gtcVDRAW.GetPolyVekFromEntity(m_vdArc, false);
            CL_gtcXData clXData = new CL_gtcXData(csApplicationName, csTheme, (int)eOBMENO_XDataID.Line);
            vdHandle hndlPolyline = null;
            if (m_obmenoCurrentLineSymbol.Linetype != null)
               hndlPolyline = CL_gtcVDRAW.CreatePolyline3D(m_clVdDocument, polyArc,
                  m_obmenoCurrentLineSymbol.Width, m_obmenoCurrentLine.Attributes.Layername,
                  m_obmenoCurrentLineSymbol.gtcColor.SysColor,
                  m_obmenoCurrentLineSymbol.Linetype, 1, clXData);
            else
               hndlPolyline = CL_gtcVDRAW.CreatePolyline3D(m_clVdDocument, polyArc,
                  m_obmenoCurrentLineSymbol.Width, m_obmenoCurrentLine.Attributes.Layername,
                  m_obmenoCurrentLineSymbol.gtcColor.SysColor, clXData);

            m_obmenoCurrentLine.Polyline = polyArc;
            m_obmenoCurrentLine.Attributes.m_VdHandle = hndlPolyline;
            m_vdArc.Deleted = true;
            m_vdArc.Invalidate();
            m_vdArc.Update();
            m_vdArc = null;
         }
         else
         {
            CancelArc();
            m_obmenoCurrentLine = null;
         }
         m_clVdDocument = null;
         m_liPoints.Clear();
         return m_obmenoCurrentLine;
      }

      /// <summary>
      /// Requires a current line. It clears the raw points and the model and deletes the preview if
      /// one exists.
      /// </summary>
      public void CancelArc()
      {
         m_liPoints.Clear();
         m_obmenoCurrentLine.Polyline.Clear();
          m_obmenoCurrentLine.ControlPoints.PointEntries.Clear();
          m_obmenoCurrentLine = null;
          m_clVdDocument = null;
          if (m_vdArc != null)
          {
              m_vdArc.Deleted = true;
              m_vdArc.Invalidate();
              m_vdArc.Update();
              m_vdArc = null;
          }
      }

      #endregion

      #region Edit Line
      /// <summary>
      /// Takes over an existing line and its drawn handle. If the picked point is closer in 2D to
      /// the first vertex than to the last, the line is reversed, so appending always continues at
      /// the end. For example, (0,0)-(10,0) picked at (1,0) gives 1 &lt; 9, reversal, and the
      /// result (0,0).
      /// </summary>
      public Point3D StartAppendToLine(vdDocument clVdDocument,
         CL_obmenoLine clObmenoLine,
         CL_obmenoLineSymbol _obmenoLineSymbol, Point3D clPickedPoint)
      {
         m_obmenoCurrentLine = clObmenoLine;
         m_vdHndlDigiPolyLine = clObmenoLine.Attributes.m_VdHandle;
         m_obmenoCurrentLineSymbol = _obmenoLineSymbol;
         m_clVdDocument = clVdDocument;

         if (clPickedPoint != null)
            if (clPickedPoint.Distance2D(clObmenoLine.Polyline[0]) < clPickedPoint.Distance2D(clObmenoLine.Polyline[clObmenoLine.Polyline.Count - 1]))
            {
               clObmenoLine.Reverse(clVdDocument);
            }

         return new Point3D(clObmenoLine.Polyline[
                  clObmenoLine.Polyline.Count - 1]);
      }

      /// <summary>
      /// Returns null when no line is current; otherwise it flips the direction and returns a copy
      /// of the new end point.
      /// </summary>
      public Point3D ReversePolylineToAppendToLine()
      {
         if (m_obmenoCurrentLine == null) return null;
         m_obmenoCurrentLine.Reverse(m_clVdDocument);

         return new Point3D(m_obmenoCurrentLine.Polyline[
                  m_obmenoCurrentLine.Polyline.Count - 1]);
      }

      /// <summary>
      /// Attaches the XData when given, writes the handle back to the current line and clears it
      /// here.
      /// </summary>
      public CL_obmenoLine EndAppendToLine(CL_gtcXData clXData)
      {
          if (clXData != null)
          {
              vdPolyline curPline = (vdPolyline)m_clVdDocument.FindFromHandle(
                  m_vdHndlDigiPolyLine, typeof(vdPolyline));
              if (curPline != null)
              {
                  clXData.Add_Standard_Obsolete(curPline);
                  curPline.Invalidate();
                  curPline.Update();

              }
          }
   
          if (m_obmenoCurrentLine != null) m_obmenoCurrentLine.Attributes.m_VdHandle = m_vdHndlDigiPolyLine;
          m_vdHndlDigiPolyLine = null;
   
          return m_obmenoCurrentLine;
      }

      /// <summary>
      /// Closed lines are only redrawn. For open lines, the passed bAtStart is replaced by a value
      /// derived from the index iDist returned by Distance2D_EX: iDist &lt; Count/2 (integer
      /// division), e.g. 5 vertices with iDist 1 gives 1 &lt; 2, the start.
      /// </summary>
      public Point3D AddMeasuredStartOrEndPointToLine(vdDocument clVdDocument, 
         CL_obmenoLine clObmenoLine, Point3D clMeasuredPoint, bool bAtStart,
         CL_obmenoPointSymbol _obmenoPointSymbol, string csPrecision, string csDevice,
         string csApplicationName, string csTheme)
      {
          CL_obmenoPoint clObmenoPoint = obmenoPointManager.GetNew_obmenoPoint(
              new Point3D(clMeasuredPoint), _obmenoPointSymbol, csPrecision, csDevice);
          if (!clObmenoLine.Attributes.Closed)
          {
              int iDist = -1;
              bool bSame = true;
              Point3D clFußpunkt = new Point3D();
              clObmenoLine.Polyline.Distance2D_EX(clMeasuredPoint, ref clFußpunkt,  out iDist, out bSame);
              bAtStart = iDist < clObmenoLine.Polyline.Count / 2;
              // With two vertices the index cannot decide, so the end nearer to the foot point is
              // used.
              if (clObmenoLine.Polyline.Count==2)
              {
                  bAtStart = clObmenoLine.Polyline[0].Distance2D(clFußpunkt) < clObmenoLine.Polyline[1].Distance2D(clFußpunkt);
              }

              // When bSame is true, vertices are trimmed and the resulting end vertex is moved to
              // the measured point; otherwise the point is inserted as a new first or last vertex.
              if (bSame)
              {
                  if (bAtStart)
                  {
                      // At the start, the first iDist vertices are removed and index 0 is updated;
                      // with iDist 1, old vertex 1 becomes index 0 and is moved.
                      for (int i = 0; i < iDist; i++)
                          clObmenoLine.RemovePoint(0, clVdDocument);
                      iDist = 0;
                  }
                  else
                  {
                      if (clObmenoLine.Polyline.Count == 2) iDist = 1;
                      else
                      {
                          // At the end, Count - iDist - 2 vertices are removed and index iDist +
                          // 1, the new last vertex, is updated; with 5 vertices and iDist 2, one
                          // vertex goes and index 3 is moved.
                          for (int i = 0, iAnz = clObmenoLine.Polyline.Count - iDist - 2; i < iAnz; i++)
                              clObmenoLine.RemovePoint(clObmenoLine.Polyline.Count - 1, clVdDocument);
                          iDist++;
                      }
                  }

                  clObmenoLine.UpdatePoint(clMeasuredPoint, iDist);
                  clObmenoLine.ControlPoints.Add(clObmenoPoint);
              }
              else
              {
                  clObmenoLine.AddPoint(clObmenoPoint, bAtStart ? 0 : clObmenoLine.Polyline.Count);
              }
          }
          clObmenoLine.Draw(clVdDocument, csApplicationName, csTheme);
          return clMeasuredPoint;
      }

      /// <summary>
      /// Fills the offset parameters with the symbol's width, effective layer and a color index
      /// converted from its ARGB. It returns null when no polyline handle comes back; otherwise it
      /// wraps the result in a new line and draws its measured points.
      /// </summary>
      public CL_obmenoLine CreatePoly3DOffset(vdDocument clVdDocument, CL_obmenoLineSymbol clLineSymbol, 
                       CL_gtcPolyOffsetParameter clOffsetParameter,
                       string csApplicationName, string csTheme)
      {
          CL_obmenoLine clObmenoLine = null;
          PolyLine3D clOutPoly;
          int iColorIndex = CL_gtcVDRAW.ColorArgbToIndex(clVdDocument, clLineSymbol.gtcColor.Argb);
          clOffsetParameter.m_dPenWidth = clLineSymbol.Width;
          clOffsetParameter.m_csLayer = ActualLayername(clLineSymbol.Layername);
          clOffsetParameter.m_nColorIndex = iColorIndex;
          CL_gtcXData clXData = new CL_gtcXData(csApplicationName, csTheme, (int)eOBMENO_XDataID.LineCalculated);
          vdHandle clPolyLine3dHandle = CL_obmenoVDRAW.CreatePoly3DOffset(clVdDocument, clOffsetParameter,
                       out clOutPoly, clXData);
          if (clPolyLine3dHandle != null)
          {
              clObmenoLine = GetNew_obmenoLine(clLineSymbol);
              clObmenoLine.Polyline = clOutPoly;
              clObmenoLine.Attributes.m_VdHandle = clPolyLine3dHandle;
              clObmenoLine.DrawAllMeasuredPoints(clVdDocument, csApplicationName, csTheme);
          }
          return clObmenoLine;
      }

      public CL_obmenoLine JoinPolylines(vdDocument clVdDocument, 
         CL_obmenoLineSymbol clLineSymbol, 
         PolyLine3D clPolyline1, PolyLine3D clPolyline2,
         CL_obmenoLine clObmenoLine1, CL_obmenoLine clObmenoLine2,
         string csApplicationName, string csTheme)
      {
          CL_obmenoLine clObmenoLine = null;
          double dfMinDist, dfDist;
          // Compares the 3D distances of the four end pairings; the reversals below make the
          // closest ends meet. Ties go to the first match in this order: end-end, start-start,
          // start-end, and no reversal for end-start.
          dfMinDist = dfDist = clPolyline1[0].Distance3D(clPolyline2[0]);
          double dfDist2 = clPolyline1[0].Distance3D(clPolyline2[clPolyline2.Count - 1]);
          dfMinDist = Math.Min(dfDist2, dfMinDist);
          double dfDist3 = clPolyline1[clPolyline1.Count - 1].Distance3D(clPolyline2[0]);
          dfMinDist = Math.Min(dfDist3, dfMinDist);
          double dfDist4 = clPolyline1[clPolyline1.Count - 1].Distance3D(clPolyline2[clPolyline2.Count - 1]);
          dfMinDist = Math.Min(dfDist4, dfMinDist);
          // Example: p1 (0,0)-(5,0) and p2 (0,1)-(9,9) have start-start distance 1 as the minimum,
          // so p1 is reversed, and the append gives (5,0),(0,0),(0,1),(9,9).
          if (dfMinDist == dfDist4) clPolyline2.Invers();
          else if (dfMinDist == dfDist) clPolyline1.Invers();
          else if (dfMinDist == dfDist2)
          {
              clPolyline1.Invers();
              clPolyline2.Invers();
          }
          // Reverses and appends the passed polylines in place; the joined result is clPolyline1
          // itself.
          clPolyline1.Append(clPolyline2);

          clObmenoLine = GetNew_obmenoLine(clLineSymbol);
          clObmenoLine.Polyline = clPolyline1;
          // Control points of both source lines are added to the joined line; either source may be
          // null.
          if (clObmenoLine1 != null)
          {
              foreach (int nKey in clObmenoLine1.ControlPoints.PointEntries.Keys)
              {
                  CL_obmenoPoint clObmenoPoint = clObmenoLine1.ControlPoints.GetValue(nKey);
                  clObmenoLine.ControlPoints.Add(clObmenoPoint);
              }
          }
          if (clObmenoLine2 != null)
          {
              foreach (int nKey in clObmenoLine2.ControlPoints.PointEntries.Keys)
              {
                  CL_obmenoPoint clObmenoPoint = clObmenoLine2.ControlPoints.GetValue(nKey);
                  clObmenoLine.ControlPoints.Add(clObmenoPoint);
              }
          }

          clObmenoLine.Draw(clVdDocument, csApplicationName, csTheme, eOBMENO_XDataID.LineCalculated);
          return clObmenoLine;
      }

      /// <summary>
      /// Joins two lines by building new PolyLine3D objects from their polylines, calling the core
      /// overload and then refreshing the joined line's description.
      /// </summary>
      public CL_obmenoLine JoinPolylines(vdDocument clVdDocument,
         CL_obmenoLineSymbol clLineSymbol,
         CL_obmenoLine clObmenoLine1, CL_obmenoLine clObmenoLine2,
         string csApplicationName, string csTheme)
      {
         PolyLine3D polyline1 = new PolyLine3D(clObmenoLine1.Polyline);
         PolyLine3D polyline2 = new PolyLine3D(clObmenoLine2.Polyline);
         CL_obmenoLine clObmenoLine = JoinPolylines(clVdDocument, clLineSymbol,
            polyline1, polyline2, clObmenoLine1, clObmenoLine2, 
            csApplicationName, csTheme);
         clObmenoLine.UpdateLineDescription(clVdDocument);
         return clObmenoLine;
      }
      #endregion
    }
}
