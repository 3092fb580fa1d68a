/*
 * Builds the window in code and wires its two buttons through Executer, which shows any exception
 * as an error box. At start it fills the year and period lists from UtilEPop.config and sets up
 * the folders with Demarrer. When that succeeds, it reloads the parameters of the previous run and
 * shows the signatures. Traiter saves the parameters, runs the engine steps on the RPS and RPA
 * files, and writes the error CSV and the HTML report. Exporter then relies on the state that
 * Traiter left in MoteurPublic and Moteur.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Quatevia.Pmsi.Pivoine.DGF.Metier;
using Quatevia.Pmsi.Pivoine.DGF.Metier.Versionnalisation;
using Quatevia.Pmsi.PivoineOQN.Metier;
using Quatevia.PIVOINE.SERVICE;

namespace Quatevia.PIVOINE
{
    /// <summary>
    /// The main window: the facility, the year and period, the four input files and the export
    /// folder; Traiter checks, anonymises and chains the files, Exporter saves the run and writes
    /// the export.
    /// </summary>
    public class FormPivoine : Form
    {
        /// <summary>
        /// The eight input controls are laid out in the order of the libelles array in the
        /// constructor. Both arrays must stay aligned index by index.
        /// </summary>
        private readonly TextBox txtFiness = new TextBox();
        private readonly ComboBox cbxAnnee = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox cbxPeriode = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox txtRPS = new TextBox();
        private readonly TextBox txtRPA = new TextBox();
        private readonly TextBox txtAnoHosp = new TextBox();
        private readonly TextBox txtHospPmsi = new TextBox();
        private readonly TextBox txtExport = new TextBox();
        private readonly Label lblResultat = new Label();

        public FormPivoine()
        {
            Text = "PIVOINE " + Application.ProductVersion;
            ClientSize = new System.Drawing.Size(560, 420);
            // Each label and its control share row i. With 32 pixels per row, the eighth row, the
            // export folder, sits at y = 10 + 7 × 32 = 234, above the buttons at 270.
            string[] libelles = { "FINESS", "Année", "Période", "Fichier RPS", "Fichier RPA", "Fichier ANO-HOSP", "Fichier HOSP-PMSI", "Dossier d'export" };
            Control[] controles = { txtFiness, cbxAnnee, cbxPeriode, txtRPS, txtRPA, txtAnoHosp, txtHospPmsi, txtExport };
            for (int i = 0; i < controles.Length; i++)
            {
                Label label = new Label { Text = libelles[i] };
                label.SetBounds(10, 12 + i * 32, 140, 24);
                controles[i].SetBounds(150, 10 + i * 32, 400, 24);
                Controls.Add(label);
                Controls.Add(controles[i]);
            }
            Button btnTraiter = new Button { Text = "Traiter" };
            btnTraiter.SetBounds(150, 270, 120, 28);
            // Text is trimmed before use. The combo boxes themselves are passed because Traiter
            // reads their Text and SelectedIndex and hands them to MoteurPublic.Initialiser.
            btnTraiter.Click += (s, e) => Executer(() => lblResultat.Text = Traiter(txtFiness.Text.Trim(), cbxAnnee, cbxPeriode, txtRPS.Text.Trim(), txtRPA.Text.Trim(), txtAnoHosp.Text.Trim(), txtHospPmsi.Text.Trim()));
            Button btnExporter = new Button { Text = "Exporter" };
            btnExporter.SetBounds(290, 270, 120, 28);
            btnExporter.Click += (s, e) => Executer(() =>
            {
                if (Exporter(txtExport.Text.Trim()))
                    lblResultat.Text = "Export écrit dans " + txtExport.Text.Trim();
            });
            lblResultat.SetBounds(10, 310, 540, 100);
            Controls.Add(btnTraiter);
            Controls.Add(btnExporter);
            Controls.Add(lblResultat);

            string demarrage = Application.StartupPath;
            // This runs in the constructor, outside Executer. A missing or unreadable config file
            // therefore propagates out of new FormPivoine() instead of showing an error box.
            UtileConfig parametres = new UtileConfig(File.ReadAllText(Path.Combine(demarrage, "UtilEPop.config")));
            cbxAnnee.Items.AddRange(parametres.GetGroupeValeur(UtileConfig.ComboAnnee));
            cbxPeriode.Items.AddRange(parametres.GetGroupeValeur(UtileConfig.ComboMois));
            // By default the last year and the first period are selected. The period list must
            // hold at least one value, since index 0 is selected.
            cbxAnnee.SelectedIndex = cbxAnnee.Items.Count - 1;
            cbxPeriode.SelectedIndex = 0;
            // REP_TRAVAIL is combined with the startup folder, so a rooted setting replaces it. If
            // Demarrer fails, the form opens without the saved parameters and without the
            // signature text.
            if (!Demarrer(demarrage, Path.Combine(demarrage, ConfigurationManager.AppSettings["REP_TRAVAIL"])))
                return;

            // Parameters of the previous run.
            txtFiness.Text = Utils.LireFINESS().Trim();
            txtRPS.Text = Utils.LireRPS();
            txtRPA.Text = Utils.LireRPA();
            txtAnoHosp.Text = Utils.LireANOHOSP();
            txtHospPmsi.Text = Utils.LireHOSPPMSI();
            // A saved year is selected only if the list still offers it; otherwise the last year
            // stays selected.
            if (cbxAnnee.Items.Contains(Utils.LireANNEE()))
                cbxAnnee.SelectedItem = Utils.LireANNEE();
            int trimestre;
            // The saved quarter is 1-based. For example, "3" selects index 2, while a non-numeric
            // or out-of-range value leaves the first period selected.
            if (int.TryParse(Utils.LireTRIMESTRE(), out trimestre) && trimestre >= 1 && trimestre <= cbxPeriode.Items.Count)
                cbxPeriode.SelectedIndex = trimestre - 1;
            lblResultat.Text = "Signature de l'application : " + MoteurPublic.ChaineSignatureVersion + Environment.NewLine
                + "Signature du référentiel FINESS : " + SignatureApplication.CalcCtlFINESS_ref();
        }

        /// <summary>
        /// The form stays open after a failure. This includes the validation exceptions thrown by
        /// Traiter and Exporter, whose messages the user sees.
        /// </summary>
        private static void Executer(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PIVOINE", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Sets the folders of the program and creates the working folders.
        /// </summary>
        public static bool Demarrer(string demarrage, string travail)
        {
            // The Rep folders must be set before InitialiserRep, which works from them.
            Rep.Demarrage = demarrage;
            Rep.Travail = Path.GetFullPath(travail);
            Rep.Sauvegarde = Path.Combine(Rep.Travail, "sauvegarde");
            // A trailing separator is added because file names are concatenated directly to
            // Utils.RepTrav, as in the INI path in Traiter.
            Utils.RepTrav = Rep.Travail + Path.DirectorySeparatorChar;
            if (!MoteurPublic.InitialiserRep())
                return false;
            // The version signature is computed only once the folders exist.
            MoteurPublic.ChaineSignatureVersion = SignatureApplication.CalcCtlVersion();
            return true;
        }

        /// <summary>
        /// Saves the parameters, then checks, anonymises and chains the RPS file and checks and
        /// anonymises the RPA file; writes the error log and the report into the log folder.
        /// Returns a summary of the run.
        /// </summary>
        public static string Traiter(string finess, ComboBox cbxAnnee, ComboBox cbxPeriode, string rps, string rpa, string anoHosp, string hospPmsi)
        {
            // ANO-HOSP and HOSP-PMSI stay optional; at least one of RPS and RPA is required.
            if (rps.Length == 0 && rpa.Length == 0)
                throw new Exception("Veuillez indiquer un fichier RPS ou un fichier RPA à traiter.");
            // An empty or non-numeric year text throws FormatException, which Executer reports.
            int annee = Convert.ToInt32(cbxAnnee.Text);
            int noTrimestre;
            Utils.CalcNoTrimestre(out noTrimestre, cbxPeriode.SelectedIndex);
            IniFile ini = new IniFile(Utils.RepTrav + ConfigurationManager.AppSettings["REP_SYS"] + ConfigurationManager.AppSettings["FICHIER_INI"]);
            // The single FINESS field is stored as both the EJ and the GEO value. The parameters
            // are saved before any processing, so the next start reloads them even if this run
            // fails.
            ini.IniWriteValue(StringConstantes.TRAITEMENTS, "FINESS_EJ", finess);
            ini.IniWriteValue(StringConstantes.TRAITEMENTS, "FINESS_GEO", finess);
            Utils.SaveParams(noTrimestre, annee);
            Utils.SaveParamsRPS(rps);
            Utils.SaveParamsRPA(rpa);
            Utils.SaveParamsANOHOSP(anoHosp);
            Utils.SaveParamsHOSPPMSI(hospPmsi);

            // The start time is taken before the cleanup, so the report's time range includes it.
            string debut = DateTime.Now.ToLongTimeString();
            // On a failed cleanup, the method returns a message before the engine is initialised.
            if (!MoteurPublic.NettoyageRepAvantTraitement())
                return "Le nettoyage des répertoires de traitement n'a pas abouti.";
            MoteurPublic.Initialiser(rps, rpa, anoHosp, hospPmsi, finess, cbxAnnee.Text, cbxPeriode.Text, cbxAnnee, cbxPeriode);
            // This reads back the FINESS_GEO value written to the INI just above.
            MoteurPublic.ChaineNoFinessGeo = Utils.LireFINESS_GEO();
            MoteurPublic.FichierRPS = rps;
            MoteurPublic.FichierRPA = rpa;
            MoteurPublic.FichierAnoHosp = anoHosp;
            MoteurPublic.FichierHospPmsi = hospPmsi;

            // For the RPS the order is preliminary checks, then anonymisation, then chaining, then
            // TestsComp. Year 2014 uses its own anonymisation and chaining methods; every other
            // year uses the general ones.
            if (rps.Length > 0)
            {
                TraitementRPS traitement = new TraitementRPS();
                traitement.FichierRPS = rps;
                traitement.FichierAnoHosp = anoHosp;
                traitement.FichierHospPmsi = hospPmsi;
                traitement.Annee = annee;
                traitement.IndexCombo = cbxPeriode.SelectedIndex;
                traitement.Tt_Preli_RPS();
                if (annee == 2014)
                {
                    traitement.Anonymiser_RPS2014();
                    traitement.Chainer_RPS2014();
                }
                else
                {
                    traitement.Anonymiser_RPS();
                    traitement.Chainer_RPS();
                }
                traitement.TestsComp();
                // The flag is set only when every RPS step has returned without an exception. An
                // exception skips the report and reaches Executer.
                MoteurPublic.BoolTraitementRPS = true;
            }
            if (rpa.Length > 0)
            {
                TraitementRPA traitementRPA = new TraitementRPA();
                traitementRPA.Tt_Preli_RPA();
                traitementRPA.Anonymiser_RPA();
                MoteurPublic.BoolTraitementRPA = true;
            }

            // Records affected by the errors, for the report.
            MoteurPublic.NbErrRpsBlq = Moteur.ColListErrRPS.Where(e => e.TypeErreur == "Bloquant").Select(e => e.ObjetErreur).Distinct().Count();
            // Distinct ObjetErreur values are counted, so several errors on one record count once
            // per total. A record with both kinds of error counts in both totals.
            MoteurPublic.NbErrRpsNonBlq = Moteur.ColListErrRPS.Where(e => e.TypeErreur != "Bloquant").Select(e => e.ObjetErreur).Distinct().Count();
            MoteurPublic.NbErrRaaBlq = Moteur.ColListErrRAA.Where(e => e.TypeErreur == "Bloquant").Select(e => e.ObjetErreur).Distinct().Count();
            MoteurPublic.NbErrRaaNonBlq = Moteur.ColListErrRAA.Where(e => e.TypeErreur != "Bloquant").Select(e => e.ObjetErreur).Distinct().Count();

            NewExport2013_DAF export = new NewExport2013_DAF();
            export.lstRPS = Moteur.ColListErrRPS;
            export.lstRAA = Moteur.ColListErrRAA;
            export.LstAH = MoteurPublic.LstErrAHCurr;
            export.LstHP = MoteurPublic.LstErrHPCurr;
            // The error log and the report are named after the run's root name in the Rep.Log
            // folder.
            export.sFicLogErr = Rep.Log + MoteurPublic.ChaineRacineNomTraitement + ".erreurs.csv";
            export.sFicRapport = Rep.Log + MoteurPublic.ChaineRacineNomTraitement + ".rapport.html";
            export.sFicRpsEnt = rps;
            export.sFicRaaEnt = rpa;
            export.sFicAnoHospEnt = anoHosp;
            export.sFicHospPmsiEnt = hospPmsi;
            export.DateTt = DateTime.Now.ToShortDateString();
            export.HeureDebut = debut;
            // The end time is taken after the RPS and RPA steps but before the CSV and the report
            // are written.
            export.HeureFin = DateTime.Now.ToLongTimeString();
            export.Periode = cbxPeriode.Text;
            export.Annee = cbxAnnee.Text;
            export.EcritFichierCsv();
            export.EcritRapport();

            // {4} inserts a line break twice. Unlike the per-record totals above, the error
            // figures here count every error entry.
            return string.Format("RPS exportés : {0} ({1} séjours, {2} séjours chaînés), RAA exportés : {3}.{4}Erreurs RPS : {5}, erreurs RAA : {6}.{4}Journal et rapport : {7}",
                Moteur.EntierNbRPS, Moteur.EntierNbSejours, MoteurPublic.EntierAnoChaines, Moteur.EntierNbRAA, Environment.NewLine,
                Moteur.ColListErrRPS.Count, Moteur.ColListErrRAA.Count, Rep.Log);
        }

        /// <summary>
        /// Saves the run and builds its export archive, then writes the export basket to the
        /// chosen folder.
        /// </summary>
        public static bool Exporter(string dossier)
        {
            // An empty folder is rejected by an exception that Executer shows.
            if (dossier.Length == 0)
                throw new Exception("Veuillez indiquer le dossier d'export.");
            // Thanks to &&, the export file, named root + ".rimp.zip", is generated only when
            // Lancer returns true.
            return MoteurPublic.Lancer() && MoteurPublic.GenererFichierExport(dossier, MoteurPublic.ChaineRacineNomTraitement + ".rimp.zip");
        }
    }
}
