/*
 * A DGM head point: a CL_obmenoPoint whose PointNo holds the DGM name. Draw looks up the symbol
 * for its Code, copies that symbol's layer and scale into the attributes, and then calls the
 * inherited Draw with the symbol's full file name.
 */
using gtc.VDRAW;
using VectorDraw.Professional.vdObjects;

namespace obmeno.Geo
{
    // ----------------------------------------------------------------------------
    // public class: CL_obmenoDgm - der DGM-Kopfpunkt
    // ----------------------------------------------------------------------------
    public class CL_obmenoDgm : CL_obmenoPoint
    {
        // für die XML-Serialisierung
        public CL_obmenoDgm()
        {
        }

        /// <summary>
        /// The DGM name is stored as the point number.
        /// </summary>
        public CL_obmenoDgm(string csDgmName)
        {
            Attributes.PointNo = csDgmName;
        }

        // Zeichnet den Kopfpunkt mit dem Symbol seines Codes; ein schon gezeichneter Kopfpunkt wird gelöscht
        public void Draw(vdDocument clVdDocument, CL_obmenoPointSymbolCollection clPointSymbolCollection, string csApplicationName, string csTheme)
        {
            // Deleting the previous figure first keeps a redraw from leaving two head-point
            // figures in the drawing.
            if (Attributes.m_VdHandle != null)
                CL_gtcVDRAW.DeleteEntity(clVdDocument, Attributes.m_VdHandle);
            CL_obmenoPointSymbol clPointSymbol = clPointSymbolCollection.GetItem(Attributes.Code);
            Attributes.Layername = clPointSymbol.Layername;
            Attributes.Scale = clPointSymbol.Scale;

            // Calls the inherited overload that takes the symbol file; Layername and Scale are
            // already updated at this point.
            Draw(clVdDocument, clPointSymbolCollection.FullFilenameByCode(Attributes.Code), csApplicationName, csTheme);
        }
    }
}
