// Ersatz für die Bibliothek LINQtoCSV (in keiner Registry verfügbar):
// ein kleiner CSV-Schreiber mit nur den Teilen, die obmeno aufruft.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace LINQtoCSV
{
    /// <summary>
    /// Kennzeichnet eine Eigenschaft als CSV-Spalte (auch als CsvColumn geschrieben)
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class CsvColumnAttribute : Attribute
    {
        public int FieldIndex { get; set; }
    }

    /// <summary>
    /// Beschreibung des Dateiformats
    /// </summary>
    public class CsvFileDescription
    {
        public char SeparatorChar { get; set; }
        public bool FirstLineHasColumnNames { get; set; }
        public bool EnforceCsvColumnAttribute { get; set; }
        public CultureInfo FileCultureInfo { get; set; }
    }

    public class CsvContext
    {
        /// <summary>
        /// Schreibt (überschreibt) die Datei: eine Zeile je Element, die Spalten in der Reihenfolge ihres FieldIndex
        /// </summary>
        public void Write<T>(IEnumerable<T> values, string fileName, CsvFileDescription fileDescription)
        {
            List<PropertyInfo> liColumns = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => !fileDescription.EnforceCsvColumnAttribute || p.IsDefined(typeof(CsvColumnAttribute), true))
                .OrderBy(p => p.IsDefined(typeof(CsvColumnAttribute), true) ? p.GetCustomAttribute<CsvColumnAttribute>(true).FieldIndex : int.MaxValue)
                .ToList();

            using (StreamWriter clWriter = new StreamWriter(fileName, false))
            {
                if (fileDescription.FirstLineHasColumnNames)
                    WriteLine(clWriter, liColumns.Select(p => p.Name), fileDescription);

                foreach (T value in values)
                    WriteLine(clWriter, liColumns.Select(p => Field(p.GetValue(value, null), fileDescription.FileCultureInfo)), fileDescription);
            }
        }

        private static string Field(object oValue, CultureInfo clCulture)
        {
            if (oValue == null) return string.Empty;
            IFormattable clFormattable = oValue as IFormattable;
            return clFormattable != null ? clFormattable.ToString(null, clCulture) : oValue.ToString();
        }

        private static void WriteLine(TextWriter clWriter, IEnumerable<string> liFields, CsvFileDescription fileDescription)
        {
            char chSep = fileDescription.SeparatorChar;
            clWriter.WriteLine(string.Join(chSep.ToString(), liFields.Select(f =>
                f.IndexOfAny(new[] { chSep, '"', '\r', '\n' }) >= 0 ? "\"" + f.Replace("\"", "\"\"") + "\"" : f)));
        }
    }
}
