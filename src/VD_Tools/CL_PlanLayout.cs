/*
 * Holds page-layout settings for printing a drawing with a legend: viewport width and height, up
 * to three text lines with %%PROJECT%%, %%DATE%% and %%TIME%% placeholders, a text height, and two
 * optional logo bitmaps read from the application's startup folder. The internal height properties
 * turn these settings into legend dimensions that both rendering paths use. DrawLegend paints the
 * legend onto a GDI+ Graphics in millimetres. DefinePrintLayout builds a named paper-space layout
 * in the VectorDraw document, with a viewport placed above the legend band, and reuses that layout
 * unchanged on later calls until RemovePrintLayout deletes it. Serialize and Deserialize store the
 * settings as XML.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

using VectorDraw.Actions;
using VectorDraw.Geometry;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

using gtc.VDRAW;

namespace obmeno.VD_Tools
{
    public class CL_PlanLayout
    {
        /// <summary>
        /// Viewport size. DefinePrintLayout uses it for the viewport and its centre, not for the
        /// legend.
        /// </summary>
        protected double m_dHeight;
        protected double m_dWidth;
        protected string m_strLine1;
        protected string m_strLine2;
        protected string m_strLine3;
        protected string m_strFileName_PrintLogo;
        /// <summary>
        /// Client logo position. DefinePrintLayout uses both coordinates, while DrawLegend uses
        /// only the X value as an offset from its start. m_dHeightLogo sets both logos' height in
        /// the layout and feeds ActualHeightOfLogo.
        /// </summary>
        protected double m_dPosLogoX;
        protected double m_dPosLogoY;
        protected double m_dHeightLogo;
        protected double m_dTextHeight;
        protected Boolean m_bLine1;
        protected Boolean m_bLine2;
        protected Boolean m_bLine3;
        protected Boolean m_bLogo;
        protected Boolean m_bOBMENO_Logo;

        public CL_PlanLayout()
        {
            m_strLine1 = "Projekt: %%PROJECT%%";
            m_strLine2 = string.Empty;
            m_strLine3 = "Stand: %%DATE%% %%TIME%%";
            m_strFileName_PrintLogo = "";
            m_dHeight = 170.0;
            m_dWidth = 270.0;
            m_dTextHeight = 4.0;
            m_dPosLogoX = 210.0;
            m_dPosLogoY = 0.0;
            m_dHeightLogo = 10.0;
            m_bLine1 = true;
            m_bLine2 = true;
            m_bLine3 = true;
            m_bLogo = true;
            m_bOBMENO_Logo = true;
        }

        /// <summary>
        /// Copies every setting field by field. Strings are immutable, so the copy and the original
        /// can be changed independently afterwards.
        /// </summary>
        public CL_PlanLayout Clone()
        {
            CL_PlanLayout npl = new CL_PlanLayout();
            npl.m_strLine1 = m_strLine1;
            npl.m_strLine2 = m_strLine2;
            npl.m_strLine3 = m_strLine3;
            npl.m_strFileName_PrintLogo = m_strFileName_PrintLogo;
            npl.m_dHeight = m_dHeight;
            npl.m_dWidth = m_dWidth;
            npl.m_dTextHeight = m_dTextHeight;
            npl.m_dPosLogoX = m_dPosLogoX;
            npl.m_dPosLogoY = m_dPosLogoY;
            npl.m_dHeightLogo = m_dHeightLogo;
            npl.m_bLine1 = m_bLine1;
            npl.m_bLine2 = m_bLine2;
            npl.m_bLine3 = m_bLine3;
            npl.m_bLogo = m_bLogo;
            npl.m_bOBMENO_Logo = m_bOBMENO_Logo;
            return npl;
        }

        public double Height
        { get { return m_dHeight; } set { m_dHeight = value; } }
        public double Width
        { get { return m_dWidth; } set { m_dWidth = value; } }
        public string Line1
        { get { return m_strLine1; } set { m_strLine1 = value; } }
        public string Line2
        { get { return m_strLine2; } set { m_strLine2 = value; } }
        public string Line3
        { get { return m_strLine3; } set { m_strLine3 = value; } }
        public Boolean WithLine1
        { get { return m_bLine1; } set { m_bLine1 = value; } }
        public Boolean WithLine2
        { get { return m_bLine2; } set { m_bLine2 = value; } }
        public Boolean WithLine3
        { get { return m_bLine3; } set { m_bLine3 = value; } }
        public Boolean WithLogo
        { get { return m_bLogo; } set { m_bLogo = value; } }
        public Boolean WithOBMENO_Logo
        { get { return m_bOBMENO_Logo; } set { m_bOBMENO_Logo = value; } }
        public string FileName_PrintLogo
        { get { return m_strFileName_PrintLogo; } set { m_strFileName_PrintLogo = value; } }
        public double Logo_PositionX
        { get { return m_dPosLogoX; } set { m_dPosLogoX = value; } }
        public double Logo_PositionY
        { get { return m_dPosLogoY; } set { m_dPosLogoY = value; } }
        public double Logo_Height
        { get { return m_dHeightLogo; } set { m_dHeightLogo = value; } }
        public double TextHeight
        { get { return m_dTextHeight; } set { m_dTextHeight = value; } }

        /// <summary>
        /// Number of enabled legend lines, from 0 to 3.
        /// </summary>
        internal int LinesToDraw
        {
            get
            {
                int linesToDraw = (WithLine1) ? 1 : 0;
                linesToDraw += (WithLine2) ? 1 : 0;
                linesToDraw += (WithLine3) ? 1 : 0;
                return linesToDraw;
            }
        }

        /// <summary>
        /// Height reserved for the logo column. Each enabled logo needs its height plus half a text
        /// height, and the first logo is also stretched to the full text block. With defaults, sp =
        /// 2, the first logo gives max(10 + 2, 16.5) = 16.5 and the client logo gives max(12, 16.5)
        /// = 16.5. With both logos off the result is 0.
        /// </summary>
        internal double ActualHeightOfLogo
        {
            get
            {
                double sp = TextHeight * 0.5;
                double hOBMENO = WithOBMENO_Logo ? Math.Max(m_dHeightLogo + sp, HeightOfLegendTextLines) : 0.0;
                return WithLogo ? Math.Max(m_dHeightLogo + sp, hOBMENO) : hOBMENO;
            }
        }

        internal double HeightOfLegendTextLines
        {
            get
            {
                double hLegend = WithLine1 ? TextHeight * 1.5 : 0.0;
                hLegend += WithLine2 ? TextHeight * 1.5 : 0.0;
                hLegend += WithLine3 ? TextHeight * 0.75 * 1.5 : 0.0;
                return hLegend;
            }
        }

        /// <summary>
        /// Height of the whole legend band, which is the taller of the text block and the logo
        /// column. Defaults give 16.5.
        /// </summary>
        internal double HeightOfLegendTextLinesAndLogo
        {
            get
            {
                double hLegend = WithLine1 ? TextHeight * 1.5 : 0.0;
                hLegend += WithLine2 ? TextHeight * 1.5 : 0.0;
                hLegend += WithLine3 ? TextHeight * 0.75 * 1.5 : 0.0;
                return Math.Max(hLegend, ActualHeightOfLogo);
            }
        }

        internal double StartLine_Y
        {
            get
            {
                double yStart = WithLine3 ? TextHeight * 0.75 : 0;
                yStart += WithLine2 ? TextHeight * (yStart > 0.0 ? 1.5 : 1) : 0.0;
                yStart += WithLine1 ? TextHeight * (yStart > 0.0 ? 1.5 : 1) : 0.0;
                return yStart;
            }
        }

        /// <summary>
        /// Replaces %%DATE%% with dd.MM.yyyy and %%TIME%% with HH:mm from the local clock, reading
        /// the clock separately for each. %%PROJECT%% is replaced with csBaustelle, and a null
        /// csBaustelle simply removes that placeholder. strLine must not be null.
        /// </summary>
        public string ReplaceStdTextVars(string strLine, string csBaustelle)
        {
            string strRLine = strLine.Replace("%%DATE%%", DateTime.Now.ToString("dd.MM.yyyy"));
            strRLine = strRLine.Replace("%%TIME%%", DateTime.Now.ToString("HH:mm"));
            strRLine = strRLine.Replace("%%PROJECT%%", csBaustelle);
            return strRLine;
        }

        /// <summary>
        /// Paints the legend onto clGraphics from the given millimetre start. The Graphics is
        /// switched to millimetre page units first, and that setting stays in effect for the
        /// caller. The font and bitmaps are created per call and disposed at the end.
        /// </summary>
        internal void DrawLegend(string csBaustelle,
                                 Graphics clGraphics,
                                 float fStartX_MM,
                                 float fStartY_MM)
        {
            string csLine = string.Empty;
            Font legendFont = new Font("Arial", (float)TextHeight,
                                        FontStyle.Bold,
                                        GraphicsUnit.Millimeter);
            Brush blackBrush = Brushes.Black;

            // Both bitmaps are loaded from fixed file names next to the executable. A missing or
            // unreadable file leaves its bitmap null, and that logo is skipped without an error.
            string fileNameOBMENO_Logo = Path.Combine(Application.StartupPath,
                                                            "OBMENO-Logo.bmp");
            string fileNameClient_Logo = Path.Combine(Application.StartupPath,
                                                        "Client-Logo.BMP");

            clGraphics.PageUnit = GraphicsUnit.Millimeter;

            float x = fStartX_MM;
            float y = fStartY_MM;
            // The first logo is drawn as a square with side ActualHeightOfLogo, whatever the
            // bitmap's aspect ratio.
            float h = (float)ActualHeightOfLogo;
            float w = (float)ActualHeightOfLogo;
            Bitmap bMapOBMENO = null;
            Bitmap bMapClient = null;
            if (!string.IsNullOrEmpty(fileNameOBMENO_Logo))
            {
                try
                {
                    bMapOBMENO = new Bitmap(fileNameOBMENO_Logo);
                }
                catch
                { }
            }
            if (!string.IsNullOrEmpty(fileNameClient_Logo))
            {
                try
                {
                    bMapClient = new Bitmap(fileNameClient_Logo);
                }
                catch
                { }
            }

            if (bMapOBMENO != null && WithOBMENO_Logo)
            {
                clGraphics.DrawImage(bMapOBMENO, x, y, w, h);
            }
            if (bMapClient != null && WithLogo)
            {
                // The client logo keeps its aspect ratio, e.g. a 200 x 100 pixel bitmap at
                // Logo_Height 10 becomes 20 mm wide. It shares the first logo's top y and is
                // shifted right by Logo_PositionX.
                h = (float)Logo_Height;
                w = (h / bMapClient.Size.Height) * bMapClient.Size.Width;

                x = (float)(fStartX_MM + Logo_PositionX);
                clGraphics.DrawImage(bMapClient, x, y, w, h);
            }

            x = fStartX_MM + (float)ActualHeightOfLogo + 5;
            y = fStartY_MM;
            if (WithLine1)
            {
                csLine = ReplaceStdTextVars(Line1, csBaustelle);
                clGraphics.DrawString(csLine,
                                        legendFont, blackBrush,
                                        x, y);
                y += (float)TextHeight * 1.5f;
            }
            if (WithLine2)
            {
                csLine = ReplaceStdTextVars(Line2, csBaustelle);
                clGraphics.DrawString(csLine,
                                        legendFont, blackBrush,
                                        x, y);
                y += (float)TextHeight * 1.5f;
            }
            if (WithLine3)
            {
                csLine = ReplaceStdTextVars(Line3, csBaustelle);
                clGraphics.DrawString(csLine,
                                        legendFont, blackBrush,
                                        x, y);
            }
            legendFont.Dispose();
            if (bMapOBMENO != null) bMapOBMENO.Dispose();
            if (bMapClient != null) bMapClient.Dispose();
        }

        /// <summary>
        /// Activates the fixed-name paper layout, first creating and filling it if it is absent,
        /// and then zooms it to extents. Returns false only if a new layout cannot be added.
        /// csBaustelle fills %%PROJECT%% only when the layout is first created.
        /// </summary>
        public bool DefinePrintLayout(vdDocument vdDoc,
                                        string csBaustelle)
        {
            const string strPrintLayoutName = "OBMENO_Pilot_Layout";

            // Both helper calls run before the active layout changes. The same clVdView instance
            // is used again at the end in SetActiveViewPort.
            CL_gtcVDRAW.SetActiveLayer(vdDoc, strPrintLayoutName);

            CL_VdView clVdView = new CL_VdView();

            clVdView.GetActiveLayOut(vdDoc, "OBMENO_AKT_VIEW_LAYOUT");

            vdLayout vdLO = vdDoc.LayOuts.FindName(strPrintLayoutName);
            vdText clVdText = null;

            string csHelp = string.Empty;
            double dTextHeight = TextHeight;

            // ySpacing leaves 0.5 above the legend band, so yBlockShift is always 0.5 whatever the
            // settings.
            double hLegend = HeightOfLegendTextLinesAndLogo;
            double ySpacing = hLegend + 0.5;
            double yBlockShift = ySpacing - hLegend;
            gPoint ptInsertLegendLine = new gPoint(5.0,
                                                        StartLine_Y,
                                                        0.0);

            // Sets the document's active pen colour to black, and it stays set after this method
            // returns.
            vdDoc.ActivePenColor.SystemColor = Color.Black;

            // An existing layout is only activated and none of the entities below are rebuilt.
            // Changed settings or a new project name take effect only after RemovePrintLayout.
            if (vdLO != null)
                vdDoc.ActiveLayOut = vdLO;
            else
            {
                vdLO = vdDoc.LayOuts.Add(strPrintLayoutName);
                if (vdLO == null)
                    return false;

                vdDoc.ActiveLayOut = vdLO;

                // Places the viewport above the legend band. With defaults, ySpacing = 17 and
                // yBlockShift = 0.5, so the centre is (135, (170 - 0.5) * 0.5 + 17 = 101.75), and
                // the 170-high viewport spans y 16.75 to 186.75, just above the 16.5-high legend.
                gPoint ptCenter = new gPoint(Width * 0.5,
                                                (Height - yBlockShift) * 0.5 + ySpacing,
                                                0.0);
                gPoint ptLogoOBMENO = new gPoint(5.0, 0, 0);
                gPoint ptLogoClient = new gPoint(Logo_PositionX, Logo_PositionY, 0.0);
                vdImage vdLogoOBMENO = null;
                vdImage vdLogoClient = null;
                vdText clText = null;
                vdViewport clVP = new vdViewport();

                // Each entity is bound to the document and given its defaults before its own
                // properties are set and it is added to the layout.
                clVP.SetUnRegisterDocument(vdDoc);
                clVP.setDocumentDefaults();

                clVP.Center = ptCenter;
                clVP.Width = Width;
                clVP.Height = Height;
                vdLO.Entities.AddItem(clVP);
                vdLO.ActiveViewPort = clVP;

                // A logo is placed only when its flag is on and its file exists. Both logos get
                // height Logo_Height.
                if (WithLogo || WithOBMENO_Logo)
                {
                    string fileNameOBMENO_Logo = Path.Combine(Application.StartupPath,
                                                        "OBMENO-Logo.bmp");
                    string fileNameClient_Logo = Path.Combine(Application.StartupPath,
                                                            "Client-Logo.BMP");

                    if (WithOBMENO_Logo && File.Exists(fileNameOBMENO_Logo))
                    {
                        vdLogoOBMENO = new vdImage();

                        vdLogoOBMENO.SetUnRegisterDocument(vdDoc);
                        vdLogoOBMENO.setDocumentDefaults();
                        vdLogoOBMENO.InsertionPoint = new gPoint(ptLogoOBMENO);
                        vdLogoOBMENO.ImageDefinition = vdDoc.Images.Add(fileNameOBMENO_Logo);
                        vdLogoOBMENO.Height = Logo_Height;
                        vdLogoOBMENO.ImageScale = (vdLogoOBMENO.ImageScale / vdLogoOBMENO.Height) * Logo_Height;
                        vdLO.Entities.AddItem(vdLogoOBMENO);

                        // Only the first logo moves the legend text right, by its width plus 5.
                        // The client logo stays at its own configured position.
                        ptInsertLegendLine.x += vdLogoOBMENO.Width + 5;
                        vdLogoOBMENO.Display = VdConstImg.VdImgShowNoWipe;
                    }

                    if (WithLogo && File.Exists(fileNameClient_Logo))
                    {
                        vdLogoClient = new vdImage();

                        vdLogoClient.SetUnRegisterDocument(vdDoc);
                        vdLogoClient.setDocumentDefaults();
                        vdLogoClient.InsertionPoint = new gPoint(ptLogoClient);
                        vdLogoClient.ImageDefinition = vdDoc.Images.Add(fileNameClient_Logo);
                        vdLogoClient.Height = Logo_Height;
                        vdLogoClient.ImageScale = (vdLogoClient.ImageScale / vdLogoClient.Height) * Logo_Height;
                        vdLO.Entities.AddItem(vdLogoClient);
                        vdLogoClient.Display = VdConstImg.VdImgShowTransparent;
                    }
                }


                if (WithLine1)
                {
                    ptInsertLegendLine.y -= dTextHeight * 1.5;

                    csHelp = ReplaceStdTextVars(Line1, csBaustelle);
                    clText = new vdText();

                    clText.SetUnRegisterDocument(vdDoc);
                    clText.setDocumentDefaults();

                    clText.TextString = csHelp;
                    clText.InsertionPoint = new gPoint(ptInsertLegendLine.x,
                                                        ptInsertLegendLine.y,
                                                        ptInsertLegendLine.z);
                    clText.Height = dTextHeight;
                    clText.PenColor.SystemColor = Color.Black;
                    clText.HorJustify = VdConstHorJust.VdTextHorLeft;
                    clText.VerJustify = VdConstVerJust.VdTextVerBase;
                    clText.Rotation = 0.0;
                    vdDoc.ActiveLayOut.Entities.AddItem(clText);
                }
                if (WithLine2)
                {
                    ptInsertLegendLine.y -= dTextHeight * 1.5;

                    csHelp = ReplaceStdTextVars(Line2, csBaustelle);

                    clText = new vdText();

                    clText.SetUnRegisterDocument(vdDoc);
                    clText.setDocumentDefaults();

                    clText.TextString = csHelp;
                    clText.InsertionPoint = new gPoint(ptInsertLegendLine.x,
                                                        ptInsertLegendLine.y,
                                                        ptInsertLegendLine.z);
                    clText.Height = dTextHeight;
                    clText.PenColor.SystemColor = Color.Black;
                    clText.HorJustify = VdConstHorJust.VdTextHorLeft;
                    clText.VerJustify = VdConstVerJust.VdTextVerBase;
                    clText.Rotation = 0.0;
                    vdDoc.ActiveLayOut.Entities.AddItem(clText);
                }
                if (WithLine3)
                {
                    ptInsertLegendLine.y -= dTextHeight * 0.75 * 1.5;

                    csHelp = ReplaceStdTextVars(Line3, csBaustelle);
                    clVdText = new vdText();

                    clVdText.SetUnRegisterDocument(vdDoc);
                    clVdText.setDocumentDefaults();

                    clVdText.TextString = csHelp;
                    clVdText.InsertionPoint = new gPoint(ptInsertLegendLine.x,
                                                            ptInsertLegendLine.y,
                                                            ptInsertLegendLine.z);
                    clVdText.Height = dTextHeight * 0.75;
                    clVdText.PenColor.SystemColor = Color.Black;
                    clVdText.HorJustify = VdConstHorJust.VdTextHorLeft;
                    clVdText.VerJustify = VdConstVerJust.VdTextVerBase;
                    clVdText.Rotation = 0.0;
                    vdDoc.ActiveLayOut.Entities.AddItem(clVdText);
                }
            }

            // Activates the layout again, which also covers the reused one, and zooms to extents
            // in view-paper mode. It then switches to paper space for SetActiveViewPort and ends
            // in view-paper mode.
            vdDoc.ActiveLayOut = vdLO;
            vdLO.SpaceMode = VdConstSpaceMode.vdViewPaper;
            vdDoc.CommandAction.Zoom("E", 0, 0);
            vdLO.SpaceMode = VdConstSpaceMode.vdPaperSpace;

            clVdView.SetActiveViewPort(vdDoc);

            vdLO.SpaceMode = VdConstSpaceMode.vdViewPaper;


            return true;
        }

        /// <summary>
        /// Deletes the fixed-name layout if it exists, so the next DefinePrintLayout builds it from
        /// the current settings. Does nothing when the layout is absent.
        /// </summary>
        public void RemovePrintLayout(vdDocument vdDoc)
        {
            const string layName = "OBMENO_Pilot_Layout";

            vdLayout vdLO = null;

            vdLO = vdDoc.LayOuts.FindName(layName);
            if (vdLO != null)
                vdDoc.LayOuts.RemoveItem(vdLO);
        }

        /// <summary>
        /// XmlSerializer writes the public read/write properties: sizes, lines, flags, logo
        /// settings and TextHeight. The internal computed properties are not written. An existing
        /// file is overwritten, and a null or empty name or any exception leaves the call without a
        /// result.
        /// </summary>
        internal virtual void Serialize(string strFileName)
        {
            if (string.IsNullOrEmpty(strFileName))
                return;

            TextWriter tw = null;
            try
            {
                tw = new StreamWriter(strFileName);
                XmlSerializer xmlSer = new XmlSerializer(GetType());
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
                if (tw != null) tw.Close();
            }
        }

        /// <summary>
        /// Returns a new instance read from XML, or null for an empty name, a missing file, or a
        /// file that cannot be opened or parsed. Properties absent from the XML keep the
        /// constructor defaults.
        /// </summary>
        internal static CL_PlanLayout Deserialize(string strFilename)
        {
            if (string.IsNullOrEmpty(strFilename))
                return null;

            if (!File.Exists(strFilename))
                return null;

            try
            {
                CL_PlanLayout clLayout;
                XmlSerializer xmlSer = new XmlSerializer(typeof(CL_PlanLayout));
                FileStream fs = new FileStream(strFilename, FileMode.Open);

                try
                {
                    clLayout = (CL_PlanLayout)xmlSer.Deserialize(fs);
                    fs.Close();
                    return clLayout;
                }
                catch (Exception e)
                {
                    string strEx = e.Message;
                    if (e.InnerException != null)
                    {
                        strEx = e.InnerException.Message;
                    }
                    // On a parse failure the stream is closed here before null is returned.
                    if (fs != null) fs.Close();
                    return null;
                }
            }
            catch (Exception e)
            {
                string strEx = e.Message;
                if (e.InnerException != null)
                {
                    strEx = e.InnerException.Message;
                }
                return null;
            }
        }
    }
}
