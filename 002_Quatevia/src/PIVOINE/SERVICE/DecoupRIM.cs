/*
 * Splits a line-based file of fixed-width records into two temporary text files in OutputDir: one
 * for each record's fixed part and one for its repeated eight-character items, both keyed by the
 * record's line number. DecoupRPA and DecoupRPS start the work; each runs a loop that reads the
 * input line by line, takes the three-character type code at positions 18 to 20 and, when the code
 * is accepted, calls by reflection the public method named after the family and that code. That
 * method checks the record length, writes the lines and updates the counters of read, OK, ignored
 * and rejected records.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

using Quatevia.PIVOINE.COMMON;

namespace Quatevia.PIVOINE.SERVICE
{
    public class DecoupRIM
    {
        /// <summary>
        /// Accepted type codes for each family; adding a code also needs a public instance method
        /// named DecouperRPS_ or DecouperRPA_ plus the code, because dispatch finds the method by
        /// name and a missing one raises MissingMethodException.
        /// </summary>
        private string[] mRPS_aTraiter = new string[] { "P05" };
        private string[] mRPA_aTraiter = new string[] { "P07" };
        /// <summary>
        /// The counters are set to zero only by the constructor, so a second split on the same
        /// instance adds to the earlier totals.
        /// </summary>
        private int nNbLu;
        private int nNbOk;
        private int nNbIgnore;
        private int nNbKo;
        private string msRIM = string.Empty;
        private string msOQN = string.Empty;
        private string csLog = string.Empty;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DecoupRIM()
        {
            FileToProcess = System.String.Empty;
            nNbLu = nNbIgnore = nNbKo = nNbOk = 0;
        }

        ///<summary>
        ///Nombre d'enregistrement lu
        ///</summary> 
        public int NbLu
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return nNbLu; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { nNbLu = value; }
        }

        ///<summary>
        ///Nombre d'enregistrement OK
        ///</summary> 
        public int NbOK
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return nNbOk; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { nNbOk = value; }
        }
        ///<summary>
        ///Nombre d'enregistrement ignorés
        ///<summary> 
        public int NbIgnore
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return nNbIgnore; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { nNbIgnore = value; }
        }
        ///<summary>
        ///Nombre d'enregistrement incorrect
        ///</summary>
        public int NbKO
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return nNbKo; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { nNbKo = value; }
        }
        /// <summary>
        /// Fichier à traiter
        /// </summary>
        public string FileToProcess
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return msRIM; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { msRIM = value; }
        }
        /// <summary>
        /// répertoire où seront crées les fichiers découpés
        /// <summary>
        public string OutputDir
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return msOQN; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { msOQN = value; }
        }
        /// <summary>
        /// Fichier de log
        /// <summary>
        public string LogFile
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return csLog; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { csLog = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SplitRPA()
        {
            if (!File.Exists(FileToProcess)) throw new FileNotFoundException();
            if (!System.IO.Directory.Exists(OutputDir)) throw new DirectoryNotFoundException();

            // File.Delete does not throw for a file that does not exist, so these calls only clear
            // leftovers; they run before the try, so only DecoupRPA wraps their errors.
            File.Delete(OutputDir + "\\fix_rpa.tmp.txt");
            File.Delete(OutputDir + "\\var_rpa.tmp.txt");
            StreamWriter swFix = null;
            StreamWriter swVar = null;
            StreamReader srR1 = null;

            // Lecture du fichier à traiter ligne par ligne
            try
            {
                swFix = new StreamWriter(OutputDir + "\\fix_rpa.tmp.txt", false, System.Text.Encoding.Default);
                swVar = new StreamWriter(OutputDir + "\\var_rpa.tmp.txt", false, System.Text.Encoding.Default);
                srR1 = new StreamReader(FileToProcess, System.Text.Encoding.Default);
                string sR1 = string.Empty;
                string sTR1 = string.Empty;

                // Every line, blank ones included, increments NbLu first, so NbLu is the 1-based
                // line number that the Decouper methods use as the key; for example, the third
                // line is keyed "00000003".
                while ((sR1 = srR1.ReadLine()) != null)
                {
                    NbLu += 1;
                    // Compte les longueurs == 0
                    if (sR1.Length == 0) { NbIgnore += 1; continue; }
                    
                    // Substring(18, 3) needs at least 21 characters; lines of 1 to 21 characters
                    // and lines with an unlisted code count as KO, and no Decouper method is
                    // called for them.
                    if (sR1.Length > 21)
                    {
                        sTR1 = sR1.Substring(18, 3).ToUpper();

                        if (Array.IndexOf(this.mRPA_aTraiter, sTR1) != -1)
                        {
                            // InvokeMember finds only public members, which is why the Decouper
                            // methods are public; an exception thrown inside one arrives as a
                            // TargetInvocationException and is then wrapped here and again in
                            // DecoupRPA.
                            this.GetType().InvokeMember("DecouperRPA_" + sTR1, BindingFlags.InvokeMethod, null, this, new object[] { sR1, swFix, swVar });
                        }
                        else { NbKO += 1; }
                    }
                    else { NbKO += 1; }
                }
            }
            catch (Exception ex)
            {
                throw new PivoineException(ex.Message, ex, "Split RPA");
            }
            finally
            {
                // Closing the writers flushes the lines already written, even after a failure; the
                // null checks cover a constructor that threw partway.
                if (srR1 != null) srR1.Close();
                if (swVar != null) swVar.Close();
                if (swFix != null) swFix.Close();
            }
        }

        /// <summary>
        /// Follows the same steps as SplitRPA with the RPS list, method prefix and file names,
        /// except that the old files are deleted inside the try, so a deletion failure is wrapped
        /// as "Split RPS".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SplitRPS()
        {
            // Déclaration des variables locales
            string sTR1 = string.Empty;
            string sR1 = string.Empty;
            StreamWriter swFix = null;
            StreamWriter swVar = null;
            StreamReader srR1 = null;

            if (!File.Exists(FileToProcess)) throw new FileNotFoundException();
            if (!System.IO.Directory.Exists(OutputDir)) throw new DirectoryNotFoundException();

            try
            {
                // Destruction des fichiers temporaires si ils existent déjà
                File.Delete(OutputDir + "\\fix_rps.tmp.txt");
                File.Delete(OutputDir + "\\var_rps.tmp.txt");

                // Création des fichiers temporaires
                swFix = new StreamWriter(OutputDir + "\\fix_rps.tmp.txt", false, System.Text.Encoding.Default);
                swVar = new StreamWriter(OutputDir + "\\var_rps.tmp.txt", false, System.Text.Encoding.Default);
                srR1 = new StreamReader(FileToProcess, System.Text.Encoding.Default);

                // Lecture du fichier à traiter ligne par ligne
                while ((sR1 = srR1.ReadLine()) != null)
                {
                    NbLu += 1;
                    // Compte les longueurs == 0
                    if (sR1.Length == 0) { NbIgnore += 1; continue; }
                    if (sR1.Length > 21)
                    {
                        sTR1 = sR1.Substring(18, 3).ToUpper();
                        if (Array.IndexOf(this.mRPS_aTraiter, sTR1) != -1)
                        {
                            this.GetType().InvokeMember("DecouperRPS_" + sTR1, BindingFlags.InvokeMethod, null, this, new object[] { sR1, swFix, swVar });
                        }
                        else { NbKO += 1; }
                    }
                    else { NbKO += 1; }
                }
            }
            catch (Exception ex)
            {
                throw new PivoineException(ex.Message, ex, "Split RPS");
            }
            finally { if (srR1 != null) srR1.Close(); if (swVar != null) swVar.Close(); if (swFix != null) swFix.Close(); }
        }

        /// <summary>
        /// Découpage d'un enregistrement RPS P05 en partie fixe et partie variable
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DecouperRPS_P05(string rim, StreamWriter swFix, StreamWriter swVar)
        {
            // A record has a 150-character fixed part whose last two characters, 148 and 149, give
            // the item count n, followed by n items of 8 characters; the length must be exactly
            // 150 + 8n. A count that is not numeric becomes 0, so such a record passes only at
            // exactly 150 characters.
            try
            {
                if (rim.Length >= 150)
                {
                    int nbOccur = 0;
                    try { nbOccur = Convert.ToInt32(rim.Substring(148, 2)); }
                    catch { nbOccur = 0; }

                    if (rim.Length == (150 + nbOccur * 8))
                    {
                        // The fixed line is the 8-digit line number plus the first 150 characters
                        // in upper case; each item line is the line number, a 2-digit index from
                        // 00 and the 8 characters at 150 + 8i in upper case. For n = 3 the record
                        // is 174 characters long and the items start at 150, 158 and 166.
                        NbOK += 1;
                        // fichier fixes infos
                        swFix.WriteLine("{0}{1}", NbLu.ToString().PadLeft(8, '0'), rim.Substring(0, 150).ToUpper());

                        // fichier variables
                        for (int i = 0; i < nbOccur; i++)
                            swVar.WriteLine("{0}{1}{2}", NbLu.ToString().PadLeft(8, '0'), i.ToString().PadLeft(2, '0'), rim.Substring(150 + (i * 8), 8).ToUpper());
                    }
                    else { NbKO += 1; }
                }
                else { NbKO += 1; }
            }
            catch (Exception ex)
            {
                throw new PivoineException(ex.Message, ex, "Découpage RPS P05");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DecouperRPS_PA5(string rim, StreamWriter swFix, StreamWriter swVar)
        {
            // Handles PA5 records with the P05 layout and the same length checks.
            DecouperRPS_P05(rim, swFix, swVar);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DecouperRPA_P06(string rim, StreamWriter swFix, StreamWriter swVar)
        {
            try
            {
                // Uses a 90-character fixed part whose last character, 89, is a single-digit count
                // n from 0 to 9, with a required length of 90 + 8n; the items get a one-digit
                // index.
                if (rim.Length >= 90)
                {
                    int nbOccur = 0;

                    try { nbOccur = Convert.ToInt32(rim.Substring(89, 1)); }
                    catch { nbOccur = 0; }

                    if (rim.Length == (90 + nbOccur * 8))
                    {
                        NbOK += 1;
                        // fichier fixes infos
                        swFix.WriteLine("{0}{1}", NbLu.ToString().PadLeft(8, '0'), rim.Substring(0, 90).ToUpper());

                        // fichier variables
                        for (int i = 0; i < nbOccur; i++)
                            swVar.WriteLine("{0}{1}{2}", NbLu.ToString().PadLeft(8, '0'), i.ToString().PadLeft(1, '0'), rim.Substring(90 + (i * 8), 8).ToUpper());
                    }
                    else { NbKO += 1; }
                }
                else { NbKO += 1; }
            }
            catch (Exception ex)
            {
                throw new PivoineException(ex.Message, ex, "Découpage RPA P06");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DecouperRPA_P07(string rim, StreamWriter swFix, StreamWriter swVar)
        {
            try
            {
                // The fixed part is 91 characters long and the count is its last character, at
                // position 90; for n = 2 the record must be 107 characters long and the items are
                // read at 91 and 99.
                if (rim.Length >= 91)
                {
                    int nbOccur = 0;
                    try { nbOccur = Convert.ToInt32(rim.Substring(90, 1)); }
                    catch { nbOccur = 0; }

                    if (rim.Length == (91 + nbOccur * 8))
                    {
                        NbOK += 1;
                        // fichier fixes infos
                        swFix.WriteLine("{0}{1}", NbLu.ToString().PadLeft(8, '0'), rim.Substring(0, 91).ToUpper());

                        // fichier variables
                        for (int i = 0; i < nbOccur; i++)
                            swVar.WriteLine("{0}{1}{2}", NbLu.ToString().PadLeft(8, '0'), i.ToString().PadLeft(1, '0'), rim.Substring(91 + (i * 8), 8).ToUpper());
                    }
                    else { NbKO += 1; }
                }
                else { NbKO += 1; }
            }
            catch (Exception ex)
            {
                throw new PivoineException(ex.Message, ex, "Découpage RPA P07");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DecouperRPA_PA6(string rim, StreamWriter swFix, StreamWriter swVar)
        {
            // Handles PA6 records with the P06 layout.
            DecouperRPA_P06(rim, swFix, swVar);
        }

        /// <summary>
        /// Lance le processus du spliter de RPA
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DecoupRPA()
        {
            // FileToProcess and OutputDir must be set first; otherwise a FileNotFoundException or
            // a DirectoryNotFoundException comes back wrapped in PivoineException.
            try { SplitRPA(); }
            catch (Exception ex) { throw new PivoineException(ex.Message, ex, "Découpage des RAA"); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DecoupRPS()
        {
            // Produces fix_rps.tmp.txt and var_rps.tmp.txt in OutputDir, and wraps any failure
            // with the "Découpage des RPS" context.
            try { SplitRPS(); }
            catch (Exception ex) { throw new PivoineException(ex.Message, ex, "Découpage des RPS"); }
        }
    }
}
