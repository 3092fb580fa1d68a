/*
 * Groups shared constants (file names, SQL CREATE INDEX statements per table, an alert message)
 * and a helper that tells whether a code appears as a whole line of a reference text file.
 * CustomFunction loads that file on the first ExistDiag call of an instance and keeps its text in
 * a static field shared by all instances, so a later load by any instance replaces what the others
 * search. It also holds value-formatting and record-reading helpers that work on a caller-supplied
 * BinaryReader.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.CompilerServices;

namespace Quatevia.PIVOINE.SERVICE
{
    public class Cst
    {
        public class Fichiers
        {
            /// <summary>
            /// Nom du fichier Datim.ver
            /// </summary>
            public const string sgndatim = "sgndatim.ver";
            /// <summary>
            /// Fichier autogen des RPS
            /// </summary>
            public const string hospPmsiAutogen = "hosp_pmsi.autogen.txt";
            /// <summary>
            /// Fichier autogen des RAA
            /// </summary>
            public const string anoHospAutogen = "ano_hosp.autogen.txt";

        }

        /// <summary>
        /// Each constant is a complete CREATE INDEX statement, and the nested class names match the
        /// table that each statement indexes.
        /// </summary>
        public class Index
        {
            public class RIM_FIX
            {

                public const string idxIPP = "CREATE INDEX idx_RIM_FIX_IPP ON RIM_FIX(IPP)";
                public const string idxDATNAISS = "CREATE INDEX idx_RIM_FIX_DATNAISS ON RIM_FIX(DATNAISS)";
                public const string idxDATENTSEJ = "CREATE INDEX idx_RIM_FIX_DATENTSEJ ON RIM_FIX(DATENTSEJ)";
                public const string idxDATDEBSEQ = "CREATE INDEX idx_RIM_FIX_DATDEBSEQ ON RIM_FIX(DATDEBSEQ)";
                public const string idxDATFINSEQ = "CREATE INDEX idx_RIM_FIX_DATFINSEQ ON RIM_FIX(DATFINSEQ)";
            }

            public class RIM_FIX_ERR
            {
                public const string idxNOBS = "CREATE INDEX idx_RIM_FIX_NOBS ON RIM_FIX_ERR(NOBS)";
                public const string idxERRCOD = "CREATE INDEX idx_RIM_FIX_ERRCOD ON RIM_FIX_ERR(ERRCOD)";

            }

            public class TMPTABCOR
            {
                public const string idxTmpTabCorNoSej = "CREATE INDEX idx_TMPTABCOR_NOSEJ ON TMPTABCOR(NOSEJ)";
            }

            public class INFOSEJ
            {
                public const string idxInfoSejNoSej = "CREATE INDEX idx_INFOSEJ_NOSEJ ON INFOSEJ(NOSEJ)";
            }

            public class HOSP_PMSI
            {
                public const string idxHospPmsiId = "CREATE INDEX idx_HOSP_PMSI_IDAMIN ON HOSP_PMSI(IDADMIN)";
                public const string idxHospPmsiNoSej = "CREATE INDEX idx_HOSP_PMSI_NOSEJ ON HOSP_PMSI(NOSEJ)";
            }

            public class ANO_HOSP
            {
                public const string idxAnoHospId = "CREATE INDEX idx_ANO_HOSP_IDAMIN ON ANO_HOSP(IDADMIN)";
            }

            public class ANO_PMSI
            {
                public const string idxAnoPmsiNoSej = "CREATE INDEX idx_ANO_PMSI_NOSEJ ON ANO_PMSI(NOSEJ)";
            }

        }
        public class Msg
        {
            /// <summary>
            /// The message ends with a colon and a space, so the error text can be appended
            /// directly.
            /// </summary>
            public class Alertes
            {
                /// <summary>
                /// Message d'alerte non OQN en fin de traitement
                /// </summary>
                public const string finTraitement = "Erreur de fin de traitement : la création de la sauvegarde ou le calcul de la signature Datim n'ont pas pu être effectués. Veuillez essayer de relancer le traitement. L'erreur est la suivante : ";
            }
        }
    }

    public class CustomFunction
    {
        /// <summary>
        /// Static, so it is shared by every instance, while mIsReference belongs to one instance:
        /// each new instance reloads the file on its first ExistDiag call and overwrites this text
        /// for all instances.
        /// </summary>
        private static string csDiag = string.Empty;

        private bool mIsReference;
        private FileStream mFile;
        private BinaryReader mBin;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CustomFunction()
        {
            mIsReference = false;
        }

        /// <summary>
        /// Closes and clears whichever of the stream and reader is set, so a second call, or a call
        /// when nothing is open, does nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FreeRes()
        {
            if (mFile != null)
            {
                mFile.Close();
                mFile = null;
            }
            if (mBin != null)
            {
                mBin.Close();
                mBin = null;
            }
        }

        /// <summary>
        /// Maps 1 to 10 to the digits "0" to "9" and 11 to "+"; anything else, including 0 and
        /// negative values, becomes a space.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetChamp(int iValeur)
        {
            string valeur = "";

            switch (iValeur)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    valeur = Convert.ToString(iValeur - 1);
                    break;
                case 11:
                    valeur = "+";
                    break;
                default:
                    valeur = " ";
                    break;
            };
            return valeur;
        }

        /// <summary>
        /// Writes a value as three GetChamp characters: iValeur / 132, then (iValeur % 132) / 11,
        /// then iValeur % 11, where 132 = 11 × 12. Example: 300 gives 2, 3 and 3, which become
        /// "122"; 0 gives three spaces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string Formatage(int iValeur)
        {
            int iResidu = iValeur;
            string sFormat = "";

            sFormat += GetChamp(iValeur / 132);
            iResidu = iValeur % 132;
            sFormat += GetChamp(iResidu / 11);
            iResidu = iResidu % 11;
            sFormat += GetChamp(iResidu);

            return sFormat;
        }

        /// <summary>
        /// Reads the fields of one record in a fixed order and discards them. It returns the value
        /// of the byte that follows the single skipped byte, and it leaves the reader after four
        /// more bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int read1Record(BinaryReader br)
        {
            int f26NuAB = 0;
            // Format 89b
            br.ReadChars(8);
            br.ReadChars(2); // N° C.U.D.A.M.
            br.ReadChars(2);
            br.ReadChars(2);
            br.ReadChars(2);	// Code Region
            br.ReadChars(2);
            br.ReadChars(8);
            br.ReadByte();
            f26NuAB = Convert.ToInt16(br.ReadByte()); // N° d'enregistrement de AB p_99

            long ToSkip = br.ReadByte() * (256 ^ 3) + br.ReadByte() * (256 ^ 2) + br.ReadByte() * 256 + br.ReadByte();
            return f26NuAB;

        }
        //--------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void readAllRecord(BinaryReader br, int nCodes)
        {
            // Reads nCodes consecutive records, and reads nothing when nCodes is zero or less; the
            // field values only move the reader forward.
            for (int i = 1; i <= nCodes; i++)
            {
                // Format 89b
                br.ReadChars(8);
                br.ReadChars(2); // N° C.U.D.A.M.
                br.ReadChars(2);
                br.ReadChars(2);
                br.ReadChars(2);	// Code Region
                br.ReadChars(2);
                int nDonLg = br.ReadByte() * 256 + br.ReadByte();
                br.ReadByte(); // N° d'enregistrement de AB p_99
                long nResto = br.ReadByte() * (256 ^ 3) + br.ReadByte() * (256 ^ 2) + br.ReadByte() * 256 + br.ReadByte();
                long nResc = br.ReadByte() * (256 ^ 3) + br.ReadByte() * (256 ^ 2) + br.ReadByte() * 256 + br.ReadByte();
                br.ReadByte();
                br.ReadByte();
                br.ReadByte();
            }
        }
        //--------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ExistDiag(string sCode, string table_ref)
        {
            // Example: with file lines "A01" and "B02", csDiag is "A01⏎B02⏎". The leading newline
            // makes the first line findable, so a search for "⏎B02⏎" succeeds and a search for
            // "⏎B0⏎" fails.
            try
            {
                // Loading happens only on this instance's first call, so a different table_ref
                // passed later is ignored and the search uses whatever text csDiag holds.
                if (!mIsReference) LoadReference(table_ref);
                // A code exists when it is a whole line of the reference.
                return ((Environment.NewLine + csDiag).Contains(Environment.NewLine + sCode + Environment.NewLine));
            }
            catch
            {
                throw;
            }
        }
        //---------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadReference(string _paramPath)
        {
            StreamReader SR = null;
            StringBuilder sbtemp = new StringBuilder();
     
            try
            {
                string sl = string.Empty;
     
                SR = new StreamReader(_paramPath, System.Text.Encoding.Default);
                // Each line is appended again with Environment.NewLine, which gives a single line
                // ending and a final newline; an empty file leaves csDiag empty, and every lookup
                // then returns false.
                while ((sl = SR.ReadLine()) != null)
                {
                  sbtemp.AppendLine(sl);
                }
     
                csDiag = sbtemp.ToString();
     
                // Set only after the whole file has been read, so a failed read leaves the flag
                // false and the next ExistDiag tries the load again.
                mIsReference = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // SR is null when opening the file failed.
                if (SR != null)
                {
                    SR.Close();
                    SR.Dispose();
                }
            }
        }
    }
}
