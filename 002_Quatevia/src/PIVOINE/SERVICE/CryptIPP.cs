using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

namespace Quatevia.PIVOINE.SERVICE
{
    /// <summary>
    /// Turns a patient identifier into a 16-character code drawn from the 32 symbols '0'-'9' and
    /// 'A'-'V'.
    /// </summary>
    public class CryptIPP
    {

        /// <summary>
        /// Variable stockant les valeurs de cryptage des IPP
        /// </summary>
        private char[] mVetHexa = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V' };

        /// <summary>
        /// Crypte une ipp et renvoi l'value cryptée
        /// </summary>
        /// <param name="IPP"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetIPPCrypt(string IPP)
        {
            // The identifier is written to a temporary file and hashed from there. The hash
            // therefore covers the text, the line terminator added by WriteLine, and the system
            // default encoding, and changing any of these changes every code.
            TempFileCollection TempFile = new TempFileCollection();
            try
            {
                TempFile.AddFile(TempFile.BasePath + "~ctlint.tmp", false);
                StreamWriter SW = new StreamWriter(TempFile.BasePath + "~ctlint.tmp", false, System.Text.Encoding.Default);
                SW.WriteLine(IPP);
                SW.Close();

                string tmpCrypt = string.Empty;
                string sIPPcrypt = string.Empty;

                tmpCrypt = GetMD5(TempFile.BasePath + "~ctlint.tmp");
                // The MD5 text is 32 characters, two per hash byte. Taking every second character
                // keeps the one that holds each byte's low 5 bits, which gives 16 characters.
                for (int n = 0; n < 32; n = n + 2)
                    sIPPcrypt = sIPPcrypt + tmpCrypt.Substring(n + 1, 1);

                return sIPPcrypt;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                // Deletes the temporary file whether hashing succeeded or failed.
                TempFile.Delete();
            }
        }

        /// <summary>
        /// Méthode qui permet de calculer le hashcode d'un fichier
        /// de la même façon que le dernier service pivoine
        /// </summary>
        /// <param name="_fileName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetMD5(string _fileName)
        {
            string hc = "";
            FileStream fs = new FileStream(_fileName, FileMode.Open, FileAccess.Read);
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] bArray = md5.ComputeHash(fs);
            fs.Close();

            // Each of the 16 hash bytes becomes 10 bits and then two base-32 symbols. For example,
            // 5 -> "0000000101" -> "00000","00101" -> "05", and 255 -> "0011111111" ->
            // "00111","11111" -> "7V".
            for (int i = 0; i < bArray.Length; i++)
            {
                hc += this.Bin2Hex(this.chgBase(Convert.ToInt32(bArray[i]), 10));
            }
            return hc;
        }

        //------ Calcul de la clef de validdation de l'identifiant --------//

        /// <summary>
        /// Permet de découper une valeur binaire en 5 bits et de les
        /// transformer en base 32 ; la base étant complétée par des "0"
        /// pour obtenir un multiple de 5
        /// </summary>
        /// <param name="_val">Chaîne à analyser</param>
        /// <returns>Valeur binaire pour la chaîne</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string Bin2Hex(string _val)
        {
            int lenBin = 0;
            string tmpBin = "";
            string sBin = "";

            lenBin = _val.Length;

            // Rounds the length up to a multiple of 5 and left-pads with '0', so every group of 5
            // bits maps to one symbol. For example, 7 bits are padded to 10.
            if ((lenBin % 5) != 0)
            {
                lenBin = (lenBin / 5 + 1) * 5;
            }

            sBin = _val.PadLeft(lenBin, '0');
            for (int i = 0; i < (lenBin / 5); i++)
            {
                tmpBin += this.mVetHexa[this.Bin2Dec(sBin.Substring(5 * i, 5))];
            }

            return tmpBin;
        }

        /// <summary>
        /// Méthode qui calcule la valeur décimale d'une chaîne binaire
        /// </summary>
        /// <param name="_val">Chaîne binaire à traduire</param>
        /// <returns>Valeur décimale de la chaîne binaire</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int Bin2Dec(string _val)
        {
            int tmpVal = 0;
            for (int i = 0; i < _val.Length; i++)
            {
                tmpVal = Convert.ToInt32(_val.Substring(i, 1)) + (2 * tmpVal);
            }
            return tmpVal;
        }


        /// <summary>
        /// Méthode qui permet de calculer une valeur binaire d'un
        /// entier sur une longueur prédéfinie
        /// </summary>
        /// <param name="_dec">Valeur décimale à convertir</param>
        /// <param name="_nbblk">Nombre de bits pour la valeur</param>
        /// <returns>Valeur binaire du nombre</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string chgBase(int _dec, int _nbblk)
        {

            // Recursive binary conversion padded on the left to _nbblk digits. For example,
            // chgBase(5,10) gives "0000000101". Values that need more than _nbblk bits come out
            // longer than _nbblk.
            if (_dec / 2 == 0)
                return Convert.ToString(_dec % 2).PadLeft(_nbblk, '0');
            else
                return chgBase(_dec / 2, _nbblk - 1) + Convert.ToString(_dec % 2);
        }

    }
}
