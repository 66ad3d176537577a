using gtc.VDRAW;

namespace obmeno.Geo
{
    /// <summary>
    /// Ein Liniensymbol: Code, Breite, Layer, Farbe und Linientyp
    /// </summary>
    public class CL_obmenoLineSymbol
    {
        public string Code { get; set; }
        public double Width { get; set; }
        public string Layername { get; set; }
        public CL_gtcColor gtcColor { get; set; }
        /// <summary>
        /// May be null; lines are then created without a linetype.
        /// </summary>
        public string Linetype { get; set; }
    }
}
