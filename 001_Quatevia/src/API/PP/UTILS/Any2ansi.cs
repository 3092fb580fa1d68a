using System;
using System.IO;
using System.Text;

namespace QUATEVIA.API.PP.UTILS
{
    /// <summary>
    /// Rewrites a text file in the machine's ANSI code page (Encoding.Default).
    /// </summary>
    public class Any2ansi
    {
        /// <summary>
        /// Reads source (UTF-8 or UTF-16 when it starts with a byte order mark, the ANSI code page
        /// otherwise) and writes it to target. ecraser allows an existing target to be replaced.
        /// Returns 0 on success, 1 when the source cannot be read or the target written, 2 when
        /// the target exists and may not be replaced.
        /// </summary>
        public int any2ansi(string source, string target, bool ecraser)
        {
            try
            {
                if (!ecraser && File.Exists(target))
                    return 2;
                string texte;
                using (StreamReader sr = new StreamReader(source, Encoding.Default, true))
                    texte = sr.ReadToEnd();
                using (StreamWriter sw = new StreamWriter(target, false, Encoding.Default))
                    sw.Write(texte);
                return 0;
            }
            catch (IOException)
            {
                return 1;
            }
            catch (UnauthorizedAccessException)
            {
                return 1;
            }
        }
    }
}
