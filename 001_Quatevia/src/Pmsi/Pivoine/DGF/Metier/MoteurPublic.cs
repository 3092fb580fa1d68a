/*
 * Keeps the state of one processing run in static fields: identifiers, input file paths, step
 * flags, counters and the record lists in progress. It passes some of these values on to the
 * PivoineOQN engine. InitialiserRep builds the working paths under Rep.Travail and creates the
 * folders. NettoyageRepAvantTraitement empties some of those folders, so it depends on those paths
 * being built first. Initialiser resets the run state and clears the step flags, and Lancer
 * refuses to run until other code sets them. GenererFichierExport names its archive from the root
 * that Initialiser builds. Errors inside each method's try block are shown in a message box and
 * turned into a false result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Quatevia.ePOP3;
using Quatevia.Pmsi.Pivoine.DGF.Metier.Formats;
using Quatevia.PIVOINE.COMMON;

namespace Quatevia.Pmsi.Pivoine.DGF.Metier
{
    /// <summary>
    /// Every member is static, so the whole process shares one set of run values, and a second run
    /// overwrites the first.
    /// </summary>
    public class MoteurPublic
    {
        /// <summary>
        /// Backing fields for the static properties below. Initialiser resets the flags, the
        /// identifiers, the current lists and the four error counters. It leaves the file paths,
        /// the signatures, the archive name and the other counters as they were.
        /// </summary>
        private static string _chaineSignatureVersion;
        private static string _chaineNoFiness;
        private static string _chaineNoFinessGeo;
        private static string _chaineAnnee;
        private static string _chainePeriode;
        private static string _chaineRacineNomTraitement;
        /// <summary>
        /// These hold input paths. FichierRPS and FichierRPA also copy their value into the
        /// PivoineOQN engine when set.
        /// </summary>
        private static string _fichierRPS;
        private static string _fichierAnoHosp;
        private static string _fichierHospPmsi;
        private static string _fichierRPA;
        /// <summary>
        /// Step flags. Initialiser sets BoolTraitementOk to true and the other three to false.
        /// Lancer then goes ahead only if both RPS and Chainage are true, or if RPA is true.
        /// </summary>
        private static bool _boolTraitementOk;
        private static bool _boolTraitementRPS;
        private static bool _boolTraitementChainage;
        private static bool _boolTraitementRPA;
        private static string _fichierAno;
        private static string _fichierTRA;
        private static string _chaineSignatureDatim;
        /// <summary>
        /// Initialiser does not reset these counters, so each keeps whatever value was last
        /// assigned to it, possibly from an earlier run.
        /// </summary>
        private static int _entierNbNumAnoDistincts;
        private static int _entierNbNumAnoDistinctssXX;
        private static int _entierNbAnoExp;
        private static int _entierAnoChaines;
        private static int _entierNbAnoHospLus;
        private static int _entierNbHospPmsiLus;
        private static int _entierNbHospPmsiTt;
        private static int _entierNbPatientsTt;
        private static int _entierNbPatientsTtTsCROK;
        private static int _entierNbSejAvPatientsTtTsCROK;
        private static int _nbRpsErrFormat;
        private static int _nbRpsHorsPeriode;
        private static string _nomArchiveCourante;
        /// <summary>
        /// Lists of the records and errors in progress. Initialiser replaces each one with a new
        /// empty list, so any list reference taken before that call no longer follows the engine's
        /// state.
        /// </summary>
        private static List<HOSP_PMSI> _lstHPCurr;
        private static List<ErrHOSP_PMSI> _lstErrHPCurr;
        private static List<ANO_HOSP> _lstAHCurr;
        private static List<ErrANO_HOSP> _lstErrAHCurr;
        /// <summary>
        /// Error counts split into blocking and non-blocking, for each of the two input kinds.
        /// Initialiser sets all four back to zero.
        /// </summary>
        private static int _nbErrRpsBlq;
        private static int _nbErrRpsNonBlq;
        private static int _nbErrRaaBlq;
        private static int _nbErrRaaNonBlq;
        private static List<ANO_PMSI> _lstANO_PMSICurr;
        private static List<ANO> _lstANOCurr;
        public static string ChaineSignatureVersion
        {
            get
            {
                return _chaineSignatureVersion;
            }
            set
            {
                _chaineSignatureVersion = value;
            }
        }
        public static string ChaineNoFiness
        {
            get
            {
                return _chaineNoFiness;
            }
            set
            {
                _chaineNoFiness = value;
            }
        }
        public static string ChaineNoFinessGeo
        {
            get
            {
                return _chaineNoFinessGeo;
            }
            set
            {
                _chaineNoFinessGeo = value;
            }
        }
        public static string ChaineAnnee
        {
            get
            {
                return _chaineAnnee;
            }
            set
            {
                _chaineAnnee = value;
            }
        }
        public static string ChainePeriode
        {
            get
            {
                return _chainePeriode;
            }
            set
            {
                _chainePeriode = value;
            }
        }
        /// <summary>
        /// Set only by Initialiser, as finess.annee.periode: with finess "X", annee "Y" and periode
        /// "Z" it becomes "X.Y.Z". GenererFichierExport appends ".rimp.zip" to this value to find
        /// the archive.
        /// </summary>
        public static string ChaineRacineNomTraitement
        {
            get
            {
                return _chaineRacineNomTraitement;
            }
            set
            {
                _chaineRacineNomTraitement = value;
            }
        }
        /// <summary>
        /// The setter first writes the path to the PivoineOQN engine's FicRPS and then stores it
        /// here, so both engines read the same file path.
        /// </summary>
        public static string FichierRPS
        {
            get
            {
                return _fichierRPS;
            }
            set
            {
                Quatevia.Pmsi.PivoineOQN.Metier.Moteur.FicRPS = value;
                _fichierRPS = value;
            }
        }
        public static string FichierAnoHosp
        {
            get
            {
                return _fichierAnoHosp;
            }
            set
            {
                _fichierAnoHosp = value;
            }
        }
        public static string FichierHospPmsi
        {
            get
            {
                return _fichierHospPmsi;
            }
            set
            {
                _fichierHospPmsi = value;
            }
        }
        /// <summary>
        /// The other engine calls this input RAA, so the path goes to its FicRAA before being
        /// stored here.
        /// </summary>
        public static string FichierRPA
        {
            get
            {
                return _fichierRPA;
            }
            set
            {
                Quatevia.Pmsi.PivoineOQN.Metier.Moteur.FicRAA = value;
                _fichierRPA = value;
            }
        }
        public static bool BoolTraitementOk
        {
            get
            {
                return _boolTraitementOk;
            }
            set
            {
                _boolTraitementOk = value;
            }
        }
        public static bool BoolTraitementRPS
        {
            get
            {
                return _boolTraitementRPS;
            }
            set
            {
                _boolTraitementRPS = value;
            }
        }
        public static bool BoolTraitementChainage
        {
            get
            {
                return _boolTraitementChainage;
            }
            set
            {
                _boolTraitementChainage = value;
            }
        }
        public static bool BoolTraitementRPA
        {
            get
            {
                return _boolTraitementRPA;
            }
            set
            {
                _boolTraitementRPA = value;
            }
        }
        public static string FichierAno
        {
            get
            {
                return _fichierAno;
            }
            set
            {
                _fichierAno = value;
            }
        }
        public static string FichierTRA
        {
            get
            {
                return _fichierTRA;
            }
            set
            {
                _fichierTRA = value;
            }
        }
        public static string ChaineSignatureDatim
        {
            get
            {
                return _chaineSignatureDatim;
            }
            set
            {
                _chaineSignatureDatim = value;
            }
        }
        public static int EntierNbNumAnoDistincts
        {
            get
            {
                return _entierNbNumAnoDistincts;
            }
            set
            {
                _entierNbNumAnoDistincts = value;
            }
        }
        public static int EntierNbNumAnoDistinctssXX
        {
            get
            {
                return _entierNbNumAnoDistinctssXX;
            }
            set
            {
                _entierNbNumAnoDistinctssXX = value;
            }
        }
        public static int EntierNbAnoExp
        {
            get
            {
                return _entierNbAnoExp;
            }
            set
            {
                _entierNbAnoExp = value;
            }
        }
        public static int EntierAnoChaines
        {
            get
            {
                return _entierAnoChaines;
            }
            set
            {
                _entierAnoChaines = value;
            }
        }
        public static int EntierNbAnoHospLus
        {
            get
            {
                return _entierNbAnoHospLus;
            }
            set
            {
                _entierNbAnoHospLus = value;
            }
        }
        public static int EntierNbHospPmsiLus
        {
            get
            {
                return _entierNbHospPmsiLus;
            }
            set
            {
                _entierNbHospPmsiLus = value;
            }
        }
        public static int EntierNbHospPmsiTt
        {
            get
            {
                return _entierNbHospPmsiTt;
            }
            set
            {
                _entierNbHospPmsiTt = value;
            }
        }
        public static int EntierNbPatientsTt
        {
            get
            {
                return _entierNbPatientsTt;
            }
            set
            {
                _entierNbPatientsTt = value;
            }
        }
        public static int EntierNbPatientsTt_TsCROK
        {
            get
            {
                return _entierNbPatientsTtTsCROK;
            }
            set
            {
                _entierNbPatientsTtTsCROK = value;
            }
        }
        public static int EntierNbSejAvPatientsTt_TsCROK
        {
            get
            {
                return _entierNbSejAvPatientsTtTsCROK;
            }
            set
            {
                _entierNbSejAvPatientsTtTsCROK = value;
            }
        }
        public static int NB_RPS_ERRFORMAT
        {
            get
            {
                return _nbRpsErrFormat;
            }
            set
            {
                _nbRpsErrFormat = value;
            }
        }
        public static int NB_RPS_HORSPERIODE
        {
            get
            {
                return _nbRpsHorsPeriode;
            }
            set
            {
                _nbRpsHorsPeriode = value;
            }
        }
        public static string NomArchiveCourante
        {
            get
            {
                return _nomArchiveCourante;
            }
            set
            {
                _nomArchiveCourante = value;
            }
        }
        public static List<HOSP_PMSI> LstHPCurr
        {
            get
            {
                return _lstHPCurr;
            }
            set
            {
                _lstHPCurr = value;
            }
        }
        public static List<ErrHOSP_PMSI> LstErrHPCurr
        {
            get
            {
                return _lstErrHPCurr;
            }
            set
            {
                _lstErrHPCurr = value;
            }
        }
        public static List<ANO_HOSP> LstAHCurr
        {
            get
            {
                return _lstAHCurr;
            }
            set
            {
                _lstAHCurr = value;
            }
        }
        public static List<ErrANO_HOSP> LstErrAHCurr
        {
            get
            {
                return _lstErrAHCurr;
            }
            set
            {
                _lstErrAHCurr = value;
            }
        }
        public static int NbErrRpsBlq
        {
            get
            {
                return _nbErrRpsBlq;
            }
            set
            {
                _nbErrRpsBlq = value;
            }
        }
        public static int NbErrRpsNonBlq
        {
            get
            {
                return _nbErrRpsNonBlq;
            }
            set
            {
                _nbErrRpsNonBlq = value;
            }
        }
        public static int NbErrRaaBlq
        {
            get
            {
                return _nbErrRaaBlq;
            }
            set
            {
                _nbErrRaaBlq = value;
            }
        }
        public static int NbErrRaaNonBlq
        {
            get
            {
                return _nbErrRaaNonBlq;
            }
            set
            {
                _nbErrRaaNonBlq = value;
            }
        }
        public static List<ANO_PMSI> LstANO_PMSICurr
        {
            get
            {
                return _lstANO_PMSICurr;
            }
            set
            {
                _lstANO_PMSICurr = value;
            }
        }
        public static List<ANO> LstANOCurr
        {
            get
            {
                return _lstANOCurr;
            }
            set
            {
                _lstANOCurr = value;
            }
        }
        /// <summary>
        /// Resets the run state and then initialises the PivoineOQN engine's quality control with
        /// the four file paths and the two combo boxes. There is no try block here, so an exception
        /// from the other engine reaches the caller. When the method completes it returns true. It
        /// does not set the FichierRPS or FichierRPA properties, and it leaves ChaineNoFinessGeo
        /// untouched.
        /// </summary>
        public static bool Initialiser(string FichierRPS, string fichierRAA, string fichierANOH, string fichierHOSPP, string finess, string annee, string periode, ComboBox cbxannee, ComboBox cbxperiode)
        {
            // The run is marked OK and no step is marked done yet, so Lancer cannot succeed until
            // the RPS and Chainage flags, or the RPA flag, are set to true.
            BoolTraitementOk = true;
            BoolTraitementRPS = false;
            BoolTraitementRPA = false;
            BoolTraitementChainage = false;
            ChaineNoFiness = finess;
            ChaineAnnee = annee;
            ChainePeriode = periode;
            // The root is built after the three values above have been stored, because it reads
            // them back through the properties.
            ChaineRacineNomTraitement = ChaineNoFiness + "." + ChaineAnnee + "." + ChainePeriode;
            // Each list below is replaced with a new empty list rather than cleared in place.
            LstAHCurr = null;
            LstAHCurr = new List<ANO_HOSP>();
            LstErrAHCurr = null;
            LstErrAHCurr = new List<ErrANO_HOSP>();
            NbErrRpsBlq = 0;
            NbErrRpsNonBlq = 0;
            NbErrRaaBlq = 0;
            NbErrRaaNonBlq = 0;
            LstHPCurr = null;
            LstHPCurr = new List<HOSP_PMSI>();
            LstErrHPCurr = null;
            LstErrHPCurr = new List<ErrHOSP_PMSI>();
            LstANO_PMSICurr = null;
            LstANO_PMSICurr = new List<ANO_PMSI>();
            LstANOCurr = null;
            LstANOCurr = new List<ANO>();
            // The parameter named FichierRPS hides the static property of the same name inside
            // this method, so this call passes the argument and not the stored path. The two
            // remaining file arguments are passed as empty strings.
            Quatevia.Pmsi.PivoineOQN.Metier.Moteur.InitialiserControleQualite(FichierRPS, fichierRAA, fichierANOH, fichierHOSPP, string.Empty, string.Empty, cbxannee, cbxperiode);
            // The other engine has separate legal and plain FINESS fields, and both get the same
            // number here.
            Quatevia.Pmsi.PivoineOQN.Metier.Moteur.ChaineNoFinessJur = finess;
            Quatevia.Pmsi.PivoineOQN.Metier.Moteur.ChaineNoFiness = finess;
            // le statut est séparé pour toutes les entrées donc CF ne seront plus testés pour PIVOINE, on a pris la valeur public
            Quatevia.Pmsi.PivoineOQN.Metier.Moteur.ChaineStatut = "1";
            return true;
        }
        
        /// <summary>
        /// Runs the final stage: the file backup, then the ePOP3 archive. It returns false if the
        /// backup fails, if the archive step reports failure, or if the step flags were never set.
        /// Any exception, including the one it throws itself, is caught here and shown to the user,
        /// so this method does not throw to its caller.
        /// </summary>
        public static bool Lancer()
        {
            try
            {
                // With RPS true, Chainage false and RPA false, the condition is false and the
                // exception below is raised. With RPS false and RPA true, it is true whatever the
                // value of Chainage.
                if ((BoolTraitementRPS && BoolTraitementChainage) || BoolTraitementRPA == true)
                {
                    // The backup runs before the archive is created, and if it fails the method
                    // stops here, so no archive is made from files that were not backed up.
                    if (Sauvegarde.SauvegardeFichiersTraitement() == false)
                    {
                        return false;
                    }


                    // The result of the archive creation becomes this method's result.
                    if (Export.GenererZip.CreaZipEpop3() == true)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // This exception is caught by the handler below. The user sees its text after
                    // the generic backup and export prefix, and the method returns false.
                    throw new Exception("Le traitement n'a pas été effectué en conformité avec le mode d'utilisation, veuillez refaire le traitement");
                }
            }
            catch (Exception e)
            {
                // The message is the generic prefix, a blank line, and then the text of the
                // exception.
                string msgErr = "Un problème s'est produit lors de la sauvegarde ou de la création du fichier d'export. L'erreur est la suivante : ";
                msgErr += Environment.NewLine;
                msgErr += Environment.NewLine;
                msgErr += e.Message;

                MessageBox.Show(msgErr, "PIVOINE - Sauvegarde et création de l'export", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// This builds every working path under Rep.Travail, each one ending with a separator, and
        /// creates any folder that is missing. Rep.Sauvegarde is created here but its path is not
        /// built here, so it must already be set. Rep.Bd gets a path but no folder is created for
        /// it. Any exception is shown to the user and turned into a false result.
        /// </summary>
        public static bool InitialiserRep()
        {
            try
            {
                // Paths are joined with "/" after Rep.Travail. With Rep.Travail set to "T", Wks
                // becomes "T/wks/" and WksTmp becomes "T/wks/tmp/".
                Rep.Wks = Rep.Travail + @"/" + "wks" + @"/";
                Rep.WksSauvIn = Rep.Travail + @"/" + "wks" + @"/" + "sauvin" + @"/";
                Rep.WksSauvOut = Rep.Travail + @"/" + "wks" + @"/" + "sauvout" + @"/";
                Rep.WksTmp = Rep.Travail + @"/" + "wks" + @"/" + "tmp" + @"/";
                Rep.Log = Rep.Travail + @"/" + "log" + @"/";

                Rep.Export = Rep.Travail + @"/" + "export" + @"/";

                Rep.Ref = Rep.Travail + @"/" + "ref" + @"/";
                Rep.Sys = Rep.Travail + @"/" + "sys" + @"/";

                // The checks that follow create only the folders that are missing, so existing
                // folders and their contents are left alone. Directory.CreateDirectory also
                // creates any missing parent folders, so each check works on its own.
                Rep.Bd = Rep.Travail + @"/" + "bd" + @"/";

                // On vérifie si le répertoire Travail n'existe pas //
                if (!System.IO.Directory.Exists(Rep.Travail))
                {
                    // On crée le répertoire //
                    System.IO.Directory.CreateDirectory(Rep.Travail);
                }
                // On vérifie si le répertoire Wks n'existe pas //
                if (!System.IO.Directory.Exists(Rep.Wks))
                {
                    // On crée le répertoire //
                    System.IO.Directory.CreateDirectory(Rep.Wks);
                }
                // On vérifie si le répertoire WksSauvIn n'existe pas //
                if (!System.IO.Directory.Exists(Rep.WksSauvIn))
                {
                    // On crée le répertoire //
                    System.IO.Directory.CreateDirectory(Rep.WksSauvIn);
                }
                // On vérifie si le répertoire WksSauvOut n'existe pas //
                if (!System.IO.Directory.Exists(Rep.WksSauvOut))
                {
                    // On crée le répertoire //
                    System.IO.Directory.CreateDirectory(Rep.WksSauvOut);
                }
                // On vérifie si le répertoire tmp n'existe pas //
                if (!System.IO.Directory.Exists(Rep.WksTmp))
                {
                    // On crée le répertoire //
                    System.IO.Directory.CreateDirectory(Rep.WksTmp);
                }
                // On vérifie si le répertoire Sauvegarde n'existe pas //
                if (!System.IO.Directory.Exists(Rep.Sauvegarde))
                {
                    // On crée le répertoire //
                    System.IO.Directory.CreateDirectory(Rep.Sauvegarde);
                }
                // On vérifie si le répertoire Log n'existe pas //
                if (!System.IO.Directory.Exists(Rep.Log))
                {
                    // On crée le répertoire //
                    System.IO.Directory.CreateDirectory(Rep.Log);
                }
                // 20070117: création du répertoire des exports //
                if (!System.IO.Directory.Exists(Rep.Export))
                {
                    // On crée le répertoire //
                    System.IO.Directory.CreateDirectory(Rep.Export);
                }
                // On vérifie si le répertoire Sys n'existe pas //
                if (!System.IO.Directory.Exists(Rep.Sys))
                {
                    // On crée le répertoire //
                    System.IO.Directory.CreateDirectory(Rep.Sys);
                }
                // On vérifie si le répertoire Ref n'existe pas //
                if (!System.IO.Directory.Exists(Rep.Ref))
                {
                    // On crée le répertoire //
                    System.IO.Directory.CreateDirectory(Rep.Ref);
                }
                // Copies every file at the top level of the "ref" folder under Rep.Demarrage into
                // Rep.Ref, overwriting copies that already exist. Subfolders are not copied. If
                // that source folder is missing, GetFiles throws, and the handler below returns
                // false.
                String[] TFileToCopy = System.IO.Directory.GetFiles(Rep.Demarrage + @"/" + "ref");
                foreach (string FicPath in TFileToCopy)
                {
                    System.IO.FileInfo MonFichier = new System.IO.FileInfo(FicPath);
                    // Rep.Ref already ends with a separator, so the file name is simply appended
                    // to it.
                    System.IO.File.Copy(MonFichier.FullName, Rep.Ref + MonFichier.Name, true);
                }
                return true;

            }
            catch (Exception e)
            {
                string msgErr = "Un problème s'est produit lors de l'initialisation des répertoires de traitement. L'erreur est la suivante : ";
                msgErr += Environment.NewLine;
                msgErr += Environment.NewLine;
                msgErr += e.Message;

                MessageBox.Show(msgErr, "PIVOINE - Initialisation de l'application", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Empties the working, export and log folders and deletes the local database file before a
        /// new run. It gives the working root to PivoineManager between these steps. It uses the
        /// paths that InitialiserRep builds. Any exception is shown to the user and returns false.
        /// </summary>
        public static bool NettoyageRepAvantTraitement()
        {
            try
            {
                // Wks and Export are passed without an existence check, while Log is checked
                // below. These are the folders that InitialiserRep creates.
                Quatevia.Pmsi.Pivoine.DGF.Metier.Utilite.Util.SupprimeFichiers(Rep.Wks);
                Quatevia.Pmsi.Pivoine.DGF.Metier.Utilite.Util.SupprimeFichiers(Rep.Export);

                // 20081013: supprimer la base de données si elle existe //
                if (System.IO.File.Exists(Rep.Bd + "pivoine.s3db"))
                {
                    // The database file sits in Rep.Bd, a folder that InitialiserRep names but
                    // does not create. The existence check covers the case where neither the file
                    // nor the folder is there.
                    System.IO.File.Delete(Rep.Bd + "pivoine.s3db");

                }
                // 20081013: sauvegarder les chemins des répertoires de traitement par le PivoineManager //
                PivoineManager.RepTrav = Rep.Travail;
                // ReConfigure runs after RepTrav has been set to the current working root, so it
                // works with the folder just cleaned.
                PivoineManager.ReConfigure();

                
                // The log folder is emptied only if it exists, so a missing log folder does not
                // make the cleanup fail.
                if (System.IO.Directory.Exists(Rep.Log))
                {
                    Quatevia.Pmsi.Pivoine.DGF.Metier.Utilite.Util.SupprimeFichiers(Rep.Log);
                }
                    

                // Reaching this line means every step above finished without an exception.
                return true;

            }
            catch (Exception e)
            {
                string msgErr = "Un problème s'est produit lors du nettoyage des répertoires de traitement. L'erreur est la suivante : ";
                msgErr += Environment.NewLine;
                msgErr += Environment.NewLine;
                msgErr += e.Message;
                MessageBox.Show(msgErr, "PIVOINE - Initialisation de l'application", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Puts the archive Rep.Export + ChaineRacineNomTraitement + ".rimp.zip" into an ePOP3
        /// basket and exports the basket into repExport. It relies on Initialiser having set the
        /// root; with the root "X.Y.Z", the file taken is "X.Y.Z.rimp.zip" in the export folder. It
        /// returns false with a message if adding the file or exporting throws.
        /// </summary>
        public static bool GenererFichierExport(string repExport, string nomFic)
        {
            // Création du fichier zip correspondant à l'export //

            // Génération de l'objet panier ePOP3 //
            Basket PanierExport = new Basket("");
            // Ajout du(des) fichiers(s) d'export dans le backet  //
            string NomExport = Rep.Export + ChaineRacineNomTraitement + ".rimp.zip";
            // The Basket is built before this try, so only AddFile and Export are covered by the
            // handler below.
            try
            {


                PanierExport.AddFile(NomExport);
                // Génération du fichier ZIP d'export //

                // 20081013: l'export se fait dans le lieu choisi par l'utilisateur
                PanierExport.Export(repExport);

                return true;
            }
            catch (Exception ex)
            {
                // Unlike the other handlers in this class, this message puts the exception text on
                // the same line as its prefix.
                string msgErr = "Le fichier d'export n'a pas pu être généré, une erreur s'est produite : " + ex.Message;
                MessageBox.Show(msgErr, "PIVOINE - Problème de génération du fichier zip d'export", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

    }
}
