/*
 * Maps one five-column CSV row to a point code, X, Y and Z as doubles, and a layer name, with
 * FieldIndex fixing each column's position.
 */
namespace obmeno.Geo
{
    internal class CL_CSV_PointKooLong
    {
        [LINQtoCSV.CsvColumnAttribute(FieldIndex = 1)]
        public string code { get; set; }  
        [LINQtoCSV.CsvColumnAttribute(FieldIndex = 2)]
        public double pX { get; set; }
        [LINQtoCSV.CsvColumnAttribute(FieldIndex = 3)]
        public double pY { get; set; }
        [LINQtoCSV.CsvColumnAttribute(FieldIndex = 4)]
        public double pZ { get; set; }
        [LINQtoCSV.CsvColumnAttribute(FieldIndex = 5)]
        public string layer { get; set; }

    }
}
