using System;
using System.IO;

namespace DokumentLibraryCore
{
    public enum LogType
    {
        File,
        Full,
        Error
    }

    /// <summary>
    /// The program's log: each message with its time goes to the console and to the log file.
    /// </summary>
    public class Log
    {
        /// <summary>Path of the log file; none is written while it is empty.</summary>
        public static string Plik = "";

        public static void LogAdd(string tekst, LogType typ = LogType.File)
        {
            string linia = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + typ + " " + tekst;
            Console.WriteLine(linia);
            if (Plik != "")
            {
                File.AppendAllText(Plik, linia + Environment.NewLine);
            }
        }
    }
}
