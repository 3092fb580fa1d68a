using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UtilPOP
{
    /// <summary>
    /// Integrity digests: of a buffer, and the signature of a list of files.
    /// </summary>
    public static class ControlIntegrite
    {
        /// <summary>
        /// The SHA-1 digest of the buffer, 40 upper-case hexadecimal characters.
        /// </summary>
        public static string CalculHashBuf(byte[] buffer)
        {
            using (SHA1 sha = SHA1.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in sha.ComputeHash(buffer))
                    sb.Append(b.ToString("X2"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// One signature over the listed files, in list order: the digest of each file's digest.
        /// A file that is absent counts by its name alone.
        /// </summary>
        public static string CalculVersion(string[] fichiers)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string fichier in fichiers)
            {
                try
                {
                    sb.Append(CalculHashBuf(File.ReadAllBytes(fichier)));
                }
                catch (Exception e) when (e is FileNotFoundException || e is DirectoryNotFoundException)
                {
                    sb.Append(fichier.Substring(fichier.LastIndexOfAny(new[] { '\\', '/' }) + 1));
                }
                sb.Append(';');
            }
            return CalculHashBuf(Encoding.ASCII.GetBytes(sb.ToString()));
        }
    }
}
