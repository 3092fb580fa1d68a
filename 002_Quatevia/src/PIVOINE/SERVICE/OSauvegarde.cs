using System;
using System.IO;
using QUATEVIA.API.PP.Commun.Utils;

namespace Quatevia.PIVOINE.SERVICE
{
    /// <summary>
    /// Classe qui crée un fichier zip à partir de fichiers ( .Zip)
    /// Le répertoire de sauvegarde doit comporter un sous répertoire IN et un sous répertoire OUT
    /// Tout fichier se trouvant dans ce répertoire est automatiquement ajouté à la procédure de sauvegarde
    /// Pour ajouter un fichier au sous répertoire IN, il suffit d'utiliser la méthode AjoutZipIn.
    /// </summary>
    public class OSauvegarde
    {

        private string strNomZipIn;
        private string strNomZipOut;

        private string strNomFichierBox;
        private string strPrefixe;
        private string strDirSauvegarde;


        /// <summary>
        /// Constructeur de la classe. 
        /// </summary>
        public OSauvegarde()
        {

        }

        /// <summary>
        /// Méthode qui va nous  permettre d'initialiser la classe de sauvegarde avec les paramètres necessaires.
        /// Une fois la classe initialisée, il suffit d'appliquer les méthodes AjoutZip et CreaSauvegarde pour sauvegarder les données. 
        /// </summary>
        /// <param name="sDirCur">Dossier contenant deux sous répertoires (in et out par exemple), contenant les fichiers ZIP à sauvegarder </param>
        /// <param name="sParametres">Préfixe du fichier ZIP qui sera créé</param>
        public void MajParam(string sDirCur, string sParametres)
        {
            // The timestamp changes only once per second, so two runs in the same second with the
            // same prefix produce the same zip names.
            string sNumBox = GetNumBox();
            string sNomFichierBox = sParametres + "." + sNumBox;

            // Names take the form prefix.timestamp.in.zip and prefix.timestamp.out.zip, with the
            // leading separator kept as part of the name.
            strNomZipIn = @"/" + sNomFichierBox + ".in.zip";
            strNomZipOut = @"/" + sNomFichierBox + ".out.zip";

            strNomFichierBox = sNomFichierBox;
            strPrefixe = sParametres;
            strDirSauvegarde = sDirCur;

            // The root and its in and out subfolders are created here, so that CreaSauvegarde finds
            // both even when only one kind of file was added.
            if (!Directory.Exists(strDirSauvegarde))
                Directory.CreateDirectory(strDirSauvegarde);
            Directory.CreateDirectory(strDirSauvegarde + "/in");
            Directory.CreateDirectory(strDirSauvegarde + "/out");
        }



        private string GetNumBox()
        {

            char[] cDateSeparator = new char[2];
            cDateSeparator[0] = '/';
            cDateSeparator[1] = ':';
            DateTime dt = DateTime.Now;

            // The date is written day, month and year with '/' whatever the current culture, so
            // the split always gives three parts. Example: 5 March, the year, and a time of
            // 14:07:09 give 05 + 03 + the year + 140709, fourteen digits.
            String[] sDate = dt.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).Split(cDateSeparator);

            string sRetour = sDate[0].PadLeft(2, '0') +
            sDate[1].PadLeft(2, '0') +
            sDate[2].PadLeft(4, '0') +
            dt.Hour.ToString().PadLeft(2, '0') +
            dt.Minute.ToString().PadLeft(2, '0') +
            dt.Second.ToString().PadLeft(2, '0');
            return sRetour;
        }

        /// <summary>
        /// Méthode qui effecture la procédure de sauvegarde. Cette méthode doit être appelée en fin de traitement avec les méhodes d'ajout de fichiers. 
        /// </summary>
        public void CreaSauvegarde()
        {
            // Any failure is rethrown as a plain Exception whose message starts with "Sauvegarde".
            // The inner stack trace is not kept.
            try
            {

                QuateviaZipNetLib oZip = new QuateviaZipNetLib();
                oZip.ZipFileName = strDirSauvegarde + "/" + strNomZipIn;
                oZip.OutputFolder = strDirSauvegarde;

                // This must run before Dispose, which deletes both subfolders.
                foreach (string sFc in Directory.GetFiles(strDirSauvegarde + "/in"))
                {
                    oZip.AddFileToZip(sFc);
                }

                oZip.Zip();


                QuateviaZipNetLib oZipOut = new QuateviaZipNetLib();

                // Files of the out subfolder go to a second archive. AjoutZipOut has already left
                // out .zip files.
                foreach (string sFc in Directory.GetFiles(strDirSauvegarde + "/out"))
                {
                    oZipOut.AddFileToZip(sFc);
                }
                oZipOut.ZipFileName = strDirSauvegarde + "/" + strNomZipOut;
                oZipOut.Zip();

            }
            catch (Exception exc)
            {
                throw new Exception("Sauvegarde" + Environment.NewLine + exc.Message);
            }
        }



        /// <summary>
        /// Méthode qui va nous permettre d'ajouter un fichier dans le sauvegarde du repoertoire IN. toute l'arborescence sera ignorée.
        /// </summary>
        /// <param name="sFicIn">Fichier à sauvegarder</param>

        public void AjoutZipIn(string sFicIn)
        {
            FileInfo oFic = new FileInfo(sFicIn);
            string strDir = strDirSauvegarde + "/in";
            if (!Directory.Exists(strDir))
                Directory.CreateDirectory(strDir);


            // File.Copy does not overwrite, so adding two files with the same name throws.
            File.Copy(sFicIn, strDir + "/" + strPrefixe + "." + oFic.Name);

        }


        /// <summary>
        /// Méthode qui va nous permettre d'ajouter un fichier dans le sauvegarde du repoertoire OUT. toute l'arborescence sera ignorée.
        /// </summary>
        /// <param name="sFicOut">Fichier à sauvegarder</param>
        /// <param name="bRenommage">Si True : Le fichier sera ajouté avec le préfixe spécifié dans l'initialisation (MajParam), sinon il sera ajouté avec son nom d'origine</param>    
        public void AjoutZipOut(string sFicOut, bool bRenommage)
        {
            FileInfo oFic = new FileInfo(sFicOut);
            string strDir = strDirSauvegarde + "/out";
            if (!Directory.Exists(strDir))
                Directory.CreateDirectory(strDir);

            // Zip files are skipped without notice. The extension test is case-sensitive, so
            // ".ZIP" is still copied.
            if (oFic.Extension != ".zip")
            {
                if (bRenommage)
                    File.Copy(sFicOut, strDir + "/" + strPrefixe + "." + oFic.Name);
                else
                    File.Copy(sFicOut, strDir + "/" + oFic.Name);
            }

        }

        /// <summary>
        /// Méthode qui supprime les fichiers temporaires 
        /// </summary>
        public void Dispose()
        {
            strNomFichierBox = null;
            strNomZipIn = null;
            strNomZipOut = null;
            strPrefixe = null;



            // Only top-level files are removed, and Directory.Delete is not recursive, so it
            // throws if a subfolder exists. The zip archives in the root are kept. After this call
            // MajParam must run again before any other method.
            if (Directory.Exists(strDirSauvegarde + "/out"))
            {
                foreach (string sFcTmp in Directory.GetFiles(strDirSauvegarde + "/out"))
                {
                    File.Delete(sFcTmp);
                }
                Directory.Delete(strDirSauvegarde + "/out");
            }

            if (Directory.Exists(strDirSauvegarde + "/in"))
            {
                foreach (string sFcTmp in Directory.GetFiles(strDirSauvegarde + "/in"))
                {
                    File.Delete(sFcTmp);
                }
                Directory.Delete(strDirSauvegarde + "/in");
            }

            strDirSauvegarde = null;
        }




    }
}
