using System.Windows.Forms;
using Quatevia.Pmsi.Pivoine.DGF.Metier.Utilite;
using System;
using System.IO;



namespace Quatevia.Pmsi.Pivoine.DGF.Metier.Export
{

    /// <summary>
    /// 
    /// </summary>
    public class Exportation
    {
        /// <summary>
        /// Files passed to AjoutExport build up in this one archive object until GenereExport runs.
        /// </summary>
        private GestionArchivePop.ePOPArchive mtArchiveEPOP;
        private string msNomClient;
        private string msIdentifiant;
        private string msClef;
 
        /// <summary>
        /// 
        /// </summary>
        public Exportation()
        {
            this.msNomClient = string.Empty;
            this.msIdentifiant = string.Empty;
            this.msClef = string.Empty;
 
            mtArchiveEPOP = new GestionArchivePop.ePOPArchive();
        }


        /// <summary>
        /// Fonction de génération du fichier a exporter.
        /// Retourne : true quand l'archive a été construite.
        /// </summary>
        public bool GenereExport()
        {
            string sFichierExport;
            string sVerExport;

            // The archive name comes from the processing root name, so each run overwrites the
            // previous export for the same name.
            sFichierExport = Rep.Export + MoteurPublic.ChaineRacineNomTraitement + ".rimp.zip";

            //Suppression du fichier d'export existant.
            if (File.Exists(sFichierExport))
            {
                // The existing export is removed before the build so that a failed build cannot
                // leave the older file behind under the same name.
                File.Delete(sFichierExport);
            }

            
            //Renseignement du fichier d'export.
            try
            {
                this.mtArchiveEPOP.Finess = MoteurPublic.ChaineNoFiness;
                this.mtArchiveEPOP.Annee = MoteurPublic.ChaineAnnee;
                this.mtArchiveEPOP.Periode = MoteurPublic.ChainePeriode;
                this.mtArchiveEPOP.ArchiveFilePath = sFichierExport;

                // These fixed strings identify the archive type and field; they are passed
                // unchanged to the archive builder.
                this.mtArchiveEPOP.ApplicationCible = "mat2a";
                this.mtArchiveEPOP.ChampPMSI = "psy";
                this.mtArchiveEPOP.Statut = "dgf";
                this.mtArchiveEPOP.TypeArchive = "rimp";
                this.mtArchiveEPOP.ApplicationGeneratrice = Application.ProductName + " " + Application.ProductVersion;

                this.mtArchiveEPOP.SignatureApplicationGeneratrice = MoteurPublic.ChaineSignatureVersion;

                // The export is always a single-part archive: one part, numbered from zero.
                this.mtArchiveEPOP.NbPartiesArchive = "1";
                this.mtArchiveEPOP.NumeroArchive = "0";
                this.mtArchiveEPOP.DatafileName = "data.zip";

                //Création ou vidage du répertoire temporaire.
                string sRepTemp = Rep.Wks + "temp/";
                // The temporary directory is created on first use and emptied on later runs, so
                // files left from an earlier run do not carry over.
                if (!Directory.Exists(sRepTemp))
                {
                    Directory.CreateDirectory(sRepTemp);
                }
                else
                {
                    Util.SupprimeFichiers(sRepTemp);
                }
                this.mtArchiveEPOP.RepertoireTemporaire = sRepTemp;

                this.mtArchiveEPOP.ArchiveID = MoteurPublic.ChaineSignatureDatim;

                // A false result is reported here and returned to the caller.
                if (this.mtArchiveEPOP.construitArchive() == false)
                {
                    MessageBox.Show("La création de l'archive d'export n'a pas abouti", "PIVOINE - Génération du fichier d'export",
                    MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                // Exceptions are shown to the user and reported as false, so GenereExport never
                // throws to its caller.
                MessageBox.Show("La création de l'archive d'export n'a pas abouti : " + Environment.NewLine + e.Message,
                "Export - Génération du fichier",
                MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
        }

        /// <summary>
        /// Fonction AjoutExport
        /// Ajoute un fichier dans la liste de ceux à exporter.
        /// Paramètres :
        /// sFichier : fichier à exporter.
        /// Retourne : rien.
        /// </summary>
        public void AjoutExport(string sFichier)
        {
            // The path is only recorded here; whether the file exists is not checked at this
            // point.
            this.mtArchiveEPOP.ajoutFichier(sFichier);
        }
    }
}
