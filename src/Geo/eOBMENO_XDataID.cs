namespace obmeno.Geo
{
    /// <summary>
    /// Kennung der obmeno-Figuren in den XData der Zeichnung
    /// </summary>
    public enum eOBMENO_XDataID
    {
        /// <summary>
        /// These numbers are stored in the drawing's XData, so keep existing values unchanged.
        /// </summary>
        Point = 100,
        Line = 210,
        LineCalculated = 220,
        StakeOutLine = 230,
        FixLine = 240
    }
}
