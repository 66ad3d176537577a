using System;
using System.IO;

namespace obmeno.Utilities
{
    public static class Logger
    {
        /// <summary>
        /// Hängt eine Zeile mit Zeitstempel an die Protokolldatei neben dem Programm an
        /// </summary>
        public static void writeToLogFile(string csText)
        {
            string csLogFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "obmeno.log");
            // Each call reopens the file and appends one line; an I/O failure here is thrown to
            // the caller.
            File.AppendAllText(csLogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + csText + Environment.NewLine);
        }
    }
}
