/*
 * Maps one seven-column CSV row, in FieldIndex order, to a point number, X, Y and Z as doubles, a
 * layer, a code and a description.
 */
namespace obmeno.Geo
{
    /// <summary>
    /// Eine CSV-Linie, die auch Punktnummer enthält
    /// </summary>
    internal class CL_CSV_PointKooPaL
    {
        [LINQtoCSV.CsvColumnAttribute(FieldIndex = 1)]
        public string PointNr { get; set; }  
        [LINQtoCSV.CsvColumnAttribute(FieldIndex = 2)]
        public double pX { get; set; }
        [LINQtoCSV.CsvColumnAttribute(FieldIndex = 3)]
        public double pY { get; set; }
        [LINQtoCSV.CsvColumnAttribute(FieldIndex = 4)]
        public double pZ { get; set; }
        [LINQtoCSV.CsvColumnAttribute(FieldIndex = 5)]
        public string layer { get; set; }
        /// <summary>
        /// Code and description follow the layer, after the same five-column shape as
        /// CL_CSV_PointKooLong, except that here the first column holds PointNr rather than the
        /// code.
        /// </summary>
        [LINQtoCSV.CsvColumnAttribute(FieldIndex = 6)]
        public string code { get; set; }
        [LINQtoCSV.CsvColumnAttribute(FieldIndex = 7)]
        public string description { get; set; }
    }
}
