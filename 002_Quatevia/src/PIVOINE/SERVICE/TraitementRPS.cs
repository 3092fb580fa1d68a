/*
 * Takes an RPS file and its companion files (ANO-HOSP, HOSP-PMSI) through the processing chain.
 * The steps are a preliminary control, format checking, anonymisation with an STA export, three
 * cross-checks against administrative data, and chaining into an ANO result file. The file paths
 * and period settings are set through properties on an instance, and the work itself runs on
 * static shared state: Moteur.ColListRPS, Moteur.ColListErrRPS and the MoteurPublic lists and
 * counters. Every check appends to Moteur.ColListErrRPS rather than returning results. Chainer_RPS
 * calls Trim on the HOSP-PMSI path, so FichierHospPmsi must be set (an empty string is allowed)
 * before it runs. Most failures are rethrown with the method name prefixed to the message.
 */
using System;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UtilPOP;
using Quatevia.PIVOINE.COMMON;
using Quatevia.Pmsi.Pivoine.DGF.Metier;
using Quatevia.Pmsi.Pivoine.DGF.Metier.Formats;
using Quatevia.Pmsi.PivoineOQN.Metier;
using Quatevia.Pmsi.PivoineOQN.Metier.Formats;

namespace Quatevia.PIVOINE.SERVICE
{
    public class TraitementRPS
    {
        /// <summary>
        /// Path of the input RPS file. It is read by Creer_HOSP_PMSI, and the chaining methods test
        /// whether it exists before generating a HOSP-PMSI file from it.
        /// </summary>
        private string m_FichierRPS;
        private string m_FichierAnoHosp;
        /// <summary>
        /// Either the caller-supplied HOSP-PMSI path or the workspace file generated by
        /// Creer_HOSP_PMSI or Creer_HP_vide, which overwrite it.
        /// </summary>
        private string m_FichierHospPmsi;

        public string FichierRPS
        {
            set { this.m_FichierRPS = value; }
        }

        public string FichierAnoHosp
        {
            get { return this.m_FichierAnoHosp; }
            set { this.m_FichierAnoHosp = value; }
        }

        public string FichierHospPmsi
        {
            get { return this.m_FichierHospPmsi; }
            set { this.m_FichierHospPmsi = value; }
        }

        private int m_Annee;
        public int Annee
        {
            set { this.m_Annee = value; }
        }

        /// <summary>
        /// Passed to Utils.CalcNoTrimestre by both chaining methods.
        /// </summary>
        private int m_IndexCombo;
        public int IndexCombo
        {
            set { this.m_IndexCombo = value; }
        }

        /// <summary>
        /// Filled by Tt_Preli_RPS and mirrored into MoteurPublic, which holds the same two counts.
        /// </summary>
        private int m_NB_RPS_ERRFORMAT;
        public int NB_RPS_ERRFORMAT
        {
            get { return this.m_NB_RPS_ERRFORMAT; }
        }

        private int m_NB_RPS_HORSPERIODE;
        public int NB_RPS_HORSPERIODE
        {
            get { return this.m_NB_RPS_HORSPERIODE; }
        }

        public TraitementRPS()
        {
            this.m_NB_RPS_ERRFORMAT = 0;
            this.m_NB_RPS_HORSPERIODE = 0;
        }

        /// <summary>
        /// Runs the preliminary RPS control and splits the resulting error list into two counts.
        /// Errors with code "B005" count as out of period and all others count as format errors;
        /// for example, 10 errors of which 3 are B005 give 3 out of period and 7 format errors. If
        /// the control returns false, the thrown Exception is caught by this same method's handler
        /// and rewrapped as a PivoineException tagged "Tt_Preli_RPS".
        /// </summary>
        public void Tt_Preli_RPS()
        {
            try
            {
                if (CtlPrelRps.TtPrelRPS())
                {
                    List<ERRRPS> liste = Moteur.ColListErrRPS;

                    // Exact, case-sensitive match on the error code.
                    int nbRpsHorsPeriode = liste.Where(e => e.ErrCod == "B005").Count();

                    MoteurPublic.NB_RPS_HORSPERIODE = this.m_NB_RPS_HORSPERIODE = nbRpsHorsPeriode;
                    MoteurPublic.NB_RPS_ERRFORMAT = this.m_NB_RPS_ERRFORMAT = Moteur.ColListErrRPS.Count - nbRpsHorsPeriode;
                }
                else
                {
                    throw new Exception("Arrêt du traitement, veuillez corriger votre fichier");
                }
            }
            catch (Exception ex)
            {
                throw new PivoineException(ex.Message, ex, "Tt_Preli_RPS");
            }
        }

        /// <summary>
        /// Builds a HOSP-PMSI file in the workspace from the RPS file. Each line of at least 77
        /// characters yields one output line made of its 20 characters at offset 57 written twice,
        /// so every output line is 40 characters long. Shorter lines are skipped without error. An
        /// existing output file is deleted first, and the stored path is updated only once the
        /// whole file has been written.
        /// </summary>
        public void Creer_HOSP_PMSI()
        {
            string ligne = string.Empty;
            StreamReader textFileReader = null;
            StreamWriter textFileWriter = null;
            try
            {
                string localfic = Rep.Wks + Cst.Fichiers.hospPmsiAutogen;
                File.Delete(localfic);
                textFileReader = new StreamReader(this.m_FichierRPS, Encoding.Default);
                textFileWriter = new StreamWriter(localfic, false, Encoding.Default);
                while ((ligne = textFileReader.ReadLine()) != null)
                {
                    // 57 + 20 = 77, the minimum length for which Substring(57, 20) cannot throw.
                    if (ligne.Length >= 77)
                        textFileWriter.WriteLine("{0}{1}", ligne.Substring(57, 20), ligne.Substring(57, 20));
                }
                this.m_FichierHospPmsi = localfic;
            }
            catch (Exception ex)
            {
                // Only the message is kept; the caught exception is not attached as inner
                // exception.
                throw new Exception("Creer_HOSP_PMSI" + Environment.NewLine + ex.Message);
            }
            finally
            {
                if (textFileReader != null) textFileReader.Close();
                if (textFileWriter != null) textFileWriter.Close();
            }
        }

        /// <summary>
        /// Writes a HOSP-PMSI file of a single line of 40 zeros, the same 40-character width as the
        /// lines Creer_HOSP_PMSI produces, and makes it the current HOSP-PMSI path.
        /// </summary>
        public void Creer_HP_vide()
        {
            StreamWriter textFileWriter = null;
            try
            {
                string localfic = Rep.Wks + Cst.Fichiers.hospPmsiAutogen;
                File.Delete(localfic);
                textFileWriter = new StreamWriter(localfic, false, Encoding.Default);
                textFileWriter.WriteLine(string.Empty.PadLeft(40, '0'));
                this.m_FichierHospPmsi = localfic;
            }
            catch (Exception ex)
            {
                throw new Exception("Creer_HP_vide" + Environment.NewLine + ex.Message);
            }
            finally
            {
                if (textFileWriter != null) textFileWriter.Close();
            }
        }

        /// <summary>
        /// Verifies the RPS format, makes sure the workspace directory exists, anonymises, then
        /// derives the STA file. CreateSTAfromRPSA reads FicAppli.Export.ficRPSA, so it is called
        /// after AnonymisationRPS.Anonymiser.
        /// </summary>
        public void Anonymiser_RPS()
        {
            try
            {
                PivoineManager.trace("debut verif format");

                // VERIF FORMAT
                CtlFormatRPS.VerifFormat();
                
                PivoineManager.trace("fin verif format");

                string RepWrk = Rep.Wks;
                if (!Directory.Exists(RepWrk)) Directory.CreateDirectory(RepWrk);

                PivoineManager.trace("debut anonymiser");

                AnonymisationRPS.Anonymiser();

                PivoineManager.trace("fin anonymiser");
                PivoineManager.trace("debut sta");

                // Create export STA File
                CreateSTAfromRPSA();

                PivoineManager.trace("fin sta");
            }
            catch (Exception ex)
            {
                // The caught exception's message is folded into the text, but only its
                // InnerException is passed on as inner exception.
                throw new Exception("Anonymiser_RPS" + Environment.NewLine + ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Same steps and same error prefix as Anonymiser_RPS.
        /// </summary>
        public void Anonymiser_RPS2014()
        {
            try
            {
                PivoineManager.trace("debut verif format");

                // VERIF FORMAT
                CtlFormatRPS.VerifFormat();

                PivoineManager.trace("fin verif format");

                string RepWrk = Rep.Wks;
                if (!Directory.Exists(RepWrk)) Directory.CreateDirectory(RepWrk);

                PivoineManager.trace("debut anonymiser");

                AnonymisationRPS.Anonymiser();

                PivoineManager.trace("fin anonymiser");
                PivoineManager.trace("debut sta");

                // Create export STA File
                CreateSTAfromRPSA();

                PivoineManager.trace("fin sta");
            }
            catch (Exception ex)
            {
                throw new Exception("Anonymiser_RPS" + Environment.NewLine + ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Runs the three cross-checks in order, each appending to Moteur.ColListErrRPS. An
        /// exception in one stops the ones after it, and errors already added stay in the list.
        /// </summary>
        public void TestsComp()
        {
            try
            {
                Test115();
                Test116();
                Test117();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Cross-checks patient identity between RPS stays and ANO-HOSP. Each RPS stay is joined to
        /// HOSP-PMSI by stay number and then to ANO-HOSP by administrative number matched against
        /// sID, which is not trimmed. The anonymous number is the concatenation sNumANO +
        /// RgBeneficiaire + RgNaissance. Stays with no match in either list drop out silently.
        /// </summary>
        private void Test115()
        {
            List<InfosRPS> listeInfosFluxRPS = null;
            try
            {
                // The stay number is trimmed on both sides, as in tests 116 and 117, so padding
                // does not make the three tests match different stays.
                listeInfosFluxRPS = Moteur.ColListRPS
                    .Join(MoteurPublic.LstHPCurr, e => e.NoSej.Trim(), g => g.NumSejour.Trim(), (e, g) => new { e.Ipp, g.NumSejour, NumAdministratifSejour = g.NumIdentAdminSejour })
                    .Join(MoteurPublic.LstAHCurr, y => y.NumAdministratifSejour.Trim(), p => p.sID, (x, h) => new InfosRPS { NumSejour = x.NumSejour.Trim(), Ipp = x.Ipp.Trim(), NumAno = h.sNumANO + h.RgBeneficiaire + h.RgNaissance })
                    .ToList();

                // IPPs linked to more than one distinct anonymous number. For example, IPP A seen
                // with X on one stay and Y on another gives the distinct pairs (A,X) and (A,Y), a
                // count of 2, so A is selected.
                var ligne115 = listeInfosFluxRPS
                    .GroupBy(e => new { e.Ipp, e.NumAno })
                    .Select(e => e.Key)
                    .GroupBy(e => e.Ipp)
                    .Select(e => new { g = e, nb = e.Count() })
                    .Where(e => e.nb > 1)
                    .Select(e => e.g.Key);

                var listeIppMultiples = listeInfosFluxRPS
                    .Join(ligne115, e => e.Ipp, ig => ig, (e, ig) => e)
                    .ToList();

                // Emits one 115.1 error per anonymous number among the flagged IPPs, attached to
                // the first matching RPS in join order. IPP A above therefore produces two errors,
                // one for X and one for Y.
                var liste115ano = Moteur.ColListRPS
                    .Join(listeIppMultiples, e => e.NoSej.Trim(), g => g.NumSejour, (e, g) => new { g.NumAno, r = e })
                    .GroupBy(e => e.NumAno)
                    .Select(e => e.FirstOrDefault());
                foreach (var ligne in liste115ano)
                {
                    Moteur.ColListErrRPS.Add(new ERRRPS("RPS/ANO-HOSP", ligne.r, "115.1", "IPP associé à plusieurs patients (n°anonyme dans le ANO-HOSP) ", ligne.r.Ipp + " | " + ligne.NumAno, "1"));
                }

                // Reverse check: anonymous numbers linked to more than one distinct IPP.
                var ligne115b = listeInfosFluxRPS
                    .GroupBy(e => new { e.NumAno, e.Ipp })
                    .Select(e => e.Key)
                    .GroupBy(e => e.NumAno)
                    .Select(e => new { g = e, nb = e.Count() })
                    .Where(e => e.nb > 1)
                    .Select(e => e.g.Key);

                var listeAnoMultiples = listeInfosFluxRPS
                    .Join(ligne115b, e => e.NumAno, ig => ig, (e, ig) => e)
                    .ToList();

                // Deduplicates by the RPS stay number, untrimmed, so each flagged stay gets one
                // 115.2 error even if it joins several rows.
                var liste115rss = Moteur.ColListRPS
                    .Join(listeAnoMultiples, t => t.NoSej.Trim(), p => p.NumSejour, (t, p) => new { p.NumAno, r = t })
                    .GroupBy(e => e.r.NoSej)
                    .Select(e => e.FirstOrDefault());
                foreach (var ligne in liste115rss)
                {
                    Moteur.ColListErrRPS.Add(new ERRRPS("RPS/ANO-HOSP", ligne.r, "115.2", "Patient (n°anonyme dans le ANO-HOSP) associé à plusieurs IPP", ligne.NumAno + " | " + ligne.r.Ipp, "1"));
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Test115()" + Environment.NewLine + ex.Message, ex.InnerException);
            }
            finally
            {
                // Runs on success and failure: each built item has its three identifiers set to
                // null before the list reference is dropped.
                if (listeInfosFluxRPS != null)
                {
                    foreach (var item in listeInfosFluxRPS)
                    {
                        item.Ipp = null;
                        item.NumAno = null;
                        item.NumSejour = null;
                    }
                    listeInfosFluxRPS = null;
                }
            }
        }

        /// <summary>
        /// Flags stays whose RPS birth date differs from the ANO-HOSP DateNaissance after the same
        /// two joins as Test115. The comparison uses the != operator of the field types. A stay
        /// joining several ANO-HOSP rows is reported once, with the values of the first mismatching
        /// row.
        /// </summary>
        private void Test116()
        {
            try
            {
                var listDat116 = Moteur.ColListRPS
                        .Join(MoteurPublic.LstHPCurr, e => e.NoSej.Trim(), g => g.NumSejour.Trim(), (e, g) => new { RPS = e, NumaAdmin = g.NumIdentAdminSejour.Trim() })
                        .Join(MoteurPublic.LstAHCurr, y => y.NumaAdmin, p => p.sID, (x, h) => new { rpsCurr = x, ahCurr = h })
                        .Where(e => e.rpsCurr.RPS.DatNaiss != e.ahCurr.DateNaissance)
                        .Select(e => new { RPS = e.rpsCurr.RPS, ahCurr = e.ahCurr });

                List<string> lstNoSej116 = new List<string>();
                foreach (var item in listDat116)
                {
                    if (!lstNoSej116.Contains(item.RPS.NoSej))
                    {
                        Moteur.ColListErrRPS.Add(new ERRRPS("RPS/ANO-HOSP", item.RPS, "116.0", "Date de naissance incohérente entre données de séjours (RPS) et données administratives (ANO-HOSP)", "RPS: " + item.RPS.DatNaiss + " | ANO-HOSP: " + item.ahCurr.DateNaissance, "1"));
                        lstNoSej116.Add(item.RPS.NoSej);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("test116()" + Environment.NewLine + ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Same pattern as Test116, comparing RPS Sexe with ANO-HOSP Sexe and emitting code 117.0
        /// once per stay number.
        /// </summary>
        private void Test117()
        {
            try
            {
                var listSex117 = Moteur.ColListRPS
                        .Join(MoteurPublic.LstHPCurr, e => e.NoSej.Trim(), g => g.NumSejour.Trim(), (e, g) => new { RPS = e, NumaAdmin = g.NumIdentAdminSejour.Trim() })
                        .Join(MoteurPublic.LstAHCurr, y => y.NumaAdmin, p => p.sID, (x, h) => new { rpsCurr = x, ahCurr = h })
                        .Where(e => e.rpsCurr.RPS.Sexe != e.ahCurr.Sexe)
                        .Select(e => new { RPS = e.rpsCurr.RPS, ahCurr = e.ahCurr });

                List<string> lstNoSej117 = new List<string>();
                foreach (var item in listSex117)
                {
                    if (!lstNoSej117.Contains(item.RPS.NoSej))
                    {
                        Moteur.ColListErrRPS.Add(new ERRRPS("RPS/ANO-HOSP", item.RPS, "117.0", "Sexe incohérent entre données de séjours (RPS) et données administratives (ANO-HOSP)", "RPS: " + item.RPS.Sexe + " | ANO-HOSP: " + item.ahCurr.Sexe, "1"));
                        lstNoSej117.Add(item.RPS.NoSej);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("test117()" + Environment.NewLine + ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Turns each line of the anonymised RPSA file into one STA line of 51 characters. The line
        /// is made of characters 0–8, six characters at 59, three at 76, the literal "FGABS", the
        /// first 20 characters of the hash of the first 118 characters, and the first 8 characters
        /// of the hash of "FGABS" followed by that full first hash. The output file is overwritten.
        /// </summary>
        private void CreateSTAfromRPSA()
        {
            StreamWriter textFileWriter = null;
            StreamReader textFileReader = null;
            string ligne = null;
            string lClair = string.Empty;
            string lignClair = string.Empty;
            string lC1 = string.Empty;
            try
            {
                textFileReader = new StreamReader(FicAppli.Export.ficRPSA, Encoding.Default);
                textFileWriter = new StreamWriter(FicAppli.Export.ficSTA, false, Encoding.Default);

                while ((lClair = textFileReader.ReadLine()) != null)
                {
                    ligne = lClair.Substring(0, 9);
                    ligne += lClair.Substring(59,6).PadLeft(6,'0');
                    ligne += lClair.Substring(76, 3).PadLeft(3, '0');
                    ligne += "FGABS";
                    // Any input line shorter than 118 characters makes Substring throw, which
                    // aborts the whole file through the PivoineException below.
                    lignClair = lClair.Substring(0, 118);
                    lC1 = ControlIntegrite.CalculHashBuf(Encoding.Default.GetBytes(lignClair));
                    // Relies on CalculHashBuf returning at least 20 characters.
                    ligne += lC1.Substring(0, 20);
                    ligne += ControlIntegrite.CalculHashBuf(Encoding.Default.GetBytes("FGABS" + lC1)).Substring(0, 8);

                    textFileWriter.WriteLine(ligne);
                }
            }
            catch (Exception ex)
            {
                throw new PivoineException(ex.Message, ex, "Création du fichier STA");
            }
            finally
            {
                if (textFileWriter != null) textFileWriter.Close();
                if (textFileReader != null) textFileReader.Close();
            }
        }

        /// <summary>
        /// Ensures a HOSP-PMSI file is available and then has ChainagePsy build the ANO file into
        /// chainage.ano.txt in the workspace. If no HOSP-PMSI path was given and the RPS file
        /// exists, one is generated from the RPS; otherwise the given path is passed to
        /// MoteurPublic.FichierHospPmsi. A null path makes Trim throw, which surfaces as a
        /// "Chainer_RPS" exception.
        /// </summary>
        public void Chainer_RPS()
        {
            try
            {
                // When the path is empty and the RPS file is missing, the else branch runs and
                // publishes the empty path.
                if (this.m_FichierHospPmsi.Trim() == string.Empty && File.Exists(this.m_FichierRPS))
                {
                    Creer_HOSP_PMSI();
                    // Stores the same path that Creer_HOSP_PMSI has already stored.
                    this.m_FichierHospPmsi = Rep.Wks + Cst.Fichiers.hospPmsiAutogen;
                }
                else
                {
                    MoteurPublic.FichierHospPmsi = this.m_FichierHospPmsi;
                }

                #region Creation ANO

                // Every ChainagePsy input is set before CreerANO is called, including the
                // HOSP-PMSI path resolved above.
                ChainagePsy cps = new ChainagePsy();
                int noTrimestre;
                Utils.CalcNoTrimestre(out noTrimestre, m_IndexCombo);
                cps.chaineFINESS_EJ = MoteurPublic.ChaineNoFiness;
                cps.chaineFINESS_GEO = MoteurPublic.ChaineNoFinessGeo;
                cps.chaineResultFile = Rep.Wks + "chainage.ano.txt";
                cps.AnoHosp_File = m_FichierAnoHosp;
                cps.chaineHospPMSI_File = this.m_FichierHospPmsi;
                
                PivoineManager.trace("debut création ano");
                cps.CreerANO();
                PivoineManager.trace("fin création ano");

                #endregion
            }
            catch (Exception ex)
            {
                throw new Exception("Chainer_RPS" + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// Identical to Chainer_RPS, including the "Chainer_RPS" error prefix, except that it calls
        /// CreerANO2014.
        /// </summary>
        public void Chainer_RPS2014()
        {
            try
            {
                if (this.m_FichierHospPmsi.Trim() == string.Empty && File.Exists(this.m_FichierRPS))
                {
                    Creer_HOSP_PMSI();
                    this.m_FichierHospPmsi = Rep.Wks + Cst.Fichiers.hospPmsiAutogen;
                }
                else
                {
                    MoteurPublic.FichierHospPmsi = this.m_FichierHospPmsi;
                }

                #region Creation ANO

                ChainagePsy cps = new ChainagePsy();
                int noTrimestre;
                Utils.CalcNoTrimestre(out noTrimestre, m_IndexCombo);
                cps.chaineFINESS_EJ = MoteurPublic.ChaineNoFiness;
                cps.chaineFINESS_GEO = MoteurPublic.ChaineNoFinessGeo;
                cps.chaineResultFile = Rep.Wks + "chainage.ano.txt";
                cps.AnoHosp_File = m_FichierAnoHosp;
                cps.chaineHospPMSI_File = this.m_FichierHospPmsi;

                PivoineManager.trace("debut création ano");
                cps.CreerANO2014();
                PivoineManager.trace("fin création ano");

                #endregion
            }
            catch (Exception ex)
            {
                throw new Exception("Chainer_RPS" + Environment.NewLine + ex.Message);
            }
        }
    }
}
