/*
 * Checks fixed-width RPS or RPA records line by line and keeps the lines that pass. Each
 * ControlePreliminaires method converts FileToProcess with Any2ansi into a temporary file, reads
 * it one line at a time and runs the line through an ordered list of checks called by name through
 * reflection. Lines passing every check are written to ResultFile. For RPS, a second pass then
 * removes every line whose stay number appears with differing content. The checks read the public
 * properties (Annee, Trimestre, FINESS, Statut and the length settings), so these must be set
 * before a run, and each failure adds to one of the iControle counters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QUATEVIA.API.PP.UTILS;
using System.IO;
using System.Collections;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Text.RegularExpressions;


namespace Quatevia.PIVOINE.SERVICE
{

    public class TraitementPreli
    {
        public enum TypeControle { RPA, RPS };

        /// <summary>
        /// Each name is called through InvokeMember with the arguments (line, type) and its result
        /// converted to bool, so it must match a method of this class with that parameter list; a
        /// renamed method fails only at run time. Order matters: checking stops at the first
        /// failure, so only the counter of that check increases.
        /// </summary>
        string[] tabListeControleRPS = new string[] { "verifLongeur", "verifCarUtil", "verifFormatRPS", "verifFINESS", "verifHorsPeriodeRPS" ,"verifNumSejVide"};
        string[] tabListeControleRPA = new string[] { "verifLongeur", "verifCarUtil", "verifFormatRPA", "verifFINESS", "verifHorsPeriodeRPA" };

        private string strAnnee;
        private string strTrimestre;
        private string strFINESS;
        private int iPosNbDiag;
        /// <summary>
        /// PosNbDiag and TailleNbDiag locate the digits holding the diagnosis count, and
        /// verifLongeur expects a length of TailleFixe plus eight characters per diagnosis.
        /// </summary>
        private int iTailleNbDiag;
        private int itailleFixe;
        /// <summary>
        /// Statut "1" makes verifFINESS read the FINESS at column 0; any other value, including
        /// null, makes it read at column 9.
        /// </summary>
        private string Status;
        private string strErrorFile;

        /// <summary>
        /// One failure counter per control, reset at the start of each run; iControle_Coherence
        /// counts removed lines, not stay numbers.
        /// </summary>
        private int iControle_Longueur;
        private int iControle_Caractere;
        private int iControle_Format;
        private int iControle_FINESS;
        private int iControle_Trimestre;
        private int iControle_Coherence;
        private int iControle_NoSejour;


        private string strlogFile;
        public string LogFile
        {
            get { return strlogFile; }
            set { strlogFile = value; }
        }

        private string strResultFile;
        public string ResultFile
        {
            get { return strResultFile; }
            set { strResultFile = value; }
        }

        private string strFil2Process;
        public string FileToProcess
        {
            get { return strFil2Process; }
            set { strFil2Process = value; }
        }

        public string Annee
        {
            get { return strAnnee; }
            set { strAnnee = value; }
        }

        public string Trimestre
        {
            get { return strTrimestre; }
            set { strTrimestre = value; }
        }

        public string FINESS
        {
            get { return strFINESS; }
            set { strFINESS = value; }
        }

        public int PosNbDiag
        {
            get { return iPosNbDiag; }
            set { iPosNbDiag = value; }
        }

        public int TailleNbDiag
        {
            get { return iTailleNbDiag; }
            set { iTailleNbDiag = value; }
        }

        public int TailleFixe
        {
            get { return itailleFixe; }
            set { itailleFixe = value; }
        }

        public string Statut
        {
            get { return Status; }
            set { Status = value; }
        }

        public string ErrorFile
        {
            get { return strErrorFile; }
            set { strErrorFile = value; }
        }

        /// <summary>
        /// Controles préliminaires des fichiers RPS
        /// </summary>
        public void ControlePreliminaires_RPS()
        {
            List<string> oListeDeNoSejAExclure = null;
            // The RPS run resets all seven counters, including the two only RPS uses.
            iControle_Longueur = iControle_Caractere = iControle_Format = iControle_FINESS = iControle_Trimestre = iControle_Coherence = iControle_NoSejour = 0;
            int iLigENTestees = 0;

            TempFileCollection tmpCollection = new TempFileCollection();
            // Registered with keepFile false, so tmpCollection.Delete in the finally block removes
            // the converted file.
            tmpCollection.AddFile(tmpCollection.BasePath + @"~rim.asc.tmp", false);

            File.Delete(ResultFile);
            StreamWriter objCopyFile = new StreamWriter(ResultFile, false, Encoding.Default);

            StreamWriter objOut = new StreamWriter(ErrorFile, false, Encoding.Default);
            StreamReader objFichRead = null;

            try
            {
                Any2ansi objConvert = new Any2ansi();

                // A non-zero return from the conversion stops the run before any line is read.
                if (objConvert.any2ansi(FileToProcess, tmpCollection.BasePath + @"~rim.asc.tmp", true) != 0) throw new Exception(Quatevia.MessagesChargement.ValeursStatiques.ERREUR_CONVERT_FICHIER);

                objFichRead = new StreamReader(tmpCollection.BasePath + @"~rim.asc.tmp", Encoding.Default);

                string sLine = string.Empty;

                while ((sLine = objFichRead.ReadLine()) != null)
                {
                    iLigENTestees++;
                    ProcessControlRPS(sLine, objCopyFile, TypeControle.RPS);
                }

                // Both streams are closed before ControleCoherenceNumSej, which reopens ResultFile
                // to read it and then overwrites it; the later Close calls in finally close them a
                // second time.
                objFichRead.Close();
                objCopyFile.Close();
                // The returned list of excluded stay numbers is kept only in a local variable.
                oListeDeNoSejAExclure = ControleCoherenceNumSej(ResultFile);
            }

            catch (Exception exc)
            {
                // Any failure, including one already wrapped by a lower method, is wrapped again
                // with the step name.
                throw new Quatevia.PIVOINE.COMMON.PivoineException(exc.Message, exc, "Contrôles préliminaires RPS");


            }

            finally
            {
 
                // The temporary converted file is closed and removed even when the conversion or a
                // control fails.
                if (objFichRead != null)
                    objFichRead.Close();
                tmpCollection.Delete();
                if (objCopyFile != null)
                    objCopyFile.Close();
                if (objOut != null)
                    objOut.Close();
            }
        }

        /// <summary>
        /// Controles préliminaires des fichiers RPA
        /// </summary>
        public void ControlePreliminaires_RPA()
        {
            // Only five counters are reset; iControle_Coherence and iControle_NoSejour keep their
            // values from an earlier RPS run.
            iControle_Longueur = iControle_Caractere = iControle_Format = iControle_FINESS = iControle_Trimestre = 0;
            int iLigENTestees = 0;

            TempFileCollection tmpCollection = new TempFileCollection();
            tmpCollection.AddFile(tmpCollection.BasePath + @"~rim.asc.tmp", false);

            File.Delete(ResultFile);
            StreamWriter objCopyFile = new StreamWriter(ResultFile, false, Encoding.Default);
            StreamWriter objOut = new StreamWriter(ErrorFile, false, Encoding.Default);
            StreamReader objFichRead = null;

            try
            {
                Any2ansi objConvert = new Any2ansi();

                if (objConvert.any2ansi(FileToProcess, tmpCollection.BasePath + @"~rim.asc.tmp", true) != 0) throw new Exception(Quatevia.MessagesChargement.ValeursStatiques.ERREUR_CONVERT_FICHIER);

                objFichRead = new StreamReader(tmpCollection.BasePath + @"~rim.asc.tmp", Encoding.Default);

                string sLine = string.Empty;
                while ((sLine = objFichRead.ReadLine()) != null)
                {
                    iLigENTestees++;
                    ProcessControlRPA(sLine, objCopyFile, TypeControle.RPA);
                }

                // Unlike the RPS run, there is no coherence pass, and the result writer is closed
                // only in finally.
                objFichRead.Close();
                
            }

            catch (Exception exc)
            {

                throw new Quatevia.PIVOINE.COMMON.PivoineException(exc.Message, exc, "Contrôles préliminaires RPA");

            }

            finally
            {
                if (objFichRead != null)
                    objFichRead.Close();
                tmpCollection.Delete();
                // These two writers are closed without a null test; they are created before the
                // try, so they are never null here.
                objCopyFile.Close();
                objOut.Close();
            }
        }



        private void ProcessControlRPS(string Line, StreamWriter objCopyTo, TypeControle type)
        {
            try
            {
                Type thisType = this.GetType();
                int ind = 0;
                bool retVal = true;

                // The loop ends at the first failing check. Example: a line with a wrong length
                // and a wrong format only increments iControle_Longueur, since verifFormatRPS is
                // never called for it.
                while (retVal && ind < tabListeControleRPS.Length)
                {
                    retVal = Convert.ToBoolean(thisType.InvokeMember
                        (tabListeControleRPS[ind],
                            BindingFlags.InvokeMethod, null, this, new object[] { Line, type }));
                    ind++;
                }
                // The line is copied unchanged; failing lines are dropped without being written
                // anywhere.
                if (retVal) objCopyTo.WriteLine(Line);
            }
            catch (Exception exc)
            {

                // An exception thrown inside a check reaches here through reflection and ends the
                // whole run instead of failing only one line.
                throw new Quatevia.PIVOINE.COMMON.PivoineException(exc.Message, exc, "ProcessControlRPS");
            }
        }

        private void ProcessControlRPA(string Line, StreamWriter objCopyTo, TypeControle type)
        {

            try
            {
                Type thisType = this.GetType();
                int ind = 0;
                bool retVal = true;

                // Same early-stop loop as the RPS one, over the five RPA checks.
                while (retVal && ind < tabListeControleRPA.Length)
                {
                    retVal = Convert.ToBoolean(thisType.InvokeMember
                        (tabListeControleRPA[ind],
                            BindingFlags.InvokeMethod, null, this, new object[] { Line, type }));
                    ind++;
                }
                if (retVal) objCopyTo.WriteLine(Line);
            }
            catch (Exception exc)
            {

                throw new Quatevia.PIVOINE.COMMON.PivoineException(exc.Message, exc, "ProcessControlRPA");
            }
        }

        public bool verifLongeur(string String2Control, TypeControle type)
        {
            int iNbDiag = 0;

            bool retVal = true;

            try
            {
                // Example: with PosNbDiag 10, TailleNbDiag 2, the characters "03" there and
                // TailleFixe 100, the line must be exactly 124 characters long.
                iNbDiag = Convert.ToInt32(String2Control.Substring(PosNbDiag, TailleNbDiag));
                retVal = String2Control.Length.Equals(TailleFixe + iNbDiag * 8);
            }
            catch
            {
                // A line too short to hold the count, or with non-numeric digits there, fails and
                // is counted like a wrong length.
                retVal = false;
            }

            if (!retVal)
            {

                iControle_Longueur++;

            }
            
            return retVal;


        }

        public bool verifCarUtil(string String2Control, TypeControle type)
        {
            // Allowed characters are digits, ASCII letters, '+', space and '-' (the hyphen is
            // literal because it comes last). An accented letter, a tab or a '.' fails the line;
            // an empty line passes.
            Regex re = new Regex(@"[^0-9a-zA-Z+ -]");
            Match m = re.Match(String2Control);
            if (m.Success)
            {
                iControle_Caractere++;

            }
            return !m.Success;
        }

        public bool verifFormatRPS(string String2Control, TypeControle type)
        {
            // Compares the three characters starting at index 18 with "P05", ignoring case.
            bool retVal = ((String.Compare(String2Control, 18, "P05", 0, 3, true)) == 0);

            if (!retVal)
            {

                iControle_Format++;

            }

            return retVal;
        }
        public bool verifFormatRPA(string String2Control, TypeControle type)
        {
            // Same test as verifFormatRPS but against "P07".
            bool retVal = ((String.Compare(String2Control, 18, "P07", 0, 3, true)) == 0);

            if (!retVal)
            {

                iControle_Format++;

            }

            return retVal;
        }

        public bool verifFINESS(string String2Control, TypeControle type)
        {
            int iBeginPos;
            if (Statut == "1")
                iBeginPos = 0;
            else
                iBeginPos = 9;
            // Compares nine characters of the line, starting at column 0 or 9, with the first nine
            // characters of FINESS.
            bool retVal = (String.Compare(String2Control, iBeginPos, FINESS, 0, 9)) == 0;

            if (!retVal)
            {

                iControle_FINESS++;

            }
            return retVal;
        }

        public bool verifHorsPeriodeRPS(string String2Control, TypeControle type)
        {
            bool retVal = false;
            string sBorneInf = "0101";
            string[] tabBornesSup = new string[] { "0331", "0630", "0930", "1231" };
            Int64 lDateSortie;
            Int32 iTrimestre;
            Int64 lBorneInf = 0;
            Int64 lBorneSup = 0;

            try
            {
                // Trimestre "0" is handled as the fourth quarter; any value other than "0" to "4"
                // makes the array index fail, so every line goes to the catch and is counted.
                if (Trimestre == "0")
                    iTrimestre = 4;
                else
                    iTrimestre = Convert.ToInt32(Trimestre);
                // The lower bound is always 1 January, so a quarter covers the year from its
                // start. Example: Trimestre "2" accepts exit dates from year0101 to year0630 and
                // rejects one in July.
                lBorneInf = Convert.ToInt64(Annee + sBorneInf);
                lBorneSup = Convert.ToInt64(Annee + tabBornesSup[iTrimestre - 1]);

                // Day at 116, month at 118 and year at 120 are reassembled as yyyyMMdd so dates
                // compare as plain numbers.
                lDateSortie = Convert.ToInt64(String2Control.Substring(120, 4).Trim() + String2Control.Substring(118, 2).Trim() + String2Control.Substring(116, 2).Trim());

                retVal = (lDateSortie >= lBorneInf) && !(lDateSortie > lBorneSup);

                if (!retVal)
                {
                    iControle_Trimestre++;
                }
                return retVal;
            }
            catch
            {
                // A line too short or with non-numeric date characters fails and counts as outside
                // the period.
                iControle_Trimestre++;

                return false;
            }


        }

        public bool verifNumSejVide(string String2Control, TypeControle type)
        {
            try
            {
                // The stay number is the 20 characters from column 57; blank after trimming fails,
                // and a line shorter than 77 characters fails through the catch.
                bool retVal = !(String.Compare(String2Control.Substring(57, 20).Trim(), String.Empty) == 0);

                if (!retVal)
                {
                    iControle_NoSejour++;
                }

                return retVal;
            }
            catch
            {
                iControle_NoSejour++;

                return false;
            }
        }


        private List<string> ControleCoherenceNumSej(string strFichierResultat)
        {
            try
            {
                // Two passes over the result file: one finds the inconsistent stay numbers, the
                // next removes their lines.
                List<string> oListeDesNoSejAExclure = DeterminationNoSejErreur(strFichierResultat);

                SuppressionRPSErreur(strFichierResultat, oListeDesNoSejAExclure);
                return oListeDesNoSejAExclure;
            }

            catch (Exception exc)
            {

                throw new Quatevia.PIVOINE.COMMON.PivoineException(exc.Message, exc, "ControleCoherenceNumSej");
            }

        }

        private List<string> DeterminationNoSejErreur(string strFichierResultat)
        {
            // Determination des no séjours en erreur.
            string sLigne = string.Empty;
            List<string> oListeDesNoSejAExclure = null;
            StreamReader oStreamReader = null;
            Hashtable oTabNoSej = null;
            try
            {
                oTabNoSej = new Hashtable();
                oListeDesNoSejAExclure = new List<string>();

                oStreamReader = new StreamReader(strFichierResultat, Encoding.Default);
                while ((sLigne = oStreamReader.ReadLine()) != null)
                {
                    // Lines reaching this point passed verifNumSejVide, so the key is never blank.
                    string sNoSej = sLigne.Substring(57, 20).Trim();
                    if (!oTabNoSej.ContainsKey(sNoSej))
                        oTabNoSej.Add(sNoSej, ConstruireRPS(sLigne));
                    else
                    {
                        // Each later line is compared with the first line seen for that stay.
                        // Example: three lines for one stay where only the third differs puts that
                        // stay in the list once, and SuppressionRPSErreur then removes all three
                        // lines, adding 3 to iControle_Coherence.
                        if (oTabNoSej[sNoSej].ToString() != ConstruireRPS(sLigne))
                            if (!oListeDesNoSejAExclure.Contains(sNoSej))
                                oListeDesNoSejAExclure.Add(sNoSej);
                    }
                }
                return oListeDesNoSejAExclure;

            }
            catch (Exception exc)
            {
                throw new Quatevia.PIVOINE.COMMON.PivoineException(exc.Message, exc, "DeterminationNoSejErreur");
            }
            finally
            {

                if (oStreamReader != null)
                    oStreamReader.Close();
            }

        }

        private void SuppressionRPSErreur(string strFichierResultat, List<string> oListeDesNoSejAExclure)
        {
            string sLigne = string.Empty;
            // Kept lines are written beside the result file, then copied back over it.
            string sFileTmp = strFichierResultat + ".tmp.txt";
            StreamReader oStreamReader = null;
            StreamWriter oStreamWriter = null;

            try
            {
                oStreamReader = new StreamReader(strFichierResultat, Encoding.Default);
                oStreamWriter = new StreamWriter(sFileTmp, false, Encoding.Default);
                while ((sLigne = oStreamReader.ReadLine()) != null)
                {
                    string sNoSej = sLigne.Substring(57, 20).Trim();
                    if (oListeDesNoSejAExclure.Contains(sNoSej))
                    {
                        // Every line of an excluded stay is removed, including the first one,
                        // which matched itself.
                        iControle_Coherence++;

                    }
                    else
                        oStreamWriter.WriteLine(sLigne);
                }


            }

            catch (Exception exc)
            {

                throw new Quatevia.PIVOINE.COMMON.PivoineException(exc.Message, exc, "SuppressionRPSErreur");

            }

            finally
            {
                if (oStreamReader != null)
                    oStreamReader.Close();
                if (oStreamWriter != null)
                    oStreamWriter.Close();
                // The copy back and removal run after both streams are closed, since the result
                // file is still open for reading until then.
                File.Copy(sFileTmp, strFichierResultat, true);
                File.Delete(sFileTmp);
            }
        }

        private string ConstruireRPS(string sLigne)
        {
            // The compared content is characters 21 to 49 plus 57 to 84, the stay number and the
            // eight characters after it; columns 50 to 56 and everything from 85 on are ignored. A
            // line shorter than 85 characters throws, which ends the run.
            return sLigne.Substring(21, 29) + sLigne.Substring(57, 28);
        }


        public bool verifHorsPeriodeRPA(string String2Control, TypeControle type)
        {
            bool retVal = false;
            string sBorneInf = "0101";
            string[] tabBornesSup = new string[] { "0331", "0630", "0930", "1231" };
            Int64 lDateSortie;
            Int32 iTrimestre;
            Int64 lBorneInf = 0;
            Int64 lBorneSup = 0;

            try
            {
                if (Trimestre == "0")
                    iTrimestre = 4;
                else
                    iTrimestre = Convert.ToInt32(Trimestre);
                lBorneInf = Convert.ToInt64(Annee + sBorneInf);
                lBorneSup = Convert.ToInt64(Annee + tabBornesSup[iTrimestre - 1]);

                // RPA records hold the exit date at columns 67 to 74 as day, month, year;
                // otherwise the test matches verifHorsPeriodeRPS.
                lDateSortie = Convert.ToInt64(String2Control.Substring(71, 4).Trim() + String2Control.Substring(69, 2).Trim() + String2Control.Substring(67, 2).Trim());

                retVal = (lDateSortie >= lBorneInf) && !(lDateSortie > lBorneSup);

                if (!retVal)
                {
                    iControle_Trimestre++;
                }

                return retVal;
            }
            catch
            {
                iControle_Trimestre++;

                return false;
            }

        }
    }
}
