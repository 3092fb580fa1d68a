/*
 * Builds test data for one facility as fixed-width lines kept in three lists, one per file. It
 * then writes them as loose files or packs them into an archive pair named the way the archive
 * search expects. Sejour appends one line to each list, and Jeu fills a standard set of twenty
 * stays. Ecrire and Archiver write the lists out, and DossierTemporaire gives a test a fresh
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Tests.Lotas
{
    /// <summary>
    /// Builds the .tra, .ano and .rapss files of a facility in the layouts of the README, and the
    /// validated archive pair that holds them.
    /// </summary>
    public class DonneesHad
    {
        public const string Finess = "010000024";
        public readonly List<string> Tra = new List<string>();
        public readonly List<string> Ano = new List<string>();
        public readonly List<string> Rapss = new List<string>();

        /// <summary>
        /// The lines are 44, 66 and 56 characters long, the minimum lengths the Tra, Ano and Rapss
        /// parsers accept; every stay gets sequence 0101 and the administrative number ADM plus its
        /// own number, so E5 becomes ADME5.
        /// </summary>
        public void Sejour(string noSej, string patient, string entree, string sortie, int duree, string code = "000000000",
            int age = 40, string ghpc = "0101", string mpp = "05", string mpa = "00", int delai = 30, string lieu = "1", string finess = Finess)
        {
            Tra.Add(noSej.PadRight(20) + ("ADM" + noSej).PadRight(20) + "0101");
            Ano.Add(noSej.PadRight(20) + patient.PadRight(17) + entree + sortie + duree.ToString("D4") + code);
            Rapss.Add(finess + noSej.PadRight(20) + "0101" + "050" + "8" + "7" + "2" + lieu + age.ToString("D3") + "8" + "7" + ghpc + mpp + mpa + delai.ToString("D3"));
        }

        /// <summary>Twenty stays: twelve eligible, eight refused for one reason each.</summary>
        public static DonneesHad Jeu()
        {
            var d = new DonneesHad();
            // Entry is the first and exit the twentieth of month i % 9 + 3, which ranges from 3 to
            // 11 (E9 in March, E7 in October); E1 and E2 take main mode 19, E3 associated mode 04
            // with a delay of 5, and E4 place type 3.
            for (int i = 1; i <= 12; i++)
                d.Sejour("E" + i, "PAT" + i, "01" + (i % 9 + 3).ToString("D2") + "2018", "20" + (i % 9 + 3).ToString("D2") + "2018", 19,
                    mpp: i <= 2 ? "19" : "05", mpa: i == 3 ? "04" : "00", delai: i == 3 ? 5 : 30, lieu: i == 4 ? "3" : "1");
            // Each stay below differs from an eligible one in a single field: a 4-day stay, age
            // 12, a non-zero return code, one patient with two stays ten days apart, dates in
            // January and February, GHPC 9999, and another FINESS.
            d.Sejour("COURT", "PATC", "01032018", "05032018", 4);
            d.Sejour("MINEUR", "PATM", "01032018", "20032018", 19, age: 12);
            d.Sejour("CODE", "PATX", "01032018", "20032018", 19, code: "010000000");
            d.Sejour("PROCHE1", "PATP", "01042018", "20042018", 19);
            d.Sejour("PROCHE2", "PATP", "30042018", "20052018", 20);
            d.Sejour("AVANT", "PATA", "15012018", "20022018", 36);
            d.Sejour("GHPC", "PATG", "01032018", "20032018", 19, ghpc: "9999");
            d.Sejour("AUTRE", "PATO", "01032018", "20032018", 19, finess: "999999999");
            return d;
        }

        public static readonly string[] Eligibles = Enumerable.Range(1, 12).Select(i => "E" + i).ToArray();

        public void Ecrire(string dossier, string racine)
        {
            Directory.CreateDirectory(dossier);
            File.WriteAllLines(Path.Combine(dossier, racine + ".tra"), Tra);
            File.WriteAllLines(Path.Combine(dossier, racine + ".ano"), Ano);
            File.WriteAllLines(Path.Combine(dossier, racine + ".rapss"), Rapss);
        }

        /// <summary>
        /// Writes finess.annee.periode.horodatage.out.zip and .in.zip into the archive folder.
        /// </summary>
        public void Archiver(string dossierArchives, int annee, int periode, string horodatage)
        {
            string racine = Finess + "." + annee + "." + periode + "." + horodatage + ".";
            string contenu = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Ecrire(contenu, Finess + "." + annee + "." + periode);
            // An extra file in the archive lets tests check what is kept after extraction.
            File.WriteAllText(Path.Combine(contenu, "lisezmoi.txt"), "autre fichier");
            Directory.CreateDirectory(dossierArchives);
            ZipFile.CreateFromDirectory(contenu, Path.Combine(dossierArchives, racine + "out.zip"));
            // The .in.zip only has to exist beside the .out.zip; with timestamp 20190110120000 the
            // shared prefix 010000024.2018.12.20190110120000. has the four dots the search
            // requires.
            File.WriteAllText(Path.Combine(dossierArchives, racine + "in.zip"), "");
            Directory.Delete(contenu, true);
        }

        public static string DossierTemporaire()
        {
            string dossier = Path.Combine(Path.GetTempPath(), "lotas-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dossier);
            return dossier;
        }
    }
}
