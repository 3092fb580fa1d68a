/*
 * Reads two fixed-width text files, ANO-HOSP (at AnoHosp_File) and HOSP-PMSI (at
 * chaineHospPMSI_File), into lists held in static members of MoteurPublic. It then removes
 * duplicates and conflicts and joins the two on the administrative stay number to get ANO_PMSI
 * rows. Those rows are joined with the TRA sequences already loaded in Moteur.ColListTRA to build
 * ANO records, which are written one per line to chaineResultFile. CreerANO (248-character
 * ANO-HOSP lines, ANO_V010) and CreerANO2014 (225-character lines, ANO_V009) run the same steps in
 * a fixed order: HOSP-PMSI import, ANO-HOSP import, Supprimer_Doublons, Creer_ANO_PMSI, export.
 * Rejected lines and chaining anomalies go to LstErrAHCurr, LstErrHPCurr and Moteur.ColListErrRPS.
 * Most failures are rethrown as PivoineException tagged with the failing method's name.
 */
using QUATEVIA.API.PP.COMMUN.MAGIC2015;
using Quatevia.Pmsi.Pivoine.DGF.Metier;
using Quatevia.Pmsi.Pivoine.DGF.Metier.Formats;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Quatevia.PIVOINE.SERVICE
{
    /// <summary>
    /// Holds only the five path and identifier strings below. Every list kept between calls lives
    /// in static members of MoteurPublic or Moteur, so each run clears or replaces what the
    /// previous run left there.
    /// </summary>
    public class ChainagePsy
    {
        /// <summary>
        /// Padded on the right to 9 characters into sFINESSJur of every ANO record; PadRight never
        /// shortens, so a longer value is written whole.
        /// </summary>
        public string chaineFINESS_EJ { get; set; }
        /// <summary>
        /// Padded to 9 characters into sFINESSGeo the same way as chaineFINESS_EJ.
        /// </summary>
        public string chaineFINESS_GEO { get; set; }
        /// <summary>
        /// Read by the ANO-HOSP import. In CreerANO and CreerANO2014 its existence on disk also
        /// decides whether the import and the chaining steps run.
        /// </summary>
        public string AnoHosp_File { get; set; }
        /// <summary>
        /// Read by Importer_HOSP_PMSI. Both this file and AnoHosp_File must exist for the duplicate
        /// removal, join and export to run.
        /// </summary>
        public string chaineHospPMSI_File { get; set; }
        /// <summary>
        /// Deleted and recreated by the export step. It is copied into MoteurPublic.FichierAno only
        /// once every ANO line has been written.
        /// </summary>
        public string chaineResultFile { get; set; }

        /// <summary>
        /// Met en mémoire la liste des AH en fonction du fichier ANO-HOSP
        /// </summary>
        private void Importer_ANO_HOSP()
        {
            // The check comes before the shared lists are reset, so a missing file throws while
            // LstAHCurr and LstErrAHCurr still hold the previous run's rows.
            if (!File.Exists(AnoHosp_File))
                throw new FileNotFoundException("Fichier ANO-HOSP introuvable", AnoHosp_File);

            // Declared outside the try so that the finally block can close whatever stream was
            // opened, even when an exception is thrown while reading.
            StreamReader sReader = null;

            //Vidage de la liste/création dans ce qui suit
            if (MoteurPublic.LstAHCurr != null)
                MoteurPublic.LstAHCurr.Clear();
            else
                MoteurPublic.LstAHCurr = new List<ANO_HOSP>();
            //Vidage de la liste/création dans ce qui suit
            if (MoteurPublic.LstErrAHCurr != null)
                MoteurPublic.LstErrAHCurr.Clear();
            else
                MoteurPublic.LstErrAHCurr = new List<ErrANO_HOSP>();

            // Reuses the existing list objects by clearing them in place, and only allocates when
            // they are null. Errors from earlier runs are therefore dropped before any new line is
            // read.
            try
            {
                // Deletes a marker file in the user's temp folder before reading. File.Delete does
                // not throw when the file is absent, so a first run is not affected.
                string OkDir = System.IO.Path.GetTempPath();
                string f_OK = OkDir + "\\anohosp.ok.txt";
                File.Delete(f_OK);
                sReader = new StreamReader(AnoHosp_File, System.Text.Encoding.Default);
                string curLine = string.Empty;
                // NumLigne counts every physical line, blank ones included, so the number stored
                // with a record or an error is its real position in the file. A record after one
                // blank line is numbered 2, not 1.
                int NumLigne = 0;
                int nbLigneOk = 0;

                // Each line ends in exactly one of four ways: skipped when empty, logged as A001,
                // stored in LstAHCurr, or passed over when it starts with the fixed prefix. A
                // failed key check aborts the whole import instead.
                while ((curLine = sReader.ReadLine()) != null)
                {
                    NumLigne++;
                    // Empty lines produce no error and are not counted in nbLigneOk, but they
                    // still advance NumLigne.
                    if (curLine.Length == 0)
                        continue;

                    //Controle CRC
                    if (VerifCRCAnoHosp(curLine))
                    {
                        // Reached only for lines that passed the 248-character and signature
                        // check, so the substrings read by Verif_cleHashMAGIC are in range. A
                        // mismatch aborts the whole import instead of being logged as a line
                        // error.
                        if (!Verif_cleHashMAGIC(curLine))
                            throw new Exception("Verif_cleHashMAGIC" + Environment.NewLine + "Vérification de la clé anonyme erronée, veuillez vous référer au chapitre \"Problèmes connus\" du manuel d'utilisation");

                        // Lines with this prefix pass every check but are neither stored nor
                        // counted. A file holding only such lines therefore fails the nbLigneOk
                        // test below.
                        if (!curLine.StartsWith("68F69999_"))
                        {
                            //S'il s'agit du résultat, on passe.
                            nbLigneOk++;
                            // ANO_HOSP.Parse receives the line number so that later errors raised
                            // against this row can point back to the file.
                            MoteurPublic.LstAHCurr.Add(ANO_HOSP.Parse(curLine, NumLigne));
                        }
                    }
                    else
                        MoteurPublic.LstErrAHCurr.Add(new ErrANO_HOSP(new ANO_HOSP(NumLigne), "A001",
                            "Longueur incorrecte", string.Format("225 caractères attendus, {0} caractères trouvés", curLine.Length)));
                }

                // EntierNbAnoHospLus counts every line read, including blank and rejected ones.
                // EntierNbPatientsTt counts distinct sNumANO among the stored rows. With 10 lines,
                // 1 blank, 2 rejected and 7 stored sharing 5 numbers, the counters are 10 and 5.
                MoteurPublic.EntierNbAnoHospLus = NumLigne;
                MoteurPublic.EntierNbPatientsTt = MoteurPublic.LstAHCurr.Select(e => e.sNumANO).Distinct().Count();
                // The counters above are set before this check, so they keep the values of the
                // file even when the import then fails for having no valid record.
                if (nbLigneOk == 0)
                    throw new Exception("Importer_ANO_HOSP" + Environment.NewLine + "Le fichier ANO-HOSP ne contient aucun enregistrement correct");
            }
            catch (Exception e)
            {
                // Both deliberate throws above also pass through here. The caller sees a
                // PivoineException with the same message, the original as inner exception and the
                // source name Importer_ANO_HOSP.
                throw new Quatevia.PIVOINE.COMMON.PivoineException(e.Message, e, "Importer_ANO_HOSP");
            }
            finally
            {
                // Runs on success and on failure, so the input file is released even when a line
                // aborts the import.
                if (sReader != null)
                    sReader.Close();
                sReader = null;
            }
        }

        /// <summary>
        /// Inserts 3 spaces at position 88 and appends 21 spaces, so a line of length L (at least
        /// 88) becomes L + 24 with the old characters from 88 onward shifted right by 3.
        /// </summary>
        private string AjouterPad3DansANOHOSP2014(string cur)
        {
            int posPMSI = 88;
            try
            {
                // Substring(0, 88) throws for a line shorter than 88 characters. A line of exactly
                // 88 gives an empty tail and still succeeds.
                cur = cur.Substring(0, posPMSI) + string.Empty.PadLeft(3) + cur.Substring(posPMSI);
                // le fichier ANOHosp se termine sur 21 chars en moins campé à des blancs
                cur = cur + string.Empty.PadLeft(21);
                return cur;
            }
            catch { 
                // Any failure, a short or null line included, yields 248 spaces instead of an
                // exception.
                return string.Empty.PadLeft(248); 
            }
        }

        /// <summary>
        /// Met en mémoire la liste des AH en fonction du fichier ANO-HOSP au format 2014
        /// </summary>
        private void Importer_ANO_HOSP_2014()
        {
            // Same flow as Importer_ANO_HOSP. Lines must be exactly 225 characters
            // (VerifCRCAnoHosp2014) and are parsed by ANO_HOSP.ParseV009, and the same marker
            // file, counters and error codes are used.
            if (!File.Exists(AnoHosp_File))
                throw new FileNotFoundException("Fichier ANO-HOSP introuvable", AnoHosp_File);

            StreamReader sReader = null;

            //Vidage de la liste/création dans ce qui suit
            if (MoteurPublic.LstAHCurr != null)
                MoteurPublic.LstAHCurr.Clear();
            else
                MoteurPublic.LstAHCurr = new List<ANO_HOSP>();
            //Vidage de la liste/création dans ce qui suit
            if (MoteurPublic.LstErrAHCurr != null)
                MoteurPublic.LstErrAHCurr.Clear();
            else
                MoteurPublic.LstErrAHCurr = new List<ErrANO_HOSP>();

            try
            {
                string OkDir = System.IO.Path.GetTempPath();
                string f_OK = OkDir + "\\anohosp.ok.txt";
                File.Delete(f_OK);
                sReader = new StreamReader(AnoHosp_File, System.Text.Encoding.Default);
                string curLine = string.Empty;
                int NumLigne = 0;
                int nbLigneOk = 0;

                while ((curLine = sReader.ReadLine()) != null)
                {
                    NumLigne++;
                    if (curLine.Length == 0)
                        continue;

                    //Controle CRC
                    if (VerifCRCAnoHosp2014(curLine))
                    {
                        // The key check reads fixed offsets 19 to 39, which lie within a
                        // 225-character line, so it applies unchanged to this format.
                        if (!Verif_cleHashMAGIC(curLine))
                            throw new Exception("Verif_cleHashMAGIC" + Environment.NewLine + "Vérification de la clé anonyme erronée, veuillez vous référer au chapitre \"Problèmes connus\" du manuel d'utilisation");

                        if (!curLine.StartsWith("68F69999_"))
                        {
                            //S'il s'agit du résultat, on passe.
                            nbLigneOk++;
                            // ParseV009 is the parser for the 225-character layout; the rest of
                            // the chain sees the same ANO_HOSP type as with Parse.
                            MoteurPublic.LstAHCurr.Add(ANO_HOSP.ParseV009(curLine, NumLigne));
                        }
                    }
                    else
                        MoteurPublic.LstErrAHCurr.Add(new ErrANO_HOSP(new ANO_HOSP(NumLigne), "A001",
                            "Longueur incorrecte", string.Format("225 caractères attendus, {0} caractères trouvés", curLine.Length)));
                }

                // Counters are shared with the 248-character import, so whichever import ran last
                // determines what MoteurPublic reports.
                MoteurPublic.EntierNbAnoHospLus = NumLigne;
                MoteurPublic.EntierNbPatientsTt = MoteurPublic.LstAHCurr.Select(e => e.sNumANO).Distinct().Count();
                if (nbLigneOk == 0)
                    throw new Exception("Importer_ANO_HOSP" + Environment.NewLine + "Le fichier ANO-HOSP ne contient aucun enregistrement correct");
            }
            catch (Exception e)
            {
                // The source name stays Importer_ANO_HOSP, so a failure here cannot be told apart
                // from one in the 248-character import by that field alone.
                throw new Quatevia.PIVOINE.COMMON.PivoineException(e.Message, e, "Importer_ANO_HOSP");
            }
            finally
            {
                if (sReader != null)
                    sReader.Close();
                sReader = null;
            }
        }

        /// <summary>
        /// Reads a three-character code at positions 19 to 21. Only when it is "222" must the 17
        /// characters at positions 23 to 39 equal the fixed string below; every other code passes.
        /// A line shorter than 22 characters makes Substring throw, which is rewrapped as
        /// PivoineException.
        /// </summary>
        private bool Verif_cleHashMAGIC(string ligne)
        {
            try
            {
                //Partie spécifique aux tests hash MAGIC
                string sCodeRetChainage = ligne.Substring(19, 3);
                if (sCodeRetChainage == "222")
                {
                    string vNoSecu = ligne.Substring(23, 17);
                    if (vNoSecu != "TPWB9RGYNYAZGYYQC")
                        return false;
                }

                return true;
            }
            catch (Exception e)
            {
                throw new Quatevia.PIVOINE.COMMON.PivoineException(e.Message, e, "Verif_cleHashMAGIC");
            }
        }
        /// <summary>
        /// Met en mémoire la liste des HP en fonction du fichier HOSP-PMSI
        /// </summary>
        private void Importer_HOSP_PMSI()
        {
            // Unlike the ANO-HOSP import, the lists are reset before the existence check. A
            // missing file therefore leaves LstHPCurr and LstErrHPCurr empty rather than holding
            // the previous run's rows.
            StreamReader sReader = null;

            //Vidage de la liste/création dans ce qui suit
            if (MoteurPublic.LstHPCurr != null)
                MoteurPublic.LstHPCurr.Clear();
            else
                MoteurPublic.LstHPCurr = new List<HOSP_PMSI>();

            //Vidage de la liste/création dans ce qui suit
            if (MoteurPublic.LstErrHPCurr != null)
                MoteurPublic.LstErrHPCurr.Clear();
            else
                MoteurPublic.LstErrHPCurr = new List<ErrHOSP_PMSI>();

            if (!File.Exists(chaineHospPMSI_File))
                throw new System.IO.FileNotFoundException("Fichier HOSP-PMSI introuvable", chaineHospPMSI_File);

            try
            {
                //Suppression de la trace de la dernière génération
                string f_OK = System.IO.Path.GetTempPath() + "\\hosp_pmsi.ok.txt";
                File.Delete(f_OK);

                sReader = new StreamReader(chaineHospPMSI_File, System.Text.Encoding.Default);
                string curLine = string.Empty;
                // Counts every physical line, blank ones included, so the numbers stored in
                // records and errors match the file's lines.
                int intNbLuesLD7 = 0;

                while ((curLine = sReader.ReadLine()) != null)
                {
                    intNbLuesLD7++;

                    if (curLine.Length == 0)
                        continue;

                    // Only lengths 21 to 40 inclusive are parsed. A 20-character line or a
                    // 41-character line is logged as H001 with its real length, and is still kept
                    // in the error row through the HOSP_PMSI(curLine, line) constructor.
                    if ((curLine.Length > 20) && (curLine.Length < 41))
                    {
                        MoteurPublic.LstHPCurr.Add(HOSP_PMSI.Parse(curLine, intNbLuesLD7));
                    }
                    else
                        MoteurPublic.LstErrHPCurr.Add(new ErrHOSP_PMSI(new HOSP_PMSI(curLine, intNbLuesLD7), "H001",
                            "Longueur incorrecte", string.Format("40 caractères attendus, {0} caractères trouvés", curLine.Length)));
                }
                sReader.Close();
                // Both counters are taken before the filtering below, so EntierNbHospPmsiTt
                // includes records that are then removed for having no RPS stay.
                MoteurPublic.EntierNbHospPmsiLus = intNbLuesLD7;
                MoteurPublic.EntierNbHospPmsiTt = MoteurPublic.LstHPCurr.Count();

                //Ci-dessous on se contente que d'éliminer les lignes hosp_pmsi rejetées en RPS.
                List<string> lstTraNoSej = Quatevia.Pmsi.PivoineOQN.Metier.Moteur.ColListTRA.Select(e => e.RPSCorrespondance.NoSej.Trim()).Distinct().ToList();
                // Removed records are not logged as errors; they simply leave LstHPCurr.
                for (int i = 0; i < MoteurPublic.LstHPCurr.Count; i++)
                {
                    if (!lstTraNoSej.Contains(MoteurPublic.LstHPCurr[i].NumSejour))
                    {
                        MoteurPublic.LstHPCurr.RemoveAt(i);
                        // RemoveAt shifts the next element into index i, so i is stepped back
                        // before the loop's i++. In [a, b, c], removing b at 1 moves c to 1, and c
                        // is still checked.
                        i--;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Quatevia.PIVOINE.COMMON.PivoineException(e.Message, e, "Importer_HOSP_PMSI");
            }
            finally
            {
                if (sReader != null)
                    sReader.Close();
                sReader = null;
            }
        }

        /// <summary>
        /// Delegates to Utils.calcidsej, then left-pads to 6 characters and keeps the first 6.
        /// "12345" becomes " 12345" and "1234567" becomes "123456". CreaLstANODef uses characters 0
        /// to 4 as the delay value and character 5 as a one-digit return code.
        /// </summary>
        private string CalcIDSejCR(string ID, DateTime dtEntSej)
        {
            string cj = string.Empty;
            try
            {
                cj = Utils.calcidsej(ID, dtEntSej);
                return cj.PadLeft(6).Substring(0, 6);
            }
            catch (Exception e)
            {
                throw new Quatevia.PIVOINE.COMMON.PivoineException(e.Message, e, "CalcIDSejCR");
            }
        }
        /// <summary>
        /// Détermine le séjour qui est en cours de traitement
        /// </summary>
        /// <param name="lst">Collection de séjour contenant les informations du séjour</param>
        /// <param name="NoSej">Numéro de séjour courant</param>
        private string RetourneSejCourant(List<List<object>> lst, string NoSej)
        {
            try
            {
                foreach (List<Object> Ligne in lst)
                {
                    if (Ligne[0].ToString() == NoSej) 
                        return Ligne[1].ToString();
                }
                return string.Empty.PadLeft(20, '@');
            }
            catch (Exception e)
            {
                throw new Quatevia.PIVOINE.COMMON.PivoineException(e.Message, e, "RetourneSejCourant");
            }
        }
        /// <summary>
        /// Produit un fichier ANO et met en mémoire la liste des ANO qui sera utilisée lors de la génération des CERFAS
        /// </summary>
        private void ExporterANO()
        {
            StreamWriter swResult = null;
            string SejCourant = null;
            Quatevia.Pmsi.Pivoine.DGF.Metier.Formats.HOSP_PMSI HPtmp = null;
            Quatevia.Pmsi.Pivoine.DGF.Metier.Formats.ANO_HOSP AHtmp = null;

            try
            {
                // The file is removed first and then opened with append set to false, so the
                // output never keeps lines from an earlier export.
                File.Delete(chaineResultFile);
                swResult = new StreamWriter(chaineResultFile, false, System.Text.Encoding.Default);
                //Méthode qui construit la liste des ANO (avec des infos provisoires)
                CreaLstANODef();

                // Sorting parses sNumSeqSej as an integer, so "9" comes before "10" where string
                // order would put "10" first. A non-numeric sequence makes int.Parse throw and
                // aborts the export.
                foreach (ANO anoCourant in (MoteurPublic.LstANOCurr.OrderBy(e => int.Parse(e.sNumSeqSej))))
                {
                    // Matches NoSequence exactly, without the trimming used in CreaLstANODef, and
                    // takes the RPS stay number that the lookups below rely on.
                    SejCourant = Quatevia.Pmsi.PivoineOQN.Metier.Moteur.ColListTRA.Find(h => (h.NoSequence == anoCourant.sNumSeqSej)).RPSCorrespondance.NoSej;
                    // Each record is written before its return code is analysed, so every ANO in
                    // the list produces a line whether or not it raises errors.
                    swResult.WriteLine(anoCourant.EcritANO());
                    // Goes from the stay number to the HOSP-PMSI row, then from its administrative
                    // stay number to the ANO-HOSP row that the error records below point to.
                    HPtmp = MoteurPublic.LstHPCurr.Find(g => g.NumSejour == SejCourant.Trim());
                    if (HPtmp != null)
                        AHtmp = MoteurPublic.LstAHCurr.Find(h => h.sID == HPtmp.NumIdentAdminSejour);

                    // Each position of sCodeRetChainage is read on its own: 0 for the social
                    // security number, 1 for the birth date, 2 for the sex, 3 for the
                    // administrative number, 6 for the reference date. Positions 4 and 5 are not
                    // read. With "1020001", CR_NSS_1, CR_S_2 and CR_DR_1 are logged.
                    switch (anoCourant.sCodeRetChainage.Substring(0, 1))
                    {
                        case "1":
                            if (AHtmp != null)
                                MoteurPublic.LstErrAHCurr.Add(new ErrANO_HOSP(AHtmp, "CR_NSS_1", "No sécurité sociale non conforme au format", "N/A", "1", "Chaînage"));
                            break;
                        case "2":
                            if (AHtmp != null)
                                MoteurPublic.LstErrAHCurr.Add(new ErrANO_HOSP(AHtmp, "CR_NSS_2", "No sécurité sociale manquant(e) (13 fois le caratère X)", "N/A", "1", "Chaînage"));
                            break;
                        case "3":
                            if (AHtmp != null)
                                MoteurPublic.LstErrAHCurr.Add(new ErrANO_HOSP(AHtmp, "CR_NSS_3", "No sécurité sociale non conforme suite au contrôle de clé", "N/A", "1", "Chaînage"));
                            break;
                    }
                    // Position 1 refers to the birth date. The error stores AHtmp.DateNaissance as
                    // its value, so the rejected date appears in the error report.
                    switch (anoCourant.sCodeRetChainage.Substring(1, 1))
                    {
                        case "1":
                            if (AHtmp != null)
                                MoteurPublic.LstErrAHCurr.Add(new ErrANO_HOSP(AHtmp, "CR_DN_1", "Date de naissance non au format JJMMAAAA", AHtmp.DateNaissance, "1", "Chaînage"));
                            break;
                        case "2":
                            if (AHtmp != null)
                                MoteurPublic.LstErrAHCurr.Add(new ErrANO_HOSP(AHtmp, "CR_DN_2", "Date de naissance manquant (e)(8 fois le caratère X)", AHtmp.DateNaissance, "1", "Chaînage"));
                            break;
                    }
                    switch (anoCourant.sCodeRetChainage.Substring(2, 1))
                    {
                        case "1":
                            if (AHtmp != null)
                                MoteurPublic.LstErrAHCurr.Add(new ErrANO_HOSP(AHtmp, "CR_S_1", "Sexe : valeur non autorisée", AHtmp.Sexe, "1", "Chaînage"));
                            break;
                        case "2":
                            if (AHtmp != null)
                                MoteurPublic.LstErrAHCurr.Add(new ErrANO_HOSP(AHtmp, "CR_S_2", "Sexe manquant (e)(caratère X)", AHtmp.Sexe, "1", "Chaînage"));
                            break;
                    }
                    // Position 3 has a single case. Any value other than "1" raises nothing.
                    switch (anoCourant.sCodeRetChainage.Substring(3, 1))
                    {
                        case "1":
                            if (AHtmp != null)
                                MoteurPublic.LstErrAHCurr.Add(new ErrANO_HOSP(AHtmp, "CR_NAS_1", "No administratif de séjour manquant (vide)", AHtmp.sID, "1", "Chaînage"));
                            break;
                    }
                    // Position 6 holds the digit taken from CalcIDSejCR in CreaLstANODef, or, for
                    // placeholder rows, the last character of "999922" plus that digit. These
                    // errors go on the RPS stay in Moteur.ColListErrRPS and do not depend on
                    // AHtmp.
                    switch (anoCourant.sCodeRetChainage.Substring(6, 1))
                    {
                        case "1":
                            // The RPS stay is found by comparing trimmed stay numbers on both
                            // sides, and its DatEntSej is recorded as the rejected value.
                            Quatevia.Pmsi.PivoineOQN.Metier.Formats.fmtRPS fmtRPSTmp = Quatevia.Pmsi.PivoineOQN.Metier.Moteur.ColListRPS.Find(e => e.NoSej.Trim() == SejCourant.Trim());
                            Quatevia.Pmsi.PivoineOQN.Metier.Moteur.ColListErrRPS.Add(new Quatevia.Pmsi.PivoineOQN.Metier.Formats.ERRRPS(fmtRPSTmp, "CR_DR_1", "Date de référence non au format JJMMAAAA", fmtRPSTmp.DatEntSej, "1", "Chaînage"));
                            break;
                        case "2":
                            Quatevia.Pmsi.PivoineOQN.Metier.Formats.fmtRPS fmtRPSTmp2 = Quatevia.Pmsi.PivoineOQN.Metier.Moteur.ColListRPS.Find(e => e.NoSej.Trim() == SejCourant.Trim());
                            Quatevia.Pmsi.PivoineOQN.Metier.Moteur.ColListErrRPS.Add(new Quatevia.Pmsi.PivoineOQN.Metier.Formats.ERRRPS(fmtRPSTmp2, "CR_DR_2", "Date de référence antérieure à 1940", (fmtRPSTmp2.DatEntSej), "1", "Chaînage"));
                            break;
                    }
                }

                // Set only after the loop finishes, so a failure part way leaves FichierAno at its
                // previous value.
                MoteurPublic.FichierAno = chaineResultFile;
            }
            catch (Exception e)
            {
                throw new Quatevia.PIVOINE.COMMON.PivoineException(e.Message, e, "ExporterANO");
            }
            finally
            {
                // Close flushes and releases the writer on every path. After a failure, the lines
                // already written stay in chaineResultFile.
                if (swResult != null)
                    swResult.Close();
                swResult = null;
                HPtmp = null;
                AHtmp = null;
                SejCourant = null;
            }
        }


        /// <summary>
        /// Fonction de création des ANO : On traite à ce moment entre autre :
        /// - les numéros de séquence des séjours du patient
        /// - Les dates d'entrée des séjours : à partir de la première date entrée du patient, les séjours restant
        ///   possèdent un delta en année à cette date
        /// - Le numéro d'identification légal (numéro de sécurité sociale)
        ///   se charge de la création des codes retours de chaînage
        /// </summary>
        private void CreaLstANODef()
        {
            // Every failure here is rethrown as a plain Exception whose message starts with
            // "CHAINAGE CreaLstANODef"; ExporterANO then wraps it again as PivoineException.
            try
            {
                //Chaine de caractère qui representera le format du fichier ANO
                string sFmtANO = Quatevia.Pmsi.Pivoine.DGF.Metier.Formats.ANO_V010.sFmtANODef;

                // Cleared in place rather than replaced, so the same list object is reused from
                // one run to the next.
                if (MoteurPublic.LstANOCurr != null)
                    MoteurPublic.LstANOCurr.Clear();
                else
                    MoteurPublic.LstANOCurr = new List<Quatevia.Pmsi.Pivoine.DGF.Metier.Formats.ANO>();

                //Création d'une ColList des numéros de séjours concernant les séquences de séjour
                List<string> lstTraNoSej = Quatevia.Pmsi.PivoineOQN.Metier.Moteur.ColListTRA.Select(e => e.NoSequence).Distinct().ToList();
                // Collects one TRA per distinct NoSequence, the first in ColListTRA whose trimmed
                // sequence matches. Several TRA rows with the same sequence are reduced to one.
                List<Quatevia.Pmsi.PivoineOQN.Metier.Formats.TRA> lstTraCurr = new List<Quatevia.Pmsi.PivoineOQN.Metier.Formats.TRA>();
                string CalculDelai = string.Empty;

                foreach (string Curr in lstTraNoSej)
                    lstTraCurr.Add(Quatevia.Pmsi.PivoineOQN.Metier.Moteur.ColListTRA.Find(h => (h.NoSequence.Trim() == Curr.Trim())));

                // Inner join of ANO_PMSI.sID, which holds the HOSP-PMSI stay number, with the
                // trimmed RPS stay number of each TRA. A stay with no ANO_PMSI gets no record
                // here, and one ANO_PMSI matched by two sequences yields two records.
                MoteurPublic.LstANOCurr.AddRange((from anopmsi in MoteurPublic.LstANO_PMSICurr join tra in lstTraCurr on anopmsi.sID equals tra.RPSCorrespondance.NoSej.Trim() select new Quatevia.Pmsi.Pivoine.DGF.Metier.Formats.ANO()
                {
                    sFINESSJur = chaineFINESS_EJ.PadRight(9),
                    sFINESSGeo = chaineFINESS_GEO.PadRight(9),
                    sFormatANO = sFmtANO,
                    sFormatVIDHOSP = anopmsi.sFormatVH,
                    sMoisAnneeEntSej = tra.RPSCorrespondance.DatEntSej.Substring(2, 6),
                    sNumANO = anopmsi.sNumANO,
                    sNumDelai = (CalculDelai = CalcIDSejCR(anopmsi.sNumANO, tra.RPSCorrespondance.dtEntSej)).Substring(0, 5),
                    sCodeRetChainage = anopmsi.sCodeRetChainage + '0' + CalculDelai.Substring(5, 1),
                    sCodeRetChainageCoherenceDateNaissance = tra.RPSCorrespondance.DatNaiss == anopmsi.DateNaissance ? "0" : "1",
                    sCodeRetChainageCoherenceSexe = tra.RPSCorrespondance.Sexe == anopmsi.Sexe ? "0" : "1",
                    sNumSeqSej = tra.NoSequence,
                    sDateEnt = tra.RPSCorrespondance.DatEntSej,
                    sDateSor = tra.RPSCorrespondance.DatSor,
                    sVariablesSTC = anopmsi.sVariablesSTC,
                    sIah = CalculerIah(anopmsi, tra.RPSCorrespondance, CalculDelai.Substring(5, 1)),
                    sNumDelaiHospit = CalcIDSejCR(anopmsi.sNumANO, ConvertirDateHospitalisation(anopmsi.DateHospitalisation)),
                    RgNaissance = anopmsi.RgNaissance,
                    RgBeneficiaire = anopmsi.RgBeneficiaire
                }));

                // Counted before placeholders are added, so EntierAnoChaines covers only records
                // joined to an ANO_PMSI row.
                MoteurPublic.EntierAnoChaines = MoteurPublic.LstANOCurr.Count();
                // Patients are keyed on sNumANO, RgBeneficiaire and RgNaissance together, so one
                // number with two beneficiary ranks counts as two.
                MoteurPublic.EntierNbNumAnoDistinctssXX = MoteurPublic.LstANOCurr.Select(e => e.sNumANO + e.RgBeneficiaire + e.RgNaissance).Distinct().Count();
                // The Select does not change the count; this is the number of records whose first
                // four code characters are all "0". With three such records, two sharing a patient
                // key, this line gives 3 and the next gives 2.
                MoteurPublic.EntierNbSejAvPatientsTt_TsCROK = MoteurPublic.LstANOCurr.FindAll(e => e.sCodeRetChainage.StartsWith("0000")).Select(e => e.sNumANO + e.RgNaissance + e.RgBeneficiaire).Count();
                MoteurPublic.EntierNbPatientsTt_TsCROK = (MoteurPublic.LstANOCurr.FindAll(e => e.sCodeRetChainage.StartsWith("0000"))).Select(e => e.sNumANO + e.RgNaissance + e.RgBeneficiaire).Distinct().Count();

                // Sequences already covered by a joined record. Only TRA sequences absent from
                // this list receive a placeholder below.
                List<string> lDblNumeroSequence = MoteurPublic.LstANOCurr.Select(e => e.sNumSeqSej).Distinct().ToList();
                // One is added to the distinct count whenever at least one record exists, so 4
                // distinct patient keys are reported as 5.
                if (lDblNumeroSequence.Count > 0)
                    MoteurPublic.EntierNbNumAnoDistincts = MoteurPublic.EntierNbNumAnoDistinctssXX + 1;
                else
                    MoteurPublic.EntierNbNumAnoDistincts = MoteurPublic.EntierNbNumAnoDistinctssXX;

                // Each uncovered sequence gets a placeholder with 17 'X' as number, code "999922"
                // plus the delay digit, both coherence flags at "1", and blank padding for the
                // remaining fields.
                foreach (Quatevia.Pmsi.PivoineOQN.Metier.Formats.TRA TraCurr in lstTraCurr)
                {
                    if (!lDblNumeroSequence.Contains(TraCurr.NoSequence))
                    {
                        MoteurPublic.LstANOCurr.Add(new Quatevia.Pmsi.Pivoine.DGF.Metier.Formats.ANO()
                        {
                            sFINESSJur = chaineFINESS_EJ.PadRight(9),
                            sFINESSGeo = chaineFINESS_GEO.PadRight(9),
                            sFormatANO = sFmtANO,
                            sFormatVIDHOSP = "010",
                            sMoisAnneeEntSej = TraCurr.RPSCorrespondance.DatEntSej.PadLeft(8, ' ').Substring(2, 6),
                            sNumANO = string.Empty.PadLeft(17, 'X'),
                            sNumDelai = (CalculDelai = CalcIDSejCR(string.Empty.PadLeft(17, 'X'), TraCurr.RPSCorrespondance.dtEntSej)).Substring(0, 5),
                            sCodeRetChainage = "999922" + CalculDelai.Substring(5, 1),
                            sCodeRetChainageCoherenceDateNaissance = "1",
                            sCodeRetChainageCoherenceSexe = "1",
                            sNumSeqSej = TraCurr.NoSequence,
                            sDateEnt = TraCurr.RPSCorrespondance.DatEntSej,
                            sDateSor = TraCurr.RPSCorrespondance.DatSor,
                            sVariablesSTC = string.Empty.PadLeft(189, ' '),
                            sIah = string.Empty.PadLeft(8),
                            sNumDelaiHospit = string.Empty.PadLeft(6),
                            RgNaissance = string.Empty.PadLeft(1),
                            RgBeneficiaire = string.Empty.PadLeft(3)
                        });

                        // The RPS stay is found by trimmed stay number. The C002 row carries that
                        // stay number as its value and "3" as its last argument, and the stay is
                        // flagged through ErreurRPS.
                        Quatevia.Pmsi.PivoineOQN.Metier.Formats.fmtRPS SejCur = Quatevia.Pmsi.PivoineOQN.Metier.Moteur.ColListRPS.Find(e => (e.NoSej.Trim() == TraCurr.RPSCorrespondance.NoSej.Trim()));
                        Quatevia.Pmsi.PivoineOQN.Metier.Moteur.ColListErrRPS.Add(new Quatevia.Pmsi.PivoineOQN.Metier.Formats.ERRRPS(SejCur, "C002", "N° de séjour sans HOSP-PMSI associé", SejCur.NoSej, "3"));
                        SejCur.ErreurRPS = true;
                    }
                    // Updated on every pass, so after the loop it equals the final list size. When
                    // lstTraCurr is empty, the loop body never runs and EntierNbAnoExp keeps its
                    // previous value.
                    MoteurPublic.EntierNbAnoExp = MoteurPublic.LstANOCurr.Count;
                }
            }
            catch (Exception e)
            {
                throw new Exception("CHAINAGE CreaLstANODef" + Environment.NewLine + e.Message, e);
            }
        }

        /// <summary>
        /// Reads day from positions 0 and 1, month from 2 and 3, and year from 4 to 7. A short
        /// string, non-digits, "N/A" or an impossible date return DateTime.MinValue instead of
        /// throwing.
        /// </summary>
        private DateTime ConvertirDateHospitalisation(string strAnonyme)
        {
            try
            {
                return new DateTime(Convert.ToInt32(strAnonyme.Substring(4, 4)), Convert.ToInt32(strAnonyme.Substring(2, 2)), Convert.ToInt32(strAnonyme.Substring(0, 2)));
            }
            catch (Exception) { return default(DateTime); }
        }

        /// <summary>
        /// Returns 8 spaces when the admission date is blank or "N/A", and "PERRPERR" when the
        /// delay digit is "1" or the date cannot be parsed. Otherwise it returns "DEPHDEPH" when
        /// the RPS entry date is earlier than the admission date, and in the remaining cases
        /// MagicSign_8 of the raw date string.
        /// </summary>
        private string CalculerIah(ANO_PMSI Curr, Quatevia.Pmsi.PivoineOQN.Metier.Formats.fmtRPS fmtRPScCurr, string codeRetDelai)
        {
            string resultat = "".PadLeft(8);
            string strDtAdm = Curr.DateHospitalisation;
            DateTime DateTmpRS = fmtRPScCurr.dtEntSej;
            try
            {
                if (strDtAdm.Trim() != string.Empty && strDtAdm != "N/A")
                {
                    // The admission date is read as two-digit day, two-digit month and four-digit
                    // year. Any parse failure or invalid date falls into the catch below.
                    DateTime DateTmp = new DateTime(Convert.ToInt32(strDtAdm.Substring(4, 4)), Convert.ToInt32(strDtAdm.Substring(2, 2)), Convert.ToInt32(strDtAdm.Substring(0, 2)));
                    // The first else belongs to the inner date comparison and the second to this
                    // test, so a delay digit of "1" skips the comparison entirely.
                    if (codeRetDelai != "1")
                        if (DateTmpRS.CompareTo(DateTmp) < 0)
                            resultat = "DEPHDEPH";
                        else
                            resultat = MagicSign.MagicSign_8(strDtAdm); //Recalcul de l'ID de la date d'hospitalisation
                    else
                        resultat = "PERRPERR";
                }
            }
            catch
            {
                resultat = "PERRPERR";
            }
            finally
            {
                strDtAdm = null;
            }
            return resultat;
        }

        private void Supprimer_Doublons()
        {
            try
            {
                // First pass keeps the first row of each group of rows equal on sID,
                // DateNaissance, Sexe, sNumANO and sVariablesSTC. Grouping keeps the order of
                // first appearance.
                var listAH = from c in MoteurPublic.LstAHCurr
                             group c by new { c.sID, c.DateNaissance, c.Sexe, c.sNumANO, c.sVariablesSTC } into x

                             select x.First();

                List<ANO_HOSP> lstAHDistincts = listAH.ToList();
                // The old list is emptied before being replaced, so any reference still held to it
                // sees no rows.
                MoteurPublic.LstAHCurr.Clear();
                MoteurPublic.LstAHCurr = lstAHDistincts;

                // A remaining group with the same sID and sNumANO differs only in other fields. Its
                // rows are replaced by a copy of its first row; rows of the same sID with another
                // sNumANO stay for the check below.
                var lst = (from c in MoteurPublic.LstAHCurr
                           group c by new { c.sID, c.sNumANO } into x

                           where x.Count() > 1

                           select x.First());

                // Materialised before the loop because the query reads LstAHCurr, which the loop
                // modifies; enumerating a List while removing from it throws.
                List<ANO_HOSP> ListDblNumadmin = lst.ToList();
                foreach (ANO_HOSP curr in ListDblNumadmin)
                {

                    // Gathers every row of the group, the first one included, so all of them are
                    // removed before the single copy is appended.
                    var ListProbAH = MoteurPublic.LstAHCurr.FindAll(e => e.sID == curr.sID && e.sNumANO == curr.sNumANO);

                    var temp = Quatevia.Pmsi.Pivoine.DGF.Metier.Formats.ANO_HOSP.Copy(ListProbAH.First());

                    foreach (Quatevia.Pmsi.Pivoine.DGF.Metier.Formats.ANO_HOSP Ligne in ListProbAH)
                    {
                        for (int i = 0; i < MoteurPublic.LstAHCurr.Count; i++)
                            if (MoteurPublic.LstAHCurr[i].Equals(Ligne))
                                MoteurPublic.LstAHCurr.RemoveAt(i);
                    }

                    // The copy of the first row is appended at the end of the list, so the group's
                    // rows leave their original position.
                    MoteurPublic.LstAHCurr.Add(temp);
                }

                // After the pass above, an sID still occurring more than once has rows with
                // different sNumANO values.
                var ah = from c in MoteurPublic.LstAHCurr
                         group c by c.sID into x

                         where x.Count() > 1

                         select x.First().sID;

                List<string> lstDblNumAdminPatients = ah.ToList();

                // Every row of such an sID is logged as A002 with its sID and "3", then removed,
                // so none of them reaches the join with HOSP-PMSI.
                List<Quatevia.Pmsi.Pivoine.DGF.Metier.Formats.ANO_HOSP> lstAHProbDbls = MoteurPublic.LstAHCurr.FindAll(e => lstDblNumAdminPatients.Contains(e.sID));
                foreach (Quatevia.Pmsi.Pivoine.DGF.Metier.Formats.ANO_HOSP Ligne in lstAHProbDbls)
                {
                    MoteurPublic.LstErrAHCurr.Add(new ErrANO_HOSP(Ligne, "A002", "No administratif de séjour ayant plusieurs patients", Ligne.sID, "3"));
                    for (int i = 0; i < MoteurPublic.LstAHCurr.Count; i++)
                        if (MoteurPublic.LstAHCurr[i].Equals(Ligne))
                            MoteurPublic.LstAHCurr.RemoveAt(i);
                }

                // Exact duplicates on the pair of administrative number and stay number are
                // reduced to their first row. With (A1,S1), (A1,S1), (A2,S1), (A3,S2), three rows
                // remain.
                var listHP = from c in MoteurPublic.LstHPCurr
                             group c by new { c.NumIdentAdminSejour, c.NumSejour } into x
                             select x.First();

                List<HOSP_PMSI> lstHPDistincts = listHP.ToList();
                MoteurPublic.LstHPCurr.Clear();
                MoteurPublic.LstHPCurr = lstHPDistincts;

                // In that example, S1 still has two administrative numbers, so both of its rows
                // are logged as H002 and removed, leaving only (A3,S2).
                var hp = from c in MoteurPublic.LstHPCurr
                         group c by c.NumSejour into x

                         where x.Count() > 1

                         select x.First().NumSejour;

                List<string> ListDblNumsejour = hp.ToList();

                List<Quatevia.Pmsi.Pivoine.DGF.Metier.Formats.HOSP_PMSI> lstHPProbDbls = MoteurPublic.LstHPCurr.FindAll(e => ListDblNumsejour.Contains(e.NumSejour));
                foreach (Quatevia.Pmsi.Pivoine.DGF.Metier.Formats.HOSP_PMSI Ligne in lstHPProbDbls)
                {
                    MoteurPublic.LstErrHPCurr.Add(new ErrHOSP_PMSI(Ligne, "H002", "No de séjour possédant plusieurs No administratifs de séjour", Ligne.NumSejour, "3"));
                    for (int i = 0; i < MoteurPublic.LstHPCurr.Count; i++)
                        if (Quatevia.Pmsi.Pivoine.DGF.Metier.Formats.HOSP_PMSI.Equals(MoteurPublic.LstHPCurr[i], Ligne))
                            MoteurPublic.LstHPCurr.RemoveAt(i);
                }
            }
            catch (Exception e)
            {
                throw new Quatevia.PIVOINE.COMMON.PivoineException(e.Message, e, "Supprimer_Doublons");
            }
        }

        private void Creer_ANO_PMSI()
        {
            try
            {
                // Reset in place so that the join below starts from an empty list on every run.
                if (MoteurPublic.LstANO_PMSICurr != null)
                    MoteurPublic.LstANO_PMSICurr.Clear();
                else
                    MoteurPublic.LstANO_PMSICurr = new List<ANO_PMSI>();

                // Inner join on the administrative stay number. Each result takes the stay number
                // NumSejour as its sID, and the ANO-HOSP code gets a trailing '0'. The query is
                // deferred, so it is evaluated both for lstSejANOPMSI and again by AddRange.
                var JoinedLst = from anohosp in MoteurPublic.LstAHCurr join hosppmsi in MoteurPublic.LstHPCurr on anohosp.sID equals hosppmsi.NumIdentAdminSejour select new ANO_PMSI()
                {
                    sCodeRetChainage = anohosp.sCodeRetChainage + '0',
                    sNumANO = anohosp.sNumANO,
                    sFormatVH = anohosp.sFormatVH,
                    sID = hosppmsi.NumSejour,
                    sVariablesSTC = anohosp.sVariablesSTC,
                    Sexe = anohosp.Sexe,
                    DateNaissance = anohosp.DateNaissance,
                    DateHospitalisation = anohosp.DateHospitalisation,
                    RgBeneficiaire = anohosp.RgBeneficiaire,
                    RgNaissance = anohosp.RgNaissance
                };

                List<string> lstSejANOPMSI = JoinedLst.Select(e => e.sID).Distinct().ToList();

                //Signalement des numéros de séjour qui n'apparaissent pas dans les ANO-PMSI
                var lstHPCurr = MoteurPublic.LstHPCurr.FindAll(j => !lstSejANOPMSI.Contains(j.NumSejour));
                foreach (Quatevia.Pmsi.Pivoine.DGF.Metier.Formats.HOSP_PMSI ObjCurr in lstHPCurr)
                {
                    Quatevia.Pmsi.PivoineOQN.Metier.Formats.fmtRPS RsCurr = Quatevia.Pmsi.PivoineOQN.Metier.Moteur.ColListRPS.Find(g => g.NoSej.Trim() == ObjCurr.NumSejour);
                    if (RsCurr != null)
                    {
                        Quatevia.Pmsi.PivoineOQN.Metier.Moteur.ColListErrRPS.Add(new Quatevia.Pmsi.PivoineOQN.Metier.Formats.ERRRPS(RsCurr, "C001", "N° séjour sans ANO-HOSP associé", RsCurr.NoSej, "3"));
                    }
                }
                MoteurPublic.LstANO_PMSICurr.AddRange(JoinedLst);
            }
            catch (Exception e)
            {
                throw new Quatevia.PIVOINE.COMMON.PivoineException(e.Message, e, "Creer_ANO_PMSI");
            }
        }

        /// <summary>
        /// Accepts only 248-character lines whose characters 8 to 15 equal MagicSign_8 computed
        /// over everything from position 16. Any other length returns false without computing.
        /// </summary>
        public bool VerifCRCAnoHosp(string buf)
        {
            if (buf.Length == 248)
                return MagicSign.MagicSign_8(buf.Substring(16)) == buf.Substring(8, 8);
            else
                return false;
        }

        /// <summary>
        /// Each import runs only if its file exists. The chaining steps and the export run only
        /// when both exist, so with one file present only its import runs and no ANO file is
        /// written. ColListTRA and ColListRPS must already be loaded.
        /// </summary>
        public void CreerANO()
        {
            try
            {
                if (File.Exists(chaineHospPMSI_File))
                    Importer_HOSP_PMSI();
                if (File.Exists(AnoHosp_File))
                    Importer_ANO_HOSP();
                if ((File.Exists(AnoHosp_File)) && (File.Exists(chaineHospPMSI_File)))
                {
                    // Set before the remaining steps, so it stays true even if duplicate removal,
                    // the join or the export then throws.
                    Quatevia.Pmsi.Pivoine.DGF.Metier.MoteurPublic.BoolTraitementChainage = true;
                    Supprimer_Doublons();
                    Creer_ANO_PMSI();
                    ExporterANO();
                }
            }
            catch (Exception e)
            {
                throw new Quatevia.PIVOINE.COMMON.PivoineException(e.Message, e, "Creer_ANO");
            }
        }

        /// <summary>
        /// Same signature test as VerifCRCAnoHosp, over the 225-character layout.
        /// </summary>
        public bool VerifCRCAnoHosp2014(string buf)
        {
            if (buf.Length == 225)
                return MagicSign.MagicSign_8(buf.Substring(16)) == buf.Substring(8, 8);
            else
                return false;
        }

        /// <summary>
        /// Same order as CreerANO. Only the ANO-HOSP import and the export use their 2014 variants;
        /// the HOSP-PMSI import, duplicate removal and join are shared.
        /// </summary>
        public void CreerANO2014()
        {
            try
            {
                if (File.Exists(chaineHospPMSI_File))
                    Importer_HOSP_PMSI();
                if (File.Exists(AnoHosp_File))
                    Importer_ANO_HOSP_2014();
                if ((File.Exists(AnoHosp_File)) && (File.Exists(chaineHospPMSI_File)))
                {
                    Quatevia.Pmsi.Pivoine.DGF.Metier.MoteurPublic.BoolTraitementChainage = true;
                    Supprimer_Doublons();
                    Creer_ANO_PMSI();
                    ExporterANO2014();
                }
            }
            catch (Exception e)
            {
                throw new Quatevia.PIVOINE.COMMON.PivoineException(e.Message, e, "Creer_ANO2014");
            }
        }

        /// <summary>
        /// Same steps as ExporterANO, but the list is built by CreaLstANODef2014 and each line is
        /// written by EcritANO2014. Failures are still tagged ExporterANO.
        /// </summary>
        private void ExporterANO2014()
        {
            StreamWriter swResult = null;
            string SejCourant = null;
            Quatevia.Pmsi.Pivoine.DGF.Metier.Formats.HOSP_PMSI HPtmp = null;
            Quatevia.Pmsi.Pivoine.DGF.Metier.Formats.ANO_HOSP AHtmp = null;

            try
            {
                File.Delete(chaineResultFile);
                swResult = new StreamWriter(chaineResultFile, false, System.Text.Encoding.Default);
                //Méthode qui construit la liste des ANO (avec des infos provisoires)
                CreaLstANODef2014();

                // Same numeric ordering as ExporterANO; a non-numeric sequence makes int.Parse
                // throw and stops the export.
                foreach (ANO anoCourant in (MoteurPublic.LstANOCurr.OrderBy(e => int.Parse(e.sNumSeqSej))))
                {
                    SejCourant = Quatevia.Pmsi.PivoineOQN.Metier.Moteur.ColListTRA.Find(h => (h.NoSequence == anoCourant.sNumSeqSej)).RPSCorrespondance.NoSej;
                    // EcritANO2014 writes the records of the 2014 layout; the return-code analysis
                    // below is identical to ExporterANO.
                    swResult.WriteLine(anoCourant.EcritANO2014());
                    HPtmp = MoteurPublic.LstHPCurr.Find(g => g.NumSejour == SejCourant.Trim());
                    if (HPtmp != null)
                        AHtmp = MoteurPublic.LstAHCurr.Find(h => h.sID == HPtmp.NumIdentAdminSejour);

                    switch (anoCourant.sCodeRetChainage.Substring(0, 1))
                    {
                        case "1":
                            if (AHtmp != null)
                                MoteurPublic.LstErrAHCurr.Add(new ErrANO_HOSP(AHtmp, "CR_NSS_1", "No sécurité sociale non conforme au format", "N/A", "1", "Chaînage"));
                            break;
                        case "2":
                            if (AHtmp != null)
                                MoteurPublic.LstErrAHCurr.Add(new ErrANO_HOSP(AHtmp, "CR_NSS_2", "No sécurité sociale manquant(e) (13 fois le caratère X)", "N/A", "1", "Chaînage"));
                            break;
                        case "3":
                            if (AHtmp != null)
                                MoteurPublic.LstErrAHCurr.Add(new ErrANO_HOSP(AHtmp, "CR_NSS_3", "No sécurité sociale non conforme suite au contrôle de clé", "N/A", "1", "Chaînage"));
                            break;
                    }
                    switch (anoCourant.sCodeRetChainage.Substring(1, 1))
                    {
                        case "1":
                            if (AHtmp != null)
                                MoteurPublic.LstErrAHCurr.Add(new ErrANO_HOSP(AHtmp, "CR_DN_1", "Date de naissance non au format JJMMAAAA", AHtmp.DateNaissance, "1", "Chaînage"));
                            break;
                        case "2":
                            if (AHtmp != null)
                                MoteurPublic.LstErrAHCurr.Add(new ErrANO_HOSP(AHtmp, "CR_DN_2", "Date de naissance manquant (e)(8 fois le caratère X)", AHtmp.DateNaissance, "1", "Chaînage"));
                            break;
                    }
                    switch (anoCourant.sCodeRetChainage.Substring(2, 1))
                    {
                        case "1":
                            if (AHtmp != null)
                                MoteurPublic.LstErrAHCurr.Add(new ErrANO_HOSP(AHtmp, "CR_S_1", "Sexe : valeur non autorisée", AHtmp.Sexe, "1", "Chaînage"));
                            break;
                        case "2":
                            if (AHtmp != null)
                                MoteurPublic.LstErrAHCurr.Add(new ErrANO_HOSP(AHtmp, "CR_S_2", "Sexe manquant (e)(caratère X)", AHtmp.Sexe, "1", "Chaînage"));
                            break;
                    }
                    switch (anoCourant.sCodeRetChainage.Substring(3, 1))
                    {
                        case "1":
                            if (AHtmp != null)
                                MoteurPublic.LstErrAHCurr.Add(new ErrANO_HOSP(AHtmp, "CR_NAS_1", "No administratif de séjour manquant (vide)", AHtmp.sID, "1", "Chaînage"));
                            break;
                    }
                    // Position 6 is the delay digit, as in ExporterANO, so RPS errors CR_DR_1 and
                    // CR_DR_2 are raised from the same values.
                    switch (anoCourant.sCodeRetChainage.Substring(6, 1))
                    {
                        case "1":
                            Quatevia.Pmsi.PivoineOQN.Metier.Formats.fmtRPS fmtRPSTmp = Quatevia.Pmsi.PivoineOQN.Metier.Moteur.ColListRPS.Find(e => e.NoSej.Trim() == SejCourant.Trim());
                            Quatevia.Pmsi.PivoineOQN.Metier.Moteur.ColListErrRPS.Add(new Quatevia.Pmsi.PivoineOQN.Metier.Formats.ERRRPS(fmtRPSTmp, "CR_DR_1", "Date de référence non au format JJMMAAAA", fmtRPSTmp.DatEntSej, "1", "Chaînage"));
                            break;
                        case "2":
                            Quatevia.Pmsi.PivoineOQN.Metier.Formats.fmtRPS fmtRPSTmp2 = Quatevia.Pmsi.PivoineOQN.Metier.Moteur.ColListRPS.Find(e => e.NoSej.Trim() == SejCourant.Trim());
                            Quatevia.Pmsi.PivoineOQN.Metier.Moteur.ColListErrRPS.Add(new Quatevia.Pmsi.PivoineOQN.Metier.Formats.ERRRPS(fmtRPSTmp2, "CR_DR_2", "Date de référence antérieure à 1940", (fmtRPSTmp2.DatEntSej), "1", "Chaînage"));
                            break;
                    }
                }

                // Set only after the loop completes; an exception leaves FichierAno unchanged.
                MoteurPublic.FichierAno = chaineResultFile;
            }
            catch (Exception e)
            {
                throw new Quatevia.PIVOINE.COMMON.PivoineException(e.Message, e, "ExporterANO");
            }
            finally
            {
                if (swResult != null)
                    swResult.Close();
                swResult = null;
                HPtmp = null;
                AHtmp = null;
                SejCourant = null;
            }
        }

        /// <summary>
        /// Same construction as CreaLstANODef, with the ANO_V009 format string, "009" as the
        /// VIDHOSP format of placeholders and 165 blank characters for their sVariablesSTC.
        /// </summary>
        private void CreaLstANODef2014()
        {
            try
            {
                //Chaine de caractère qui representera le format du fichier ANO
                string sFmtANO = Quatevia.Pmsi.Pivoine.DGF.Metier.Formats.ANO_V009.sFmtANODef;

                if (MoteurPublic.LstANOCurr != null)
                    MoteurPublic.LstANOCurr.Clear();
                else
                    MoteurPublic.LstANOCurr = new List<Quatevia.Pmsi.Pivoine.DGF.Metier.Formats.ANO>();

                //Création d'une ColList des numéros de séjours concernant les séquences de séjour
                List<string> lstTraNoSej = Quatevia.Pmsi.PivoineOQN.Metier.Moteur.ColListTRA.Select(e => e.NoSequence).Distinct().ToList();
                List<Quatevia.Pmsi.PivoineOQN.Metier.Formats.TRA> lstTraCurr = new List<Quatevia.Pmsi.PivoineOQN.Metier.Formats.TRA>();
                string CalculDelai = string.Empty;

                foreach (string Curr in lstTraNoSej)
                    lstTraCurr.Add(Quatevia.Pmsi.PivoineOQN.Metier.Moteur.ColListTRA.Find(h => (h.NoSequence.Trim() == Curr.Trim())));

                // Same inner join as CreaLstANODef: trimmed RPS stay number of each TRA against
                // the stay number held in ANO_PMSI.sID.
                MoteurPublic.LstANOCurr.AddRange((from anopmsi in MoteurPublic.LstANO_PMSICurr join tra in lstTraCurr on anopmsi.sID equals tra.RPSCorrespondance.NoSej.Trim() select new Quatevia.Pmsi.Pivoine.DGF.Metier.Formats.ANO()
                {
                    sFINESSJur = chaineFINESS_EJ.PadRight(9),
                    sFINESSGeo = chaineFINESS_GEO.PadRight(9),
                    sFormatANO = sFmtANO,
                    sFormatVIDHOSP = anopmsi.sFormatVH,
                    sMoisAnneeEntSej = tra.RPSCorrespondance.DatEntSej.Substring(2, 6),
                    sNumANO = anopmsi.sNumANO,
                    sNumDelai = (CalculDelai = CalcIDSejCR(anopmsi.sNumANO, tra.RPSCorrespondance.dtEntSej)).Substring(0, 5),
                    sCodeRetChainage = anopmsi.sCodeRetChainage + '0' + CalculDelai.Substring(5, 1),
                    sCodeRetChainageCoherenceDateNaissance = tra.RPSCorrespondance.DatNaiss == anopmsi.DateNaissance ? "0" : "1",
                    sCodeRetChainageCoherenceSexe = tra.RPSCorrespondance.Sexe == anopmsi.Sexe ? "0" : "1",
                    sNumSeqSej = tra.NoSequence,
                    sDateEnt = tra.RPSCorrespondance.DatEntSej,
                    sDateSor = tra.RPSCorrespondance.DatSor,
                    sVariablesSTC = anopmsi.sVariablesSTC,
                    sIah = CalculerIah(anopmsi, tra.RPSCorrespondance, CalculDelai.Substring(5, 1)),
                    sNumDelaiHospit = CalcIDSejCR(anopmsi.sNumANO, ConvertirDateHospitalisation(anopmsi.DateHospitalisation)),
                    RgNaissance = anopmsi.RgNaissance,
                    RgBeneficiaire = anopmsi.RgBeneficiaire
                }));

                // Counters are computed as in CreaLstANODef and overwrite the same MoteurPublic
                // fields.
                MoteurPublic.EntierAnoChaines = MoteurPublic.LstANOCurr.Count();
                MoteurPublic.EntierNbNumAnoDistinctssXX = MoteurPublic.LstANOCurr.Select(e => e.sNumANO + e.RgBeneficiaire + e.RgNaissance).Distinct().Count();
                MoteurPublic.EntierNbSejAvPatientsTt_TsCROK = MoteurPublic.LstANOCurr.FindAll(e => e.sCodeRetChainage.StartsWith("0000")).Select(e => e.sNumANO + e.RgNaissance + e.RgBeneficiaire).Count();
                MoteurPublic.EntierNbPatientsTt_TsCROK = (MoteurPublic.LstANOCurr.FindAll(e => e.sCodeRetChainage.StartsWith("0000"))).Select(e => e.sNumANO + e.RgNaissance + e.RgBeneficiaire).Distinct().Count();

                List<string> lDblNumeroSequence = MoteurPublic.LstANOCurr.Select(e => e.sNumSeqSej).Distinct().ToList();
                if (lDblNumeroSequence.Count > 0)
                    MoteurPublic.EntierNbNumAnoDistincts = MoteurPublic.EntierNbNumAnoDistinctssXX + 1;
                else
                    MoteurPublic.EntierNbNumAnoDistincts = MoteurPublic.EntierNbNumAnoDistinctssXX;

                // Placeholders differ from the 248-character variant only in the format string,
                // the "009" value and the 165-character blank block.
                foreach (Quatevia.Pmsi.PivoineOQN.Metier.Formats.TRA TraCurr in lstTraCurr)
                {
                    if (!lDblNumeroSequence.Contains(TraCurr.NoSequence))
                    {
                        MoteurPublic.LstANOCurr.Add(new Quatevia.Pmsi.Pivoine.DGF.Metier.Formats.ANO()
                        {
                            sFINESSJur = chaineFINESS_EJ.PadRight(9),
                            sFINESSGeo = chaineFINESS_GEO.PadRight(9),
                            sFormatANO = sFmtANO,
                            sFormatVIDHOSP = "009",
                            sMoisAnneeEntSej = TraCurr.RPSCorrespondance.DatEntSej.PadLeft(8, ' ').Substring(2, 6),
                            sNumANO = string.Empty.PadLeft(17, 'X'),
                            sNumDelai = (CalculDelai = CalcIDSejCR(string.Empty.PadLeft(17, 'X'), TraCurr.RPSCorrespondance.dtEntSej)).Substring(0, 5),
                            sCodeRetChainage = "999922" + CalculDelai.Substring(5, 1),
                            sCodeRetChainageCoherenceDateNaissance = "1",
                            sCodeRetChainageCoherenceSexe = "1",
                            sNumSeqSej = TraCurr.NoSequence,
                            sDateEnt = TraCurr.RPSCorrespondance.DatEntSej,
                            sDateSor = TraCurr.RPSCorrespondance.DatSor,
                            sVariablesSTC = string.Empty.PadLeft(165, ' '),
                            sIah = string.Empty.PadLeft(8),
                            sNumDelaiHospit = string.Empty.PadLeft(6),
                            RgNaissance = string.Empty.PadLeft(1),
                            RgBeneficiaire = string.Empty.PadLeft(3)
                        });

                        Quatevia.Pmsi.PivoineOQN.Metier.Formats.fmtRPS SejCur = Quatevia.Pmsi.PivoineOQN.Metier.Moteur.ColListRPS.Find(e => (e.NoSej.Trim() == TraCurr.RPSCorrespondance.NoSej.Trim()));
                        // A C002 error is logged on the RPS stay for each sequence left without
                        // linkage, and the stay is marked as erroneous.
                        Quatevia.Pmsi.PivoineOQN.Metier.Moteur.ColListErrRPS.Add(new Quatevia.Pmsi.PivoineOQN.Metier.Formats.ERRRPS(SejCur, "C002", "N° de séjour sans HOSP-PMSI associé", SejCur.NoSej, "3"));
                        SejCur.ErreurRPS = true;
                    }
                    // Ends equal to the final list size when lstTraCurr is not empty.
                    MoteurPublic.EntierNbAnoExp = MoteurPublic.LstANOCurr.Count;
                }
            }
            catch (Exception e)
            {
                // Rethrown as a plain Exception with the same prefix as CreaLstANODef;
                // ExporterANO2014 then wraps it as PivoineException.
                throw new Exception("CHAINAGE CreaLstANODef" + Environment.NewLine + e.Message, e);
            }
        }
    }
}
