/*
 * Collects the facility code, status, year, period and archive folder in a fixed-layout window,
 * and runs one draw when the button is clicked. LancerTirage resolves the working folder and hands
 * the fields to a TraitementRPSS. Only when TraitementFichierRsaToLotas returns true does it build
 * the output names from the static TraitementRPSS.PeriodeTiree and have an XmlService write the
 * .xml, .txt and .json files. A failed search is reported in the result label, and an exception
 * from the generation is shown in a dialog.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Quatevia.Lotas.Service;
using Quatevia.LotasBase.Domaine;

namespace Quatevia.Lotas
{
    /// <summary>
    /// The main window: the facility, its status, the year and period and the archive folder;
    /// one button extracts the validated HAD archive and draws the DPA samples into the working
    /// folder.
    /// </summary>
    public class FormLotas : Form
    {
        private readonly TextBox txtFinessGeo = new TextBox();
        private readonly ComboBox cbxStatut = new ComboBox();
        private readonly NumericUpDown numAnnee = new NumericUpDown();
        private readonly NumericUpDown numPeriode = new NumericUpDown();
        private readonly TextBox txtDossierArchives = new TextBox();
        private readonly Button btnTirage = new Button();
        private readonly Label lblResultat = new Label();

        public FormLotas()
        {
            Text = "LoTas - Tirage au sort des dossiers HAD";
            ClientSize = new System.Drawing.Size(460, 270);
            // A drop-down list of the Statut values keeps SelectedItem one of the enum's members,
            // so the cast in LancerTirage holds.
            cbxStatut.DropDownStyle = ComboBoxStyle.DropDownList;
            cbxStatut.DataSource = Enum.GetValues(typeof(Statut));
            numAnnee.Minimum = 2000;
            numAnnee.Maximum = 2100;
            numAnnee.Value = 2018;
            // Only the maximum is set, so the period keeps the control's default minimum of 0 and
            // ranges from 0 to 12.
            numPeriode.Maximum = 12;
            numPeriode.Value = 12;
            btnTirage.Text = "Tirer les échantillons";
            btnTirage.Click += (s, e) => LancerTirage();

            // Rows go down 32 pixels per rank: rank 4 puts its control at y 138, above the button
            // at y 170.
            AjouterLigne("FINESS géographique", txtFinessGeo, 0);
            AjouterLigne("Statut", cbxStatut, 1);
            AjouterLigne("Année", numAnnee, 2);
            AjouterLigne("Période", numPeriode, 3);
            AjouterLigne("Dossier des archives", txtDossierArchives, 4);
            btnTirage.SetBounds(160, 170, 200, 28);
            lblResultat.SetBounds(10, 205, 440, 60);
            Controls.Add(btnTirage);
            Controls.Add(lblResultat);
        }

        private void AjouterLigne(string libelle, Control controle, int rang)
        {
            Label label = new Label { Text = libelle };
            // The label sits 2 pixels below its control: rank 1 gives label y 44 and control y 42.
            label.SetBounds(10, 12 + rang * 32, 150, 24);
            controle.SetBounds(160, 10 + rang * 32, 280, 24);
            Controls.Add(label);
            Controls.Add(controle);
        }

        /// <summary>
        /// Finds and extracts the archive, then writes the .txt, .json and .xml of the samples
        /// into the working folder and shows the counts.
        /// </summary>
        private void LancerTirage()
        {
            string finess = txtFinessGeo.Text.Trim();
            // A relative RepertoireTravail is taken under the program folder, so the default
            // "travail" gives <program folder>\travail whatever the current folder; Path.Combine
            // keeps a rooted setting as it is.
            string repTravail = Path.GetFullPath(Path.Combine(Application.StartupPath, Quatevia.Outils.ParamRep.Properties.Settings.Default.RepertoireTravail));
            Directory.CreateDirectory(repTravail);

            TraitementRPSS traitement = new TraitementRPSS();
            traitement.Finess = finess;
            traitement.StatutEtablissement = (Statut)cbxStatut.SelectedItem;
            // Temporary files go into tmp under the working folder, and the path ends with a
            // separator.
            traitement.RepertoireTmp = Path.Combine(repTravail, "tmp") + Path.DirectorySeparatorChar;
            traitement.RepertoireSauvegarde = txtDossierArchives.Text.Trim();
            traitement.RepertoireSauvegardeArchive = txtDossierArchives.Text.Trim();
            if (!traitement.TraitementFichierRsaToLotas(finess, (int)numAnnee.Value, (int)numPeriode.Value, string.Empty))
            {
                lblResultat.Text = "Aucun fichier exploitable : le tirage n'a pas été fait.";
                return;
            }

            // The name carries the period actually used, which can differ from the one asked: for
            // 010000024, 2018 and a drawn period 9 the files are 010000024.2018.9.dpa.txt, .json
            // and .xml.
            string racine = Path.Combine(repTravail, finess + "." + numAnnee.Value + "." + TraitementRPSS.PeriodeTiree + ".dpa");
            XmlService xml = new XmlService();
            xml.Statut = traitement.StatutEtablissement;
            xml.Finess = finess;
            xml.FinessGeo = finess;
            xml.TypeTheme = Theme.dpa;
            xml.FilePathXml = racine + ".xml";
            xml.FilePathtxt = racine + ".txt";
            xml.FilePathJson = racine + ".json";
            // Only the generation and the summary are guarded; on an exception the label keeps its
            // earlier text.
            try
            {
                xml.GenererXml();
                lblResultat.Text = String.Format("Dossiers tirés : {0} (principal : {1}, réserve : {2}) sur {3} dossiers éligibles.{4}Résultats : {5}.txt / .json",
                    xml.Tottas, xml.Nbechanprinc, xml.Nbechanreserv, xml.TotalEligible, Environment.NewLine, racine);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "LoTas - Erreur", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
