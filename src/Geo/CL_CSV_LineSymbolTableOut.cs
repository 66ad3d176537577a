/*
 * Holds one line-symbol row for LINQtoCSV, which maps its six read-write properties to CSV columns
 * by FieldIndex 1 to 6: code, type, width, layer, color and path.
 */
namespace obmeno.Geo
{
    public class CL_CSV_LineSymbolTableOut
    {
        [LINQtoCSV.CsvColumn(FieldIndex = 1)]
        public string Code { get; set; }

        [LINQtoCSV.CsvColumn(FieldIndex = 2)]
        public string Typ { get; set; }

        [LINQtoCSV.CsvColumn(FieldIndex = 3)]
        public double Width { get; set; }

        [LINQtoCSV.CsvColumn(FieldIndex = 4)]
        public string Layer { get; set; }

        [LINQtoCSV.CsvColumn(FieldIndex = 5)]
        public string Color { get; set; }

        [LINQtoCSV.CsvColumn(FieldIndex = 6)]
        public string Path {get; set; }
    }
}
