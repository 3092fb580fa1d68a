/*
 * Appends one timestamped line per call to a trace file, serializing writers in this process
 * through a shared lock.
 */
using System;
using System.IO;

namespace Quatevia.LotasBase.Common
{
    /// <summary>
    /// The trace file of the program, LoTas.trace.log beside the executable.
    /// </summary>
    public static class LogManager
    {
        private static readonly object _verrou = new object();

        /// <summary>
        /// A public field, so assigning it redirects every later trace call.
        /// </summary>
        public static string FichierTrace = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LoTas.trace.log");

        public static void trace(string text)
        {
            lock (_verrou)
            {
                // AppendAllText creates the file when absent; the timestamp is local time in
                // 24-hour format.
                File.AppendAllText(FichierTrace, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
            }
        }
    }
}
