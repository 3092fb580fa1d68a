using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace QUATEVIA.API.PP.Commun.Utils
{
    /// <summary>
    /// Builds a zip archive from a list of files, each stored under its own name.
    /// </summary>
    public class QuateviaZipNetLib
    {
        private readonly List<string> _fichiers = new List<string>();

        /// <summary>The archive to write; a relative name is taken in OutputFolder.</summary>
        public string ZipFileName { get; set; }

        public string OutputFolder { get; set; }

        public void AddFileToZip(string fichier)
        {
            _fichiers.Add(fichier);
        }

        /// <summary>
        /// Writes the archive, replacing an existing one.
        /// </summary>
        public void Zip()
        {
            string archive = Path.IsPathRooted(ZipFileName) || string.IsNullOrEmpty(OutputFolder) ? ZipFileName : Path.Combine(OutputFolder, ZipFileName);
            using (FileStream fs = new FileStream(archive, FileMode.Create))
            using (ZipArchive zip = new ZipArchive(fs, ZipArchiveMode.Create))
            {
                foreach (string fichier in _fichiers)
                    zip.CreateEntryFromFile(fichier, Path.GetFileName(fichier));
            }
        }
    }
}
