/*
 * Prepares the SSR files of an e-PMSI archive for import. It finds the input archive for a finess
 * and year, trying M12 first and M0 as a fallback. It then unzips the matching out.zip into the
 * temporary folder and records the paths of the extracted rha, tra, ano, sha and sta files in the
 * application settings. The setters of RepertoireSauvegarde and RepertoireTmp pass their values on
 * to the shared Archive object, so both must be set before TraitementFichierToLotas is called.
 * Failures are wrapped in a LotasException and reported as null or false rather than thrown.
 */
using Quatevia.ePMSI.ePmsiInfo;
using Quatevia.FinessPeriode;
using Quatevia.LotasBase.Common;
using Quatevia.LotasBase.Domaine;
using Quatevia.LotasBase.Service;
using Quatevia.Outils.ParamRep;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Quatevia.Lotas.Service
{
    public class TraitementSSR
    {

        private string _repertoiresauvegarde;
        public string Finess { get; set; }
        /// <summary>
        /// The setter also sets the archive's DossierSauvegarde, so backup lookups search this same
        /// folder.
        /// </summary>
        public string RepertoireSauvegarde
        {
            get { return _repertoiresauvegarde; }
            set { _repertoiresauvegarde = value; _archive.DossierSauvegarde = value; }
        }

        private string _repertoiretmp;
        /// <summary>
        /// The setter also gives the folder to the archive as its unzip target. The processing code
        /// appends "tmp\\" directly to this value, so it should end with a path separator.
        /// </summary>
        public string RepertoireTmp
        {
            get { return _repertoiretmp; }
            set { _repertoiretmp = value; _archive.RepertoireTmp = value; }
        }

        public Statut StatutEtablissement { get; set; }
 
        public string RepertoireSauvegardeArchive { get; set; }
    
        /// <summary>
        /// Static, so it is shared by all instances. It holds the period actually used by the last
        /// successful search, as "12" or "0".
        /// </summary>
        public static string PeriodeTiree { get; set; }

        private string _fichierResultatRde;
        /// <summary>
        /// The setter also writes the value to the fichierResultatStaRDE application setting.
        /// </summary>
        public string Fichier_Resultat_Rde
        {
            get { return _fichierResultatRde; }
            set { _fichierResultatRde = value; Quatevia.Lotas.Service.Properties.Settings.Default.fichierResultatStaRDE = value; }
        }

        private string _fichierAVC;
        /// <summary>
        /// The setter also writes the value to the avcfile application setting.
        /// </summary>
        public string FichierAVC
        {
            get { return _fichierAVC; }
            set { _fichierAVC = value; Quatevia.Lotas.Service.Properties.Settings.Default.avcfile = value; }
        }

        /// <summary>
        /// The single archive used by VerifSignature and DezipperFichier, configured through the
        /// two folder setters.
        /// </summary>
        Quatevia.ePMSI.ePmsiInfo.Archive _archive = new Quatevia.ePMSI.ePmsiInfo.Archive();

        /// <summary>
        /// Returns whatever SearchBackUpFile finds for these values. If that call throws, the
        /// method returns null.
        /// </summary>
        public string VerifSignature(string Finess, string Annee, string Periode, string signature)
        {
            try
            {
                return _archive.SearchBackUpFile(Finess, Annee, Periode, signature);
            }
            catch (Exception ex)
            {
                LotasException finessSrvException = new LotasException(ex.Message, ex.StackTrace, ex, new StackFrame().GetMethod().Name + " - Finess:" + Finess + " - Annee:" + Annee + " - Periode:" + Periode + " - Signature:" + signature);
                return null;
            }
        }

        /// <summary>
        /// Returns false if the archive reports a failure or throws.
        /// </summary>
        public bool DezipperFichier(string nomfichier)
        {
            try
            {
                return _archive.DezipperFichier(nomfichier);
            }
            catch (Exception ex)
            {
                LotasException finessSrvException = new LotasException(ex.Message, ex.StackTrace, ex, new StackFrame().GetMethod().Name + " - " + nomfichier);
                return false;
            }
        }

        /// <summary>
        /// The Periode argument is overwritten with 12 before use. Returns true only when an rha,
        /// an ano and a sha file were all extracted.
        /// </summary>
        public bool TraitementFichierToLotas(string Finess, int Annee, int Periode, string ficSignature,string FonctionSupport)
        {
            ImporterSrv Importer;
            try
            {
                Importer = new ImporterSrv();
                Importer.RepTrav = RepertoireTmp;

                string msg;
                //Recherche le fichier d'entrée du finess, période qui est soit 0 ou 12 (si M12 non disponible)
                string fichierentree;

                msg = string.Empty;
                Periode = 12;

                // In this mode the first *.in.zip file of RepertoireSauvegardeArchive is taken and
                // its last 6 characters are cut off. For example, "X.in.zip" becomes "X.", which
                // later turns into "X.out.zip". If no such file exists, indexing tFichiers[0]
                // throws, and the catch returns false.
                if (FonctionSupport == "FonctionSupport")
                {
                    string[] tFichiers = Directory.GetFiles(RepertoireSauvegardeArchive, @"*.in.zip");
                    fichierentree = tFichiers[0].Substring(0, tFichiers[0].Length - 6);
                }
                else
                {
                    fichierentree = Importer.RecupereFichierValiderEPmsi(Finess, Annee, Periode, StatutEtablissement, "ssr", RepertoireSauvegardeArchive);
                }

                // Search errors come back as strings starting with "Erreur:". They are kept in msg
                // so they can be shown if every attempt fails.
                if (fichierentree.StartsWith("Erreur:"))
                {
                    msg = fichierentree;
                }
               

                Periode0 p = new Periode0();
                // The M0 fallback is tried only when AutorisationPeriode0 allows it for this
                // finess. Otherwise the failure is handled by the check below, still labelled M12.
                if (string.IsNullOrEmpty(fichierentree) || fichierentree.StartsWith("Erreur:"))
                {
                    if (p.AutorisationPeriode0(Finess, Quatevia.Outils.ParamRep.Properties.Settings.Default.RepertoireTravail))
                    {
                        fichierentree = Importer.RecupereFichierValiderEPmsi(Finess, Annee, 0, StatutEtablissement, "ssr", RepertoireSauvegardeArchive);
                        Periode = 0; //comme fallback, on prend la période m0 si disponible
                        if (fichierentree.StartsWith("Erreur:"))
                        {
                            msg += fichierentree;
                        }

                        // Both M12 and M0 failed, so two dialogs are shown and the method stops.
                        if (string.IsNullOrEmpty(fichierentree) || fichierentree.StartsWith("Erreur:"))
                        {
                            System.Windows.Forms.MessageBox.Show("Aucune archive exploitable n'a été trouvée !", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            System.Windows.Forms.MessageBox.Show("TraitementFichier_Finess:" + Finess + "-Annee:" + Annee.ToString() + "-Periode:" + Periode.ToString() + Environment.NewLine + msg, "Erreur", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                    }
                }

                if (string.IsNullOrEmpty(fichierentree) || fichierentree.StartsWith("Erreur:"))
                {
                    System.Windows.Forms.MessageBox.Show("Un problème est survenue lors de la recherche des archives du finess " + Finess + "  pour " + Annee.ToString() + " M" + Periode.ToString() + "." + Environment.NewLine + msg, "Recherche des Archives", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                // Set only after a usable archive has been found, so a failed search leaves the
                // previous value in place.
                PeriodeTiree = Periode.ToString();

                // DezipperFichier signals failure only by returning false. That result is turned
                // into an exception so the catch below logs it and returns false.
                if (!DezipperFichier(fichierentree + "out.zip"))
                {
                    throw new Exception(string.Format(Log.ERR_DEZIP_FICHIER, fichierentree + "out.zip"));
                }

                // Lists only the top level of the temporary folder. The tmp subfolder is cleared
                // afterwards and is not part of this list.
                string[] fichiers = System.IO.Directory.GetFiles(_repertoiretmp);
                if (fichiers.Length == 0)
                {
                    throw new Exception(string.Format(Log.AUCUN_FICHIER, _repertoiretmp));
                }

                // Later entries overwrite earlier ones in the loop, so when several files share an
                // extension, the last one in sorted order is kept.
                Array.Sort(fichiers);

                // The tmp subfolder is deleted and recreated, so each run starts with it empty.
                if (Directory.Exists(_repertoiretmp + "tmp\\"))
                {
                    foreach (var item in Directory.GetFiles(_repertoiretmp + "tmp\\"))
                    {
                        File.Delete(item);
                    }
                    Directory.Delete(_repertoiretmp + "tmp\\", true);
                }

                Directory.CreateDirectory(_repertoiretmp + "tmp\\");
                // Only this package's files may be taken: the paths of an earlier run are dropped.
                Quatevia.Lotas.Service.Properties.Settings.Default.fichierrha = Quatevia.Lotas.Service.Properties.Settings.Default.fichiertra = Quatevia.Lotas.Service.Properties.Settings.Default.fichierano = Quatevia.Lotas.Service.Properties.Settings.Default.fichiersha = Quatevia.Lotas.Service.Properties.Settings.Default.fichiersta = string.Empty;

                // The extension checks differ. rha and tra must be lowercase, ano and sha must be
                // all lowercase or all uppercase, and sta matches in any case. Any other file is
                // deleted from the temporary folder.
                foreach (string ficRDE in fichiers)
                {
                    FileInfo f = new FileInfo(ficRDE);
                    if (f.Name.EndsWith(@".rha"))
                    {
                        Quatevia.Lotas.Service.Properties.Settings.Default.fichierrha = f.ToString();
                    }
                    else if (f.Name.EndsWith(@".tra"))
                    {
                        Quatevia.Lotas.Service.Properties.Settings.Default.fichiertra = f.ToString();
                    }
                    else if (f.Name.EndsWith(@".ano") || f.Name.EndsWith(@".ANO"))
                    {
                        Quatevia.Lotas.Service.Properties.Settings.Default.fichierano = f.ToString();
                    }
                    else if (f.Name.EndsWith(@".sha") || f.Name.EndsWith(@".SHA"))
                    {
                        Quatevia.Lotas.Service.Properties.Settings.Default.fichiersha = f.ToString();
                    }
                    else if (f.Name.ToLower().EndsWith(@".sta"))
                    {
                        Quatevia.Lotas.Service.Properties.Settings.Default.fichiersta = f.ToString();
                    }
                    else
                        File.Delete(ficRDE);
                }

                //retourner false si problemes sur les fichiers
                return !string.IsNullOrEmpty(Quatevia.Lotas.Service.Properties.Settings.Default.fichierrha) && !string.IsNullOrEmpty(Quatevia.Lotas.Service.Properties.Settings.Default.fichierano) && !string.IsNullOrEmpty(Quatevia.Lotas.Service.Properties.Settings.Default.fichiersha);
            }
            catch (Exception ex)
            {
                // The Periode in the context string is the one in effect when the failure
                // occurred, which is 12 or 0 rather than the caller's argument.
                LogManager.trace("Fin du traitement des fichier Rsa pour Lotas : " + ex.Message);
                LotasException finessSrvException = new LotasException(ex.Message, ex.StackTrace, ex, new StackFrame().GetMethod().Name + "-Finess:" + Finess + "-Annee:" + Annee.ToString() + "-Periode" + Periode.ToString());
                return false;
            }

        }
    }
}
