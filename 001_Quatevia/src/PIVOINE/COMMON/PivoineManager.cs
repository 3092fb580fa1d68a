using System;
using System.IO;

namespace Quatevia.PIVOINE.COMMON
{
    /// <summary>
    /// The processing trace of PIVOINE: pivoine.trace.log in the log folder of the working folder
    /// once ReConfigure has run, beside the program before.
    /// </summary>
    public static class PivoineManager
    {
        private static readonly object _verrou = new object();
        private static string _fichierTrace = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pivoine.trace.log");

        public static string RepTrav { get; set; }

        public static string FichierTrace
        {
            get { return _fichierTrace; }
        }

        /// <summary>
        /// Points the trace at the log folder of RepTrav.
        /// </summary>
        public static void ReConfigure()
        {
            string repLog = Path.Combine(RepTrav, "log");
            Directory.CreateDirectory(repLog);
            _fichierTrace = Path.Combine(repLog, "pivoine.trace.log");
        }

        public static void trace(string text)
        {
            lock (_verrou)
            {
                try
                {
                    File.AppendAllText(_fichierTrace, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
                }
                catch (IOException)
                {
                    // The trace never stops a processing step.
                }
            }
        }
    }
}
