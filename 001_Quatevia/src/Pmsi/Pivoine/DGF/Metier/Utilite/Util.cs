using System.IO;

namespace Quatevia.Pmsi.Pivoine.DGF.Metier.Utilite
{
    public class Util
    {
        /// <summary>
        /// Deletes the files of the folder; its subfolders are left as they are.
        /// </summary>
        public static void SupprimeFichiers(string dossier)
        {
            foreach (string fichier in Directory.GetFiles(dossier))
                File.Delete(fichier);
        }
    }
}
