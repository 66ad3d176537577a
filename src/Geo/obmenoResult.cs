namespace obmeno.Geo
{
    /// <summary>
    /// Ergebnis der Funktionen von CL_obmenoVDRAW
    /// </summary>
    public enum obmenoResult
    {
        /// <summary>
        /// Members take implicit values in declaration order, so Success is 0, the default of an
        /// unset result.
        /// </summary>
        Success,
        ErrorFileFormat,
        ErrorReadingFile,
        SymbolTableEmpty,
        FileNotFound,
        ErrorOpenFile,
        PointSymbolNotFound,
        ErrorInsertingPoint
    }
}
