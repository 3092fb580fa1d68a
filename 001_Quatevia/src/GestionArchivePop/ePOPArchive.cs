/*
 * Turns a list of files and a set of properties into a two-level zip. The caller sets the
 * properties and adds files with ajoutFichier, then calls construitArchive. Until that call the
 * paths are only stored. construitArchive first zips the stored files into a data file in
 * RepertoireTemporaire through QuateviaZipNetLib. It then writes the outer archive at
 * ArchiveFilePath, holding that data file and a key=value description built from the properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using QUATEVIA.API.PP.Commun.Utils;

namespace GestionArchivePop
{
    /// <summary>
    /// An e-POP archive: a zip holding the data file (a zip of the added files) and the
    /// description of the archive.
    /// </summary>
    public class ePOPArchive
    {
        public const string FichierDescription = "archive.ini";

        /// <summary>
        /// Paths are kept in the order added. Nothing checks them until construitArchive, where a
        /// missing file surfaces as an IOException.
        /// </summary>
        private readonly List<string> _fichiers = new List<string>();

        public string Finess { get; set; }
        public string Annee { get; set; }
        public string Periode { get; set; }
        public string ArchiveFilePath { get; set; }
        public string ApplicationCible { get; set; }
        public string ChampPMSI { get; set; }
        public string Statut { get; set; }
        public string TypeArchive { get; set; }
        public string ApplicationGeneratrice { get; set; }
        public string SignatureApplicationGeneratrice { get; set; }
        public string NbPartiesArchive { get; set; }
        public string NumeroArchive { get; set; }
        public string DatafileName { get; set; }
        public string RepertoireTemporaire { get; set; }
        public string ArchiveID { get; set; }

        public void ajoutFichier(string fichier)
        {
            _fichiers.Add(fichier);
        }

        /// <summary>
        /// Writes ArchiveFilePath. False when a file cannot be added or the archive written.
        /// </summary>
        public bool construitArchive()
        {
            // This sits before the try, so an exception from Path.Combine (for a null folder or
            // name) reaches the caller instead of becoming false.
            string data = Path.Combine(RepertoireTemporaire, DatafileName);
            try
            {
                QuateviaZipNetLib donnees = new QuateviaZipNetLib();
                // OutputFolder is left unset, so Zip writes to this exact path whether it is
                // rooted or not.
                donnees.ZipFileName = data;
                _fichiers.ForEach(donnees.AddFileToZip);
                // Zip opens the data file with FileMode.Create, so an older data file of the same
                // name is replaced.
                donnees.Zip();

                // Null properties become empty values because string concatenation treats null as
                // empty. For example, a null Statut writes the line "Statut=".
                StringBuilder description = new StringBuilder();
                description.AppendLine("[Archive]");
                description.AppendLine("Finess=" + Finess);
                description.AppendLine("Annee=" + Annee);
                description.AppendLine("Periode=" + Periode);
                description.AppendLine("ApplicationCible=" + ApplicationCible);
                description.AppendLine("ChampPMSI=" + ChampPMSI);
                description.AppendLine("Statut=" + Statut);
                description.AppendLine("TypeArchive=" + TypeArchive);
                description.AppendLine("ApplicationGeneratrice=" + ApplicationGeneratrice);
                description.AppendLine("SignatureApplicationGeneratrice=" + SignatureApplicationGeneratrice);
                description.AppendLine("NbPartiesArchive=" + NbPartiesArchive);
                description.AppendLine("NumeroArchive=" + NumeroArchive);
                description.AppendLine("ArchiveID=" + ArchiveID);
                description.AppendLine("Datafile=" + DatafileName);

                // Disposing the zip and the stream at the end of the using blocks finishes the
                // archive, so true is returned only after it is complete on disk.
                using (FileStream fs = new FileStream(ArchiveFilePath, FileMode.Create))
                using (ZipArchive zip = new ZipArchive(fs, ZipArchiveMode.Create))
                {
                    // The entry name equals the Datafile= value of the description, which links
                    // the description to its data file.
                    zip.CreateEntryFromFile(data, DatafileName);
                    // Disposing the writer closes the entry stream before the outer zip is
                    // disposed.
                    using (StreamWriter sw = new StreamWriter(zip.CreateEntry(FichierDescription).Open(), Encoding.Default))
                        sw.Write(description.ToString());
                }
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // Only IO and access errors are caught. A partly written outer archive is deleted,
                // while the data file in RepertoireTemporaire is left in place.
                if (File.Exists(ArchiveFilePath))
                    File.Delete(ArchiveFilePath);
                return false;
            }
        }
    }
}
