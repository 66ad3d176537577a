/*
 * Maps a four-column CSV row to a point code and X, Y and Z coordinates as doubles, with no layer
 * column.
 */
namespace obmeno.Geo
{
    internal class CL_CSV_PointKooShort
    {
        [LINQtoCSV.CsvColumnAttribute(FieldIndex = 1)]
        public string code { get; set; }  
        [LINQtoCSV.CsvColumnAttribute(FieldIndex = 2)]
        public double pX { get; set; }
        [LINQtoCSV.CsvColumnAttribute(FieldIndex = 3)]
        public double pY { get; set; }
        [LINQtoCSV.CsvColumnAttribute(FieldIndex = 4)]
        public double pZ { get; set; }
    }
}
