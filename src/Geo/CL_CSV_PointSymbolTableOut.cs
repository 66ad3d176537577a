/*
 * Row type for writing the point symbol table through LINQtoCSV. FieldIndex 1 to 5 fixes the
 * column order Code, SymbolPath, PicPath, Skale, Layer, whatever order the properties are declared
 * in.
 */
namespace obmeno.Geo
{
    /// <summary>
    /// Eine Zeile der Punktsymbol-Tabelle (Code; Symbol; Bild; Maßstab; Layer)
    /// </summary>
    public class CL_CSV_PointSymbolTableOut
    {
        [LINQtoCSV.CsvColumn(FieldIndex = 1)]
        public string Code { get; set; }

        [LINQtoCSV.CsvColumn(FieldIndex = 2)]
        public string SymbolPath { get; set; }

        [LINQtoCSV.CsvColumn(FieldIndex = 3)]
        public string PicPath { get; set; }

        [LINQtoCSV.CsvColumn(FieldIndex = 4)]
        public double Skale { get; set; }

        [LINQtoCSV.CsvColumn(FieldIndex = 5)]
        public string Layer { get; set; }
    }
}
