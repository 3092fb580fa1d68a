using System.Collections.Generic;
using System.IO;

namespace Quatevia.ePOP3
{
    /// <summary>
    /// A basket of files to send: the files are written to the folder the user chose.
    /// </summary>
    public class Basket
    {
        private readonly List<string> _fichiers = new List<string>();

        public string Nom { get; private set; }

        public Basket(string nom)
        {
            Nom = nom;
        }

        public void AddFile(string fichier)
        {
            if (!File.Exists(fichier))
                throw new FileNotFoundException("Fichier introuvable : " + fichier, fichier);
            _fichiers.Add(fichier);
        }

        /// <summary>
        /// Copies the basket's files into the folder, replacing files of the same name.
        /// </summary>
        public void Export(string dossier)
        {
            Directory.CreateDirectory(dossier);
            foreach (string fichier in _fichiers)
                File.Copy(fichier, Path.Combine(dossier, Path.GetFileName(fichier)), true);
        }
    }
}
