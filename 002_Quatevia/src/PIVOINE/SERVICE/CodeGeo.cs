/*
 * Converts a five-character postal code into a five-character geographic code by looking it up in
 * a binary table file whose path the caller supplies. CodePost2CodeGeo first validates and screens
 * the code. It then maps the code's first three characters to a slot in a table of 16-bit entries,
 * reads the range of 4-byte records that slot points to, and finds the record whose first byte
 * equals the code's last two digits. ORSTRING renders the 24-bit value in that record as a
 * mixed-radix string. The public flag bCodeGeoOK starts true and is cleared by each rejection that
 * returns 99999, and nothing sets it back.
 */
using System;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

namespace Quatevia.PIVOINE.SERVICE
{
    public class CodeGeo
    {
        public bool bCodeGeoOK=false;

        public CodeGeo()
        {
            bCodeGeoOK = true;
        }

        /// <summary>
        /// Writes x as five characters in a mixed radix: the lower four places are base 11, and the
        /// top place counts units of 25289 (19 × 1331). Each digit is picked from the matching
        /// alphabet string. For x = 4627 the quotients are 0, 3, 5, 2, 7, giving "03527". The first
        /// Substring stays in range only while x is below 18 × 25289.
        /// </summary>
        private string ORSTRING(long x)
        {
            string ANS=string.Empty;

            long r = x;
            long[] Scales = new long[] { 25289, 1331, 121, 11, 1 };
            string[] Strs = new string[] { "0123456789        ", "0123456789ABCDEFGHJ", "0123456789C      ", "0123456789A       ", "0123456789A       " };

            for (int I = 0; I < 5; I++)
            {
                ANS = ANS + Strs[I].Substring((int)(r / Scales[I]), 1);
                // The remainder carries down, so each lower place sees only what the higher places
                // did not consume.
                r = r % Scales[I];
            }
            return ANS;
        }

        /// <summary>
        /// Returns "99999" for malformed or screened codes, a listed 99xxx code unchanged, the
        /// first two characters plus "999" when the table holds no record for the code, and
        /// otherwise the ORSTRING rendering of the table value.
        /// </summary>
        public string CodePost2CodeGeo(string CodePost, string TabBin)
        {
            string sCodePost = CodePost.ToUpper();

            // Codes beginning with 99 are accepted only when listed here, and a listed code is
            // returned as is without opening the table file.
            string[] TabNoAnoGeo =
            {
                "99100", "99101", "99102", "99103", "99104", "99105", "99106", "99107", "99108", "99109",
                "99110", "99111", "99112", "99113", "99114", "99116", "99117", "99118", "99119", "99120",
                "99121", "99122", "99123", "99125", "99126", "99127", "99128", "99129", "99130", "99131",
                "99132", "99133", "99134", "99135", "99136", "99137", "99138", "99139", "99140", "99144",
                "99145", "99148", "99151", "99155", "99156", "99157", "99201", "99203", "99204", "99205",
                "99206", "99207", "99208", "99212", "99213", "99214", "99215", "99216", "99217", "99219",
                "99220", "99222", "99223", "99224", "99225", "99226", "99227", "99229", "99231", "99234",
                "99235", "99236", "99238", "99239", "99240", "99241", "99242", "99243", "99246", "99247",
                "99248", "99249", "99250", "99251", "99252", "99253", "99254", "99255", "99256", "99257",
                "99258", "99259", "99260", "99261", "99262", "99301", "99302", "99303", "99304", "99306",
                "99308", "99309", "99310", "99311", "99312", "99313", "99314", "99315", "99316", "99317",
                "99318", "99319", "99321", "99322", "99323", "99324", "99326", "99327", "99328", "99329",
                "99330", "99331", "99332", "99333", "99334", "99335", "99336", "99337", "99338", "99339",
                "99340", "99341", "99342", "99343", "99344", "99345", "99346", "99347", "99348", "99350",
                "99351", "99352", "99389", "99390", "99391", "99392", "99393", "99394", "99395", "99396",
                "99397", "99398", "99399", "99401", "99404", "99405", "99406", "99407", "99408", "99409",
                "99410", "99411", "99412", "99413", "99414", "99415", "99416", "99417", "99418", "99419",
                "99420", "99421", "99422", "99423", "99424", "99425", "99426", "99427", "99428", "99429",
                "99430", "99431", "99432", "99433", "99434", "99435", "99436", "99437", "99438", "99439",
                "99440", "99441", "99442", "99501", "99502", "99503", "99505", "99506", "99507", "99508",
                "99509", "99510", "99511", "99512", "99513", "99514", "99515", "99516", "99517", "99999"
            };
            try
            {
                // Accepts two digits or 2A/2B followed by three digits; since the input was
                // upper-cased, 2a and 2b pass too.
                if (!Regex.IsMatch(sCodePost, @"^(\d{2}|[2][AB])\d{3}$"))
                {
                    this.bCodeGeoOK = false;
                    return "99999";
                }
                if (sCodePost.StartsWith("96"))
                {
                    this.bCodeGeoOK = false;
                    return "99999";
                }
                if (sCodePost.StartsWith("00"))
                {
                    this.bCodeGeoOK = false;
                    return "99999";
                }
                if (sCodePost.StartsWith("99"))
                {
                    if (Array.IndexOf(TabNoAnoGeo, sCodePost) == -1)
                    {
                        this.bCodeGeoOK = false;
                        return "99999";
                    }
                    else
                    {
                        return sCodePost;
                    }
                }

                // The file is opened on every call, for reading only so that other conversions can
                // read it at the same time, and closed in the finally block below.
                FileStream F1 = new FileStream(TabBin, FileMode.Open, FileAccess.Read, FileShare.Read);
                BinaryReader br = new BinaryReader(F1, Encoding.Default); // le constructeur BinaryReader prend un Stream en entree
                try
                {
                    int RecPosn, IPtr;
                    int CTNRecSize = 64;
                    int IdxRecSize = 2;
                    int CodeDepInt = 0;
                    long epn;
                    bool Trouve;
                    int NIdxEntries = 1020;
                    int ARecSize = 4;
                    // Maps the first three characters to a 1-based slot. Codes from 30 upward add
                    // 20 (75008 → 750 + 20 = 770). For 2A and 2B the int and the one-character
                    // string concatenate, so 2A0xx gives "300" → 300 and 2B1xx gives "311" → 311.
                    // The rest use their three digits directly (01000 → 10).
                    if (string.Compare(sCodePost, 0, "30", 0, 2) >= 0)
                    {
                        CodeDepInt = Convert.ToInt32(sCodePost.Substring(0, 3)) + 20;
                    }
                    else
                        if (string.Compare(sCodePost, 0, "2A", 0, 2) == 0)
                        {
                            CodeDepInt = Convert.ToInt32(30 + sCodePost.Substring(2, 1));
                        }
                        else
                            if (string.Compare(sCodePost, 0, "2B", 0, 2) == 0)
                            {
                                CodeDepInt = Convert.ToInt32(31 + sCodePost.Substring(2, 1));
                            }
                            else
                            {
                                CodeDepInt = Convert.ToInt32(sCodePost.Substring(0, 3));
                            }
                    // Each slot entry is two bytes after a 64-byte header, so slot 770 sits at
                    // (770 − 1) × 2 + 64 = 1602.
                    RecPosn = (CodeDepInt - 1) * IdxRecSize + CTNRecSize;
                    epn = F1.Seek(RecPosn, SeekOrigin.Begin);
                    // Operands are evaluated left to right, so each pair is read big-endian. IPtr
                    // is this slot's first record, and Bptr, read from the next slot, ends the
                    // range.
                    IPtr = (br.ReadByte() * 256) + br.ReadByte();
                    int Bptr = (br.ReadByte() * 256) + br.ReadByte();
                    if ((Bptr - IPtr) != 0)
                    {
                        // Records start after the 1020 slot entries, at 1020 × 2 + 64 = 2104, so
                        // record IPtr lies at 2104 + IPtr × 4.
                        epn = F1.Seek((NIdxEntries * IdxRecSize) + (IPtr * ARecSize) + CTNRecSize, SeekOrigin.Begin);
                        byte[] TabBytes = br.ReadBytes((Bptr - IPtr) * ARecSize);
                        int MatBytes = Convert.ToInt32(sCodePost.Substring(3, 2));
                        int I = 0;
                        Trouve = false;
                        // Steps through 4-byte records, comparing only each record's first byte
                        // with the code's last two digits (0–99); the first match wins.
                        while (!Trouve && (I < (Bptr - IPtr) * ARecSize))
                        {
                            if (TabBytes[I] == MatBytes)
                            {
                                Trouve = true;
                            }
                            else
                            {
                                I = I + ARecSize;
                            }
                        }
                        if (I < (Bptr - IPtr) * ARecSize)
                        {
                            // The record's other three bytes form a big-endian 24-bit value.
                            epn = TabBytes[I + 1] * 256 * 256 + TabBytes[I + 2] * 256 + TabBytes[I + 3];
                            return ORSTRING(epn);
                        }
                        else
                        {
                            // No record matched, so the first two characters are kept and 999 is
                            // appended.
                            return sCodePost.Substring(0, 2) + "999";
                        }
                    }
                    else
                    {
                        // The slot's record range is empty.
                        return sCodePost.Substring(0, 2) + "999";
                    }
                }
                finally
                {
                    // Runs on every return path, including the 999 fallbacks, so the file is
                    // released before the result leaves the method.
                    br.Close();
                    F1.Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file or a read past its end, is rewrapped in a
                // plain Exception carrying the caught exception's message and inner exception.
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
    }
}
