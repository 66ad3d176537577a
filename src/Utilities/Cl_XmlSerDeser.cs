/*
 * Writes an object of type T to an XML file with XmlSerializer. Failures are reported as false and
 * as a line in the log file instead of an exception.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace obmeno.Utilities
{
    public static class Cl_XmlSerDeser<T>
    {
        /// <summary>
        /// Schreibt das Objekt als XML-Datei; true im Erfolgsfall, andernfalls false
        /// </summary>
        public static bool SerializeXmlFile(string csFileName, T obj)
        {
            try
            {
                XmlSerializer xmlSer = new XmlSerializer(typeof(T));
                // The StreamWriter overwrites an existing file, and the using block closes it
                // before true is returned.
                using (StreamWriter sw = new StreamWriter(csFileName))
                {
                    xmlSer.Serialize(sw, obj);
                }
                return true;
            }
            catch (Exception e)
            {
                // Any exception, including one raised when the XmlSerializer is constructed for T,
                // ends here, so the caller only sees false.
                Logger.writeToLogFile("XML-Serialisierung fehlgeschlagen: " + e.Message);
                return false;
            }
        }
    }
}
