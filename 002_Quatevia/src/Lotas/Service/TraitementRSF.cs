/*
 * Gathers ePMSI archive contents that a later draw of stays reads. TraitementRSF finds the latest
 * valid archive of every facility present in a backup folder for one year and period, falls back
 * on period 0 for facilities that have none, unzips them through an Archive and copies the
 * extracted RSF-related files into a tmp subfolder of the temporary directory. TraitementRSS does
 * the same for a single facility's RSA archive and stores the paths of the copied files in
 * application settings. The directory properties are set first because their setters pass the
 * paths on to the Archive that does the unzipping. Failures are traced by building a
 * LotasException, shown in a message box or logged, and are turned into return values.
 */
using Quatevia.ePMSI.ePmsiInfo;
using Quatevia.Lotas.Service;
using Quatevia.LotasBase.Common;
using Quatevia.LotasBase.Domaine;
using Quatevia.LotasBase.Service;
using Library;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Data;
using Quatevia.FinessPeriode;
using Quatevia.Outils.ParamRep;

namespace Quatevia.Lotas.Service
{
    //----------------------------------------------------------------------------
    // Traitement du fichier RSF pour récupérer les données pour le tirage au sort
    //----------------------------------------------------------------------------
    public class TraitementRSF
    {

        /// <summary>
        /// Raw values as set. The getters collapse doubled backslashes, so a getter called before
        /// its setter fails with a NullReferenceException on the null field.
        /// </summary>
        private string _repertoiresauvegarde; 
        private string _repertoiretmp ;

        //----------------------------------------------------------
        // Pour l'import initial d'une archive d'une FINESS donnée
        //----------------------------------------------------------

        public string Finess
        {
            get { return _finess; }
            set { _finess = value; }

        }

        // Répertoire positionné de manière dynamique
        public string RepertoireSauvegarde
        {
            get
            {
                string str = _repertoiresauvegarde;
                return str.Replace("\\\\", "\\");
            }
            // Also hands the path to the Archive, which needs it before DezipperFichier runs.
            set 
            { 
                _repertoiresauvegarde = value;
                _archive.DossierSauvegarde = value;
            }

        }

        // Répertoire temporaire positionné de manière dynamique
        public string RepertoireTmp
        {
            get
            {
                string str = _repertoiretmp;
                return str.Replace("\\\\", "\\");
            }
            // Also hands the path to the Archive, which unzips archives into this folder.
            set 
            { 
                _repertoiretmp = value;
                _archive.RepertoireTmp = value;
            }

        }

        public Statut StatutEtablissement { get; set; }
        /// <summary>
        /// Static, so a single value is shared by every instance.
        /// </summary>
        public static string PeriodeTiree { get; set; }

        //----------------------------------------------------------
        // Pour le tirage hebdomadaire de l'ensemble des FINESSs
        //----------------------------------------------------------
        
        // Chaine brute du répertoire contenant les archives
        string _repertoiresauvegardeArchive;
        /// <summary>
        /// GetLofRsf reads the raw field rather than this getter, so the prefix it strips from each
        /// path returned by Directory.GetFiles is the same string it passed in.
        /// </summary>
        public string RepertoireSauvegardeArchive
        {
            get
            {
                string str = _repertoiresauvegardeArchive;
                return str.Replace("\\\\", "\\");
            }
            set
            {
                _repertoiresauvegardeArchive = value;
            }
        }

        //
        // Gestion d'une archive ePMSI
        //
        private Archive _archive = new Archive();

        /// <summary>
        /// Starts empty, and GetLofRsf fills it with the first facility that has an archive only
        /// while it is still empty.
        /// </summary>
        private string _finess = "";

        //---------------------------------------------
        // Constructeur 
        //---------------------------------------------

        public TraitementRSF() { }

        //---------------------------------------------
        // Dezip d'un fichier
        //---------------------------------------------
        public bool DezipperFichier( string nomfichier )
        {
            // Returns the Archive result. The LotasException in the catch is only constructed, for
            // the trace, and never thrown, so any failure simply yields false.
            bool retour = false;

            try
            {
                retour = _archive.DezipperFichier(nomfichier);
            }
            catch (Exception e)
            {
                // Trace dans un fichier la méthode
                LotasException lotasEx = new LotasException(e.Message, e.StackTrace, e, "DezipperFichier-" + nomfichier);
                retour = false;
            }

            return retour;
        }

        //----------------------------------------------------------
        // Obtention d'une liste de B.bdq pour un finess, une
        // année et une période.
        //---------------------------------------------------------- 

        /// <summary>
        /// Permet de reconstituer la liste de fichier en connaissant la finess, l'année et la période
        /// </summary>
        /// <param name="ficSignature">Le fichier temporaire contenant la signature des livrables</param>
        /// <returns>
        ///<list type="bullet">
        ///<item>La période retenue pour les archives extraites, ou "99" en cas d'échec</item>
        ///</list>
        /// </returns>
        public string GetLofRsf(int Annee, int Periode, string ficSignature)
        {
            // Returns the period used, as text, or "99" when ImporterSrv reports an error, when no
            // archive is found or when any exception occurs. Files are first gathered for the
            // requested period, then for period 0, and are unzipped only after both lists are
            // complete.
            try
            {
                /// Les fichiers à extraire ( node constitué de 27 caractères ex: 920114873.2017.8.20171220125119315.OUT.ZIP   )
                /// Il faut sélectionner le bon mois et la bonne période
                List<string> lof_ret = new List<string>();
                // The application setting points at the tmp subfolder that later receives the
                // extracted files.
                Properties.Settings.Default.repficrsf = this.RepertoireTmp + "\\tmp\\";
                Properties.Settings.Default.repficrsf = Properties.Settings.Default.repficrsf.Replace("\\\\", "\\");
                // Recuperation des archives les plus récentes dans le répetoire qui les contient
                ImporterSrv imp_ = new ImporterSrv();
                imp_.RepTrav = this.RepertoireTmp;

                string ret = string.Empty;
                // Only archive names of the form given above are listed; the matching in the next
                // step reads the file name left after removing the folder and the backslashes.
                string[] archives = Directory.GetFiles(this._repertoiresauvegardeArchive, "*.out.zip");
                // Keeps distinct 9-character facility codes taken from archive names for the year
                // and the requested period. Both forms of code share the anchors.
                List<string> l_finess = archives.Where(o => Regex.IsMatch(o.Replace(this._repertoiresauvegardeArchive, "").Replace("\\","").ToUpper(), "^((\\d{2}|[2][AB])\\d{7}|\\d{6}[1][ABCD])." + Annee + "." + Periode + ".\\d{14}.OUT.ZIP$")).Select(o => o.Replace(this._repertoiresauvegardeArchive, "").Replace("\\", "").ToUpper().Substring(0, 9)).Distinct().ToList();
                // For each facility, RecupereFichierValiderEPmsi returns a path prefix to which
                // "out.zip" and "in.zip" are appended, an empty string when there is nothing to
                // take, or a text starting with "Erreur:".
                foreach (var finess in l_finess)
                {
                    ret = imp_.RecupereFichierValiderEPmsi(finess, Annee, Periode, this.StatutEtablissement, "mco", this._repertoiresauvegardeArchive);
                    // One facility in error stops the whole method with "99" after the message
                    // box, and archives already found for other facilities are dropped.
                    if (ret.StartsWith("Erreur:"))
                    {
                        MessageBox.Show(ret + ". Les résultats du tirage au sort des dossiers ne se feront pas à partir de cette archive.", "Erreur", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        LotasException lotasEx = new LotasException(ret, string.Empty, null, "TraitementFichierRsfToLotas-Finess:" + finess + "-Annee:" + Annee + "-Periode" + Periode);
                        return "99";
                    }
                    if (!String.IsNullOrEmpty(ret))
                    {
                        lof_ret.Add(ret + "out.zip");// fichier out
                        lof_ret.Add(ret + "in.zip");  // fichier in
                        if (this.Finess == String.Empty)
                        {
                            this.Finess = finess;
                        }
                    }
                }

                // Cas de basculement sur période 0: each facility that has a period-0 archive of
                // the year and none for the period falls back on it. Stays already found stay in
                // lof_ret and are unzipped together with the period-0 ones.
                Periode0 period0 = new Periode0();
                // Unlike the first pattern, this one accepts only codes made of two digits, or 2A
                // or 2B, followed by seven digits. The final filter drops every facility for which
                // lof_ret already holds a file whose name starts with the code followed by a dot.
                List<string> l_finess0 = archives.Where(o => Regex.IsMatch(o.Replace(this._repertoiresauvegardeArchive, "").Replace("\\", "").ToUpper(), "^(\\d{2}|[2][AB])\\d{7}." + Annee + ".0.\\d{14}.OUT.ZIP$")).Select(o => o.Replace(this._repertoiresauvegardeArchive, "").Replace("\\", "").ToUpper().Substring(0, 9)).Distinct().Where(a=> lof_ret.Find(delegate(string el) { return Path.GetFileName(el).ToUpper().StartsWith(a + "."); }) == null).ToList();
                if (l_finess0.Count > 0)
                {
                    // The permission is asked once, with Finess and the year joined by ";", and
                    // when granted it covers every facility in l_finess0. At this point Finess is
                    // the first facility found for the period, or whatever value it held before
                    // the call.
                    if (period0.AutorisationPeriode0(this.Finess + ";" + Annee, Quatevia.Outils.ParamRep.Properties.Settings.Default.RepertoireTravail)) {
                        // The returned value tells the caller the draw used period 0 when no
                        // facility had an archive for the period.
                        if (lof_ret.Count == 0) Periode = 0;
                        // Same handling as the first loop, for period 0; an error still aborts the
                        // whole method with "99".
                        foreach (var finess in l_finess0)
                        {
                            ret = imp_.RecupereFichierValiderEPmsi(finess, Annee, 0, this.StatutEtablissement, "mco", this._repertoiresauvegardeArchive);
                            if (ret.StartsWith("Erreur:"))
                            {
                                MessageBox.Show(ret + ". Les résultats du tirage au sort des dossiers ne se feront pas à partir de cette archive.", "Erreur", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                LotasException lotasEx = new LotasException(ret, string.Empty, null, "TraitementFichierRsfToLotas-Finess:" + finess + "-Annee:" + Annee + "-Periode" + Periode);
                                return "99";
                            }
                            if (!String.IsNullOrEmpty(ret))
                            {
                                lof_ret.Add(ret + "out.zip");// fichier out
                                lof_ret.Add(ret + "in.zip");  // fichier in
                                if (this.Finess == String.Empty)
                                {
                                    this.Finess = finess;
                                }
                            }
                        }
                    }
                }

                // Neither the period nor period 0 gave an archive.
                if (lof_ret.Count == 0){
                    MessageBox.Show("Aucune archive exploitable n'a été trouvée !", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return "99";
                }

                // On delete le sous répertoire s'il existe avant de recréer le répertoire
                if (Directory.Exists(this.RepertoireTmp + "\\tmp\\"))
                {
                    // The tmp subfolder is emptied, deleted and recreated so that files from an
                    // earlier run do not mix with this one.
                    string[] l_all_files = Directory.GetFiles(this.RepertoireTmp + "\\tmp\\");
                    foreach(string f in l_all_files){
                        File.Delete(f);
                    }
                    Directory.Delete(this.RepertoireTmp + "\\tmp\\", true);
                }
                Directory.CreateDirectory(this.RepertoireTmp + "\\tmp\\");
                string lrsf_repertoirecible = this.RepertoireTmp + "\\tmp\\";
                
                // Boucle pour traiter chaque fichier identifié précedemment
                foreach (string fichier in lof_ret)
                {
                    // Each archive is unzipped by the Archive into the temporary directory itself,
                    // not into the tmp subfolder.
                    if (this.DezipperFichier(fichier) == true)
                    {
                        // Only top-level files with these case-sensitive suffixes are taken. The
                        // temporary directory is not emptied between archives, and a same-named
                        // file from a later archive overwrites the earlier copy in the tmp
                        // subfolder.
                        var files = Directory.GetFiles(this.RepertoireTmp, "*.*", SearchOption.TopDirectoryOnly).Where(s => s.EndsWith(".rsfa") || s.EndsWith(".ano") || s.EndsWith(".tra.txt") || s.EndsWith(".rsf.txt"));
                        if (files.Count() > 0)
                        {
                            //--------------------------------------------------
                            //    déplace les fichiers dans le dossier sortie
                            //--------------------------------------------------
                            string lrsf_fichiersource = string.Empty;
                            string lrsf_fichiercible = string.Empty;
                            foreach (string file in files)
                            {
                                lrsf_fichiersource = file;
                                string nomfic = Path.GetFileName(file);
                                lrsf_fichiercible = Path.Combine(lrsf_repertoirecible, nomfic);
                                // Ecrase les fichiers s'il n'existent déjà
                                File.Copy(lrsf_fichiersource, lrsf_fichiercible, true);

                            }
                        }
                    }
                }
                // lof_ret cannot be empty here, since that case returned above, so the value is
                // the requested period, or 0 when only period-0 archives were found.
                if (lof_ret.Count() > 0)
                {
                    return Periode.ToString();
                }
                else
                    return "99";

            }
            catch (Exception e)
            {
                // Any exception, including a file or folder error, ends the method with "99"; the
                // LotasException is built only to trace it.
                LotasException lotasEx = new LotasException(e.Message, e.StackTrace, e, "TraitementFichierRsfToLotas-Finess:" + this.Finess + "-Annee:" + Annee + "-Periode" + Periode);
                return "99";
            }

        }

    }

    /// <summary>
    /// Gestion du fichier d'archives d'un etablissement
    /// </summary>
    public class TraitementRSS
    {
        #region Variables
        /// <summary>
        /// Unlike TraitementRSF, the getters return the paths as stored. Paths built from
        /// _repertoiretmp append "tmp\\" with no separator, so a value ending in a backslash such
        /// as C:\work\ gives C:\work\tmp\.
        /// </summary>
        private string _repertoiresauvegarde;
        private string _repertoiretmp;
        #endregion

        /// <summary>
        /// TraitementFichierRsaToLotas reads its own Finess parameter, not this property.
        /// </summary>
        public string Finess
        {
            get ;
            set ;
        }

        // Répertoire positionné de manière dynamique
        public string RepertoireSauvegarde
        {
            get { return _repertoiresauvegarde; }
            // Also hands the path to the Archive used by VerifSignature and DezipperFichier.
            set
            {
                _repertoiresauvegarde = value;
                _archive.DossierSauvegarde = value;
            }
        }

        // Répertoire temporaire positionné de manière dynamique
        public string RepertoireTmp {
            get { return _repertoiretmp; }
            set
            {
                _repertoiretmp = value;
                _archive.RepertoireTmp = value;
                }
        }

        public Statut StatutEtablissement { get; set; }

        // Chaine brute du répertoire contenant les archives
        public string RepertoireSauvegardeArchive { get; set; }

        /// <summary>
        /// Static and shared by every instance; TraitementFichierRsaToLotas writes the period it
        /// used into it.
        /// </summary>
        public static string PeriodeTiree { get; set; }

        //
        // Gestion d'une archive ePMSI
        //
        private Archive _archive = new Archive();

        //---------------------------------------------
        // Constructeur 
        //---------------------------------------------

        public TraitementRSS() { }

        //--------------------------------------------------------
        //    Verification le fichier est en sauvegarde
        //    ----------------------------------------------------------------      
        public string VerifSignature(string Finess, string Annee, string Periode, string signature)
        {
            try
            {
                // Asks the Archive to look up a backup matching the facility, year, period and
                // signature. Any exception gives null.
                return _archive.SearchBackUpFile(Finess, Annee, Periode, signature);
            }
            catch (Exception e)
            {
                // Trace dans un fichier la méthode
                LotasException lotasEx = new LotasException(e.Message, e.StackTrace, e, new StackFrame().GetMethod().Name + " - Finess:" + Finess + " - Annee:" + Annee + " - Periode:" + Periode + " - Signature:" + signature);
                return null;
            }

        }

        //---------------------------------------------
        // Dezip d'un fichier
        //---------------------------------------------
        public bool DezipperFichier(string nomfichier)
        {
            bool retour = false;
            try
            {
                // Returns the Archive result; any exception is traced and gives false.
                retour = _archive.DezipperFichier(nomfichier);
            }
            catch (Exception e)
            {
                // Trace dans un fichier la méthode
                LotasException lotasEx = new LotasException(e.Message, e.StackTrace, e, new StackFrame().GetMethod().Name + " - " + nomfichier);
                retour = false;
            }

            return retour;
        }

        /// <summary>
        /// Permet de générer les fichiers nécessaires pour le traitement "Rsa" 
        /// </summary>
        /// <returns>
        ///<list type="bullet">
        ///<item>true : Le traitement c'est effectué avec succès</item>
        ///<item>false: Le traitement a été interrompu</item>
        ///</list>
        /// </returns>
        public bool TraitementFichierRsaToLotas(string Finess, int Annee, int Periode, string ficSignature)
        {
            // Returns true once the .rsa, .tra.txt and .ano files of the chosen archive have been
            // copied into the tmp subfolder and their paths stored in settings. Otherwise it
            // returns false: when no archive is usable, when ImporterSrv reports an error, or
            // after any exception, including one thrown by a failed unzip.
            LogManager.trace("Début du traitement des fichier Rsa pour Lotas");
            string ret = string.Empty;
            try
            {/// Les fichiers à extraire ( node constitué de 27 caractères ex: 920114873.2017.8.20171220125119315.OUT.ZIP   )
                /// Il faut sélectionner le bon mois et la bonne période

                // Recuperation des archives les plus récentes dans le répetoire qui les contient
                ImporterSrv imp_ = new ImporterSrv();
                imp_.RepTrav = this.RepertoireTmp;
                string mode = String.Empty;
                // Contains tests for a substring of the joined text, so any Finess found inside
                // it, including an empty string, takes this branch. That branch skips ImporterSrv
                // and uses the first *.in.zip file in the archive folder.
                if ("992156026;991156027;991541111;992541110;000000001;000000002".Contains(Finess))
                {
                    var fichiersInOutZip = Directory.GetFiles(this.RepertoireSauvegardeArchive, "*.in.zip");
                    // Removing the last six characters, "in.zip", leaves a prefix that ends with a
                    // dot, so "out.zip" can be appended: X.in.zip gives X., then X.out.zip.
                    ret = fichiersInOutZip[0].Substring(0, fichiersInOutZip[0].Length - 6); // supprime in.zip
                }
                else
                {
                    ret = imp_.RecupereFichierValiderEPmsi(Finess, Annee, Periode, this.StatutEtablissement, "mco", this.RepertoireSauvegardeArchive);
                }

                // The error text is kept so that it can be reported if the period-0 fallback fails
                // as well.
                if (ret.StartsWith("Erreur:"))
                {
                    mode = ret;
                }

                // Cas de basculement sur période 0
                Periode0 period0 = new Periode0();
                if (string.IsNullOrEmpty(ret) || ret.StartsWith("Erreur:"))
                {
                    // When the period gives nothing, period 0 is tried only if
                    // AutorisationPeriode0 allows it for this facility. Periode is set to 0 before
                    // the result is known, and failure there ends the method with a message box.
                    if (period0.AutorisationPeriode0(Finess, Quatevia.Outils.ParamRep.Properties.Settings.Default.RepertoireTravail))
                    {
                        ret = imp_.RecupereFichierValiderEPmsi(Finess, Annee, 0, this.StatutEtablissement, "mco", this.RepertoireSauvegardeArchive);
                        Periode = 0;
                        if (ret.StartsWith("Erreur:"))
                        {
                            mode = mode + ret;
                        }
                        if (string.IsNullOrEmpty(ret) || ret.StartsWith("Erreur:"))
                        {
                            MessageBox.Show("Aucune archive exploitable n'a été trouvée !", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            LogManager.trace("Fin du traitement des fichier Rsa pour Lotas : Aucune archive exploitable n'a été trouvée !");
                            return false;
                        }
                    }
                }
                // Reached with an empty or failed result when period 0 was not allowed. mode is
                // empty when ImporterSrv returned an empty string without any error text.
                if (string.IsNullOrEmpty(ret) || ret.StartsWith("Erreur:"))
                {
                    LotasException lotasEx = new LotasException(mode, string.Empty, null, new StackFrame().GetMethod().Name + " - Finess : " + Finess + "- Annee : " + Annee + "- Periode : " + Periode);
                    LogManager.trace("Fin du traitement des fichier Rsa pour Lotas : " + mode);
                    return false;
                }
                else
                {
                    PeriodeTiree = Periode.ToString();
                    // Only the out.zip archive is unzipped here. A failure is thrown so that the
                    // catch below logs it and returns false.
                    if (this.DezipperFichier(ret + "out.zip") == false)
                    {
                        LogManager.trace(String.Format(Resources.Log.ERR_DEZIP_FICHIER, ret + "out.zip"));
                        throw new Exception(String.Format(Resources.Log.ERR_DEZIP_FICHIER, ret + "out.zip" ));
                    }
                    LogManager.trace("1-Dezippage du fichier dont la signature correspond: " + ret +"out.zip");

                    // The file list is taken right after the unzip. Sorting it by name means that
                    // when several files share a suffix, the last one in that order sets the
                    // stored setting.
                    string[] files = Directory.GetFiles(this._repertoiretmp);
                    if (files.Length == 0)
                    {
                        LogManager.trace(String.Format(Resources.Log.AUCUN_FICHIER, _repertoiretmp));
                        throw new Exception(String.Format(Resources.Log.AUCUN_FICHIER, _repertoiretmp));
                    }
                    LogManager.trace("2-Répertoire de travail " + _repertoiretmp + " avec " + files.Length.ToString() + " fichiers");
                    Array.Sort(files);

                    // Suppression du répertoire existant de sortie
                    if (Directory.Exists(this._repertoiretmp + "tmp\\"))
                    {
                        string[] file = Directory.GetFiles(this._repertoiretmp + "tmp\\");
                        foreach (string f in file)
                        {
                            File.Delete(f);
                        }
                        Directory.Delete(this._repertoiretmp + "tmp\\", true);
                    }
                    // The tmp subfolder is created again, empty, before the copies.
                    Directory.CreateDirectory(this._repertoiretmp + "tmp\\");

                    // Boucle pour traiter chaque fichier identifié précedemment
                    foreach (string fichier in files)
                    {
                        // Each .rsa, .tra.txt and .ano file is copied into the tmp subfolder,
                        // replacing any copy already there, and its path is stored in the matching
                        // setting (fichierRSA, fichierTRA or fichierANO).
                        FileInfo fi = new FileInfo(fichier);
                        if (fi.Name.EndsWith(".rsa"))
                        {
                            if (File.Exists(this._repertoiretmp + "tmp\\" + fi.Name))
                            {
                                File.Delete(this._repertoiretmp + "tmp\\" + fi.Name);
                            }
                            File.Copy(fichier, this._repertoiretmp + "tmp\\" + fi.Name);
                            Properties.Settings.Default.fichierRSA = this._repertoiretmp + "tmp\\" + fi.Name;
                        }
                        else if (fi.Name.EndsWith(".tra.txt"))
                        {
                            if (File.Exists(this._repertoiretmp + "tmp\\" + fi.Name))
                            {
                                File.Delete(this._repertoiretmp + "tmp\\" + fi.Name);
                            }
                            File.Copy(fichier, this._repertoiretmp + "tmp\\" + fi.Name);
                            Properties.Settings.Default.fichierTRA = this._repertoiretmp + "tmp\\" + fi.Name;
                        }
                        else if (fi.Name.EndsWith(".ano"))
                        {
                            if (File.Exists(this._repertoiretmp + "tmp\\" + fi.Name))
                            {
                                File.Delete(this._repertoiretmp + "tmp\\" + fi.Name);
                            }
                            File.Copy(fichier, this._repertoiretmp + "tmp\\" + fi.Name);
                            Properties.Settings.Default.fichierANO = this._repertoiretmp + "tmp\\" + fi.Name;
                        }
                        else
                        {
                            // Every other file unzipped into the temporary directory is deleted.
                            File.Delete(fichier);
                        }
                    }
                }
                LogManager.trace("Fin du traitement des fichier Rsa pour Lotas");
                return true ;
            }
            catch (Exception e)
            {
                // Any exception, including those thrown above, is logged and traced, and ends the
                // method with false.
                LogManager.trace("Fin du traitement des fichier Rsa pour Lotas : " + e.Message);
                LotasException lotasEx = new LotasException(e.Message, e.StackTrace, e, new StackFrame().GetMethod().Name + "-Finess:" + Finess + "-Annee:" + Annee + "-Periode" + Periode);
                return false;
            }

        }

    }
}
