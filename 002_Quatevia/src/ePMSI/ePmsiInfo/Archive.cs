using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;

namespace Quatevia.ePMSI.ePmsiInfo
{
    /// <summary>
    /// The e-PMSI archives of a facility: extraction into a temporary folder and search of a
    /// backup archive by its signature (the MD5 digest of the archive, in hexadecimal).
    /// </summary>
    public class Archive
    {
        public string DossierSauvegarde { get; set; }

        public string RepertoireTmp { get; set; }

        /// <summary>
        /// Extracts the zip into RepertoireTmp, whose top level then holds only the zip's files.
        /// True on success.
        /// </summary>
        public bool DezipperFichier(string zip)
        {
            if (!File.Exists(zip))
                return false;
            Directory.CreateDirectory(RepertoireTmp);
            foreach (string ancien in Directory.GetFiles(RepertoireTmp))
                File.Delete(ancien);
            using (ZipArchive archive = ZipFile.OpenRead(zip))
            {
                foreach (ZipArchiveEntry entree in archive.Entries)
                {
                    string cible = Path.Combine(RepertoireTmp, entree.FullName);
                    if (String.IsNullOrEmpty(entree.Name))
                    {
                        Directory.CreateDirectory(cible);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(cible));
                    entree.ExtractToFile(cible, true);
                }
            }
            return true;
        }

        /// <summary>
        /// The backup archive finess.annee.periode.*.out.zip of DossierSauvegarde whose signature
        /// is the one given, or null.
        /// </summary>
        public string SearchBackUpFile(string finess, string annee, string periode, string signature)
        {
            if (String.IsNullOrEmpty(signature) || !Directory.Exists(DossierSauvegarde))
                return null;
            return Directory.GetFiles(DossierSauvegarde, finess + "." + annee + "." + periode + ".*.out.zip")
                .FirstOrDefault(f => String.Equals(Signature(f), signature, StringComparison.OrdinalIgnoreCase));
        }

        private static string Signature(string fichier)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream fs = File.OpenRead(fichier))
                return BitConverter.ToString(md5.ComputeHash(fs)).Replace("-", "");
        }
    }
}
