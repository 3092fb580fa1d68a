/*
 * Finds a validated archive for an establishment and year, unzips it, and stages its .rapss, .tra
 * and .ano files in a tmp2 subfolder. An Archive instance does the backup search and the
 * unzipping. The RepertoireSauvegarde and RepertoireTmp setters keep its folders in step, so
 * RepertoireTmp must be set before any unzip. TraitementFichierRsaToLotas stores the period it
 * settled on in the static PeriodeTiree and the staged file paths in Settings.Default.
 */
namespace Quatevia.Lotas.Service
{
    using System;
    using System.IO;

    using Quatevia.Lotas.Service.Properties;
    using Quatevia.LotasBase.Common;
    using Quatevia.LotasBase.Domaine;
    using Quatevia.LotasBase.Service;
    using Quatevia.ePMSI.ePmsiInfo;
    using Quatevia.FinessPeriode;

    public class TraitementRPSS
    {
        private Archive _archive = new Archive();
        private string _repertoiresauvegarde;
        private string _repertoiretmp;
        public string Finess { get; set; }
        /// <summary>
        /// Only these setters update the Archive's folders; writing the backing fields directly
        /// would leave it pointing elsewhere.
        /// </summary>
        public string RepertoireSauvegarde
        {
            get { return _repertoiresauvegarde; }
            set { _repertoiresauvegarde = value; _archive.DossierSauvegarde = value; }
        }
        public string RepertoireTmp
        {
            get { return _repertoiretmp; }
            set { _repertoiretmp = value; _archive.RepertoireTmp = value; }
        }

        public Statut StatutEtablissement { get; set; }

        public string RepertoireSauvegardeArchive { get; set; }

        /// <summary>
        /// Static, so a single value is shared by all instances; each run that finds an archive
        /// overwrites it.
        /// </summary>
        public static string PeriodeTiree { get; set; }
        
        public TraitementRPSS()
        {
        }

        /// <summary>
        /// On failure a LotasException is built but not thrown, and the caller gets null instead of
        /// a path.
        /// </summary>
        public string VerifSignature(string Finess, string Annee, string Periode,string signature)
        {
            try
            {
                return _archive.SearchBackUpFile(Finess, Annee, Periode, signature);
            }
            catch (Exception ex)
            {
				new LotasException("Signature non concordante", ex.StackTrace, ex, "VerifSignature");
                return null;
            }
        }

        public bool DezipperFichier(string nomfichier)
        {
            try
            {
                return _archive.DezipperFichier(nomfichier);
            }
            catch (Exception ex)
            {
                new LotasException(ex.Message, ex.StackTrace, ex, "DezipperFichier-" + nomfichier);
                return false;
            }
        }

		/// <summary>
		/// Reptmp applies only to this call: the finally block points the Archive back at
		/// RepertoireTmp whether the unzip succeeds or throws.
		/// </summary>
		public bool DezipperFichier(string nomfichier,string Reptmp)
		{
			try
			{
				_archive.RepertoireTmp = Reptmp;
				return _archive.DezipperFichier(nomfichier);
			}
			catch (Exception ex)
			{
				new LotasException(ex.Message, ex.StackTrace, ex, "DezipperFichier-" + nomfichier);
				return false;
			}
			finally
			{
				_archive.RepertoireTmp = this.RepertoireTmp;
			}
		}

        /// <summary>
        /// The Finess parameter, not the Finess property, is used throughout. Returns true only
        /// when all three files are staged; every other outcome ends as false, after a message box
        /// or a caught exception.
        /// </summary>
        public bool TraitementFichierRsaToLotas(string Finess, int Annee,int Periode,string ficSignature)
        {
            try
            {
                LogManager.trace("Début du traitement des fichier Rsa pour Lotas");

                ImporterSrv iFichier = new ImporterSrv();
                iFichier.RepTrav = this.RepertoireTmp;
                
                int PeriodeDemandee = Periode;
                string MessagesErreur = string.Empty;

                // The search always starts at period 12 and works down toward the requested
                // period, so the most recent validated archive wins. Each failure message is
                // appended to MessagesErreur for the final error report.
                Periode = 12;
                // For a requested period of 9 this tries 12, then 11, 10 and 9, and stops at the
                // first result that is neither empty nor starts with "Erreur:"; a requested period
                // of 12 or more gets only this one try.
                var pathbackup = iFichier.RecupereFichierValiderEPmsi(Finess, Annee, Periode, StatutEtablissement, "had", RepertoireSauvegardeArchive);
                if (pathbackup.StartsWith("Erreur:")) MessagesErreur = pathbackup;

                while (Periode > PeriodeDemandee && (String.IsNullOrEmpty(pathbackup) || pathbackup.StartsWith("Erreur:")))
                {
                    Periode--;
                    pathbackup = iFichier.RecupereFichierValiderEPmsi(Finess, Annee, Periode, StatutEtablissement, "had", RepertoireSauvegardeArchive);
                    if (pathbackup.StartsWith("Erreur:")) MessagesErreur += pathbackup;
                }

                Periode0 periode0 = new Periode0();
                // Period 0 is tried only when nothing was found and Periode0 allows it for this
                // Finess; if it is not allowed, the check below reports the collected errors.
                if (String.IsNullOrEmpty(pathbackup) || pathbackup.StartsWith("Erreur:"))
                {
                    if (periode0.AutorisationPeriode0(Finess, Quatevia.Outils.ParamRep.Properties.Settings.Default.RepertoireTravail))
                    {
                        pathbackup = iFichier.RecupereFichierValiderEPmsi(Finess, Annee, 0, StatutEtablissement, "had", RepertoireSauvegardeArchive);
                        Periode = 0;
                        if (pathbackup.StartsWith("Erreur:")) MessagesErreur += pathbackup;
                        if (String.IsNullOrEmpty(pathbackup) || pathbackup.StartsWith("Erreur:"))
                        {
                            System.Windows.Forms.MessageBox.Show("Aucune archive année 2017 exploitable n'a été trouvée !", "Information", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                            System.Windows.Forms.MessageBox.Show("TraitementFichier_Finess:" + Finess + "-Annee:" + Annee + "-Periode:" + Periode + System.Environment.NewLine + MessagesErreur, "Erreur", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                            return false;
                        }
                    }
                }

                if (String.IsNullOrEmpty(pathbackup) || pathbackup.StartsWith("Erreur:"))
                {
                    System.Windows.Forms.MessageBox.Show("TraitementFichier_Finess:" + Finess + "-Annee:" + Annee + "-Periode:" + Periode + System.Environment.NewLine + MessagesErreur, "Erreur", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

                    LogManager.trace("Fin du traitement des fichier Rsa pour Lotas : " + MessagesErreur);
                    return false;
                }

                // Set before the unzip, so it keeps this period even if a later step fails.
                PeriodeTiree = Periode.ToString();

                // pathbackup is joined directly to "out.zip", and the one-argument overload unzips
                // into RepertoireTmp.
                if (!this.DezipperFichier(pathbackup + "out.zip"))
                {
                    LogManager.trace(string.Format(Log.ERR_DEZIP_FICHIER, pathbackup + "out.zip"));
                    throw new Exception(string.Format(Log.ERR_DEZIP_FICHIER, pathbackup + "out.zip"));
                }

                LogManager.trace("1-Dezippage du fichier dont la signature correspond: " + pathbackup + "out.zip");

                // Lists only the files directly in RepertoireTmp, not its subfolders; the throw
                // for an empty folder is caught below and becomes false.
                string[] fichiersTrouves = System.IO.Directory.GetFiles(_repertoiretmp);
                if (fichiersTrouves.Length == 0)
                {
                    LogManager.trace(string.Format(Log.AUCUN_FICHIER, _repertoiretmp));
                    throw new Exception(string.Format(Log.AUCUN_FICHIER, _repertoiretmp));
                }

                // tmp2 is emptied and recreated on every run; "tmp2/" is appended directly, so
                // RepertoireTmp is expected to end with a separator.
                if (System.IO.Directory.Exists(_repertoiretmp + @"tmp2/"))
                {
                    foreach (string file in Directory.GetFiles(_repertoiretmp + @"tmp2/"))
                        File.Delete(file);

                    Directory.Delete(_repertoiretmp + @"tmp2/", true);
                }
                Directory.CreateDirectory(_repertoiretmp + @"tmp2/");
                // Only this archive's files may be taken: the paths of an earlier run are dropped.
                Settings.Default.rapssfile = Settings.Default.trafile = Settings.Default.anofile = string.Empty;

                // Each matching file is copied into tmp2, and its setting points at the copy; if
                // an extension occurs more than once, the last file enumerated wins. Files with
                // any other extension are deleted from RepertoireTmp, while the matching originals
                // stay there.
                foreach (string fichierTrouve in fichiersTrouves)
                {
                    FileInfo fichier = new FileInfo(fichierTrouve);
                    if (fichier.Name.EndsWith(@".rapss"))
                    {
                        if (System.IO.File.Exists(_repertoiretmp + @"tmp2/" + fichier.Name)) System.IO.File.Delete(_repertoiretmp + @"tmp2/" + fichier.Name);
                        System.IO.File.Copy(fichierTrouve, _repertoiretmp + @"tmp2/" + fichier.Name);
                        Settings.Default.rapssfile = _repertoiretmp + @"tmp2/" + fichier.Name;
                    }
                    else if (fichier.Name.EndsWith(@".tra"))
                    {
                        if (System.IO.File.Exists(_repertoiretmp + @"tmp2/" + fichier.Name)) System.IO.File.Delete(_repertoiretmp + @"tmp2/" + fichier.Name);
                        System.IO.File.Copy(fichierTrouve, _repertoiretmp + @"tmp2/" + fichier.Name);
                        Settings.Default.trafile = _repertoiretmp + @"tmp2/" + fichier.Name;
                    }
                    else if (fichier.Name.EndsWith(@".ano"))
                    {
                        if (System.IO.File.Exists(_repertoiretmp + @"tmp2/" + fichier.Name)) System.IO.File.Delete(_repertoiretmp + @"tmp2/" + fichier.Name);
                        System.IO.File.Copy(fichierTrouve, _repertoiretmp + @"tmp2/" + fichier.Name);
                        Settings.Default.anofile = _repertoiretmp + @"tmp2/" + fichier.Name;
                    }
                    else
                    {
                        System.IO.File.Delete(fichierTrouve);
                    }

                }
                
                LogManager.trace("Fin du traitement des fichier Rsa pour Lotas");

                // An extension missing from this archive leaves its setting empty, so the result is
                // false.
                return System.IO.File.Exists(Settings.Default.rapssfile) && System.IO.File.Exists(Settings.Default.trafile) && System.IO.File.Exists(Settings.Default.anofile);
            }
            catch (Exception e)
            {
                // Every exception from the steps above ends here as false, with no message box,
                // including the ones thrown after a failed unzip or an empty folder.
                LogManager.trace("Fin du traitement des fichier Rsa pour Lotas : " + e.Message);
                return false;
            }
        }
    }
}
