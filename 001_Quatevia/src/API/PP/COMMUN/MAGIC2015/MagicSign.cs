using System.Security.Cryptography;
using System.Text;

namespace QUATEVIA.API.PP.COMMUN.MAGIC2015
{
    /// <summary>
    /// The 8-character signature of a text: its SHA-256 digest written with the 32 symbols
    /// A-Z and 2-7, first 8 symbols.
    /// </summary>
    public static class MagicSign
    {
        private const string Symboles = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        public static string MagicSign_8(string texte)
        {
            byte[] digest;
            using (SHA256 sha = SHA256.Create())
                digest = sha.ComputeHash(Encoding.Default.GetBytes(texte));
            StringBuilder sb = new StringBuilder(8);
            // 8 symbols of 5 bits take the first 5 bytes of the digest.
            ulong bits = 0;
            for (int i = 0; i < 5; i++)
                bits = (bits << 8) | digest[i];
            for (int i = 7; i >= 0; i--)
                sb.Append(Symboles[(int)((bits >> (5 * i)) & 31)]);
            return sb.ToString();
        }
    }
}
