/*
 * Builds fixed-width input lines for PIVOINE, writes them into a fresh temporary folder and runs
 * the processing through FormPivoine. A test creates one instance, which sets the French culture,
 * makes the folder and starts the program with a working subfolder. The test then fills the public
 * lists with the static line builders. Traiter writes each non-empty list to a fixed file name and
 * passes the paths with the FINESS, year and period. The builders' defaults describe a valid stay
 * early in 2015, so a test changes only the field it checks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using QUATEVIA.API.PP.COMMUN.MAGIC2015;
using Quatevia.PIVOINE;

namespace Tests.Pivoine
{
    /// <summary>
    /// Builds the input files of PIVOINE (RPS, RPA, ANO-HOSP, HOSP-PMSI) in the layouts the code
    /// reads, and a working folder where the program is started.
    /// </summary>
    public class DonneesPsy
    {
        /// <summary>
        /// Written into every line by default and passed to Traiter, so a line built with another
        /// FINESS no longer matches the run.
        /// </summary>
        public const string Finess = "750000001";
        public readonly string Dossier;
        /// <summary>
        /// Traiter writes each list through Ecrire, so an empty list yields no file and an empty
        /// path.
        /// </summary>
        public readonly List<string> RPS = new List<string>();
        public readonly List<string> RPA = new List<string>();
        public readonly List<string> AnoHosp = new List<string>();
        public readonly List<string> HospPmsi = new List<string>();

        public DonneesPsy()
        {
            // Sets both the default and the current thread culture, so any culture-dependent
            // parsing or formatting in the run uses fr-FR. PivoineTests switches the thread
            // culture for one step and restores fr-FR afterwards.
            CultureInfo.DefaultThreadCurrentCulture = Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            // The "N" format gives 32 hex digits without hyphens, so each instance gets its own
            // folder.
            Dossier = Path.Combine(Path.GetTempPath(), "pivoine-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dossier);
            if (!FormPivoine.Demarrer(AppDomain.CurrentDomain.BaseDirectory, Path.Combine(Dossier, "travail")))
                throw new Exception("Démarrage impossible");
        }

        /// <summary>One RPS line: 150 fixed characters, then 8 per associated diagnosis.</summary>
        public static string LigneRPS(string ipp, string noSej, string datNaiss = "15031970", string sexe = "1", string cp = "75011",
            string datEnt = "05012015", string datDebSeq = "05012015", string datFinSeq = "20022015", string dp = "F200", string finess = Finess,
            string format = "P05", string datSor = "20022015", params string[] das)
        {
            // The fixed part adds up to 150 characters: the FINESS twice and the format fill
            // offsets 0 to 20, the IPP 21 to 40, the birth date 41 to 48, and the diagnosis 140 to
            // 147, followed by a two-digit count. PadRight never cuts, so an IPP or stay number
            // longer than 20 shifts every later field. das {"F200","Z999"} ends the line with
            // "02F200    Z999    ".
            string ligne = finess + finess + format + ipp.PadRight(20) + datNaiss + sexe + cp + "01" + noSej.PadRight(20)
                + datEnt + "87" + datSor + "87" + "0010" + "75G01" + "3" + "1" + datDebSeq + datFinSeq
                + "030" + "000" + "000" + "111111" + "0" + dp.PadRight(8) + das.Length.ToString("D2");
            foreach (string d in das)
                ligne += d.PadRight(8);
            return ligne;
        }

        /// <summary>One RPA line (P07): 91 fixed characters, then 8 per act.</summary>
        public static string LigneRPA(string ipp, string datActe = "10022015", string nature = "E", string sexe = "2", string finess = Finess, params string[] actes)
        {
            // The fixed part is 91 characters, with the act date at offsets 67 to 74 and a count
            // written with "D1". Ten or more acts give a two-digit count and push the acts one
            // place right.
            string ligne = finess + finess + "P07" + ipp.PadRight(20) + "01011980" + sexe + "69001" + "0010" + "75G01" + "01" + nature
                + datActe + "L01" + "01" + "01" + new string(' ', 8) + actes.Length.ToString("D1");
            foreach (string a in actes)
                ligne += a.PadRight(8);
            return ligne;
        }

        /// <summary>
        /// One ANO-HOSP line (248 characters, or 225 for 2014) signed by MagicSign_8 in columns
        /// 9-16 over the text from column 17.
        /// </summary>
        public static string LigneAnoHosp(string numAno, string idAdmin, string datNaiss = "15031970", string sexe = "1", string datHosp = "05012015",
            string codeRetour = "0000", bool format2014 = false)
        {
            // stc holds the line from offset 60, after 8 prefix, 8 signature and 44 text
            // characters. placer therefore writes at line offset "position" in the 248-character
            // layout, and three places earlier in the 225-character 2014 layout: datHosp lands at
            // 180, or at 177.
            int decalage = format2014 ? 3 : 0;
            char[] stc = new string(' ', format2014 ? 165 : 188).ToCharArray();
            Action<int, string> placer = (position, valeur) => valeur.CopyTo(0, stc, position - 60 - decalage, valeur.Length);
            placer(180, datHosp);
            placer(198, datNaiss);
            placer(206, sexe);
            placer(217, "1");
            placer(218, "001");
            // The leading "009" or "010" selects the layout. PivoineTests finds "009" again at
            // offset 21 of the ANO line written for 2014.
            string texte = (format2014 ? "009" : "010") + codeRetour + numAno.PadRight(17) + idAdmin.PadRight(20) + new string(stc);
            // The signature covers only the text, not the "ANOHOSP1" prefix.
            return "ANOHOSP1" + MagicSign.MagicSign_8(texte) + texte;
        }

        public static string LigneHospPmsi(string idAdmin, string noSej)
        {
            // Each row is 40 characters: the admin id, then the stay number, each padded to 20.
            return idAdmin.PadRight(20) + noSej.PadRight(20);
        }

        public string Ecrire(string nom, List<string> lignes)
        {
            // With no lines, no file is written and an empty path is returned. The run treats that
            // as "no file of this kind", and refuses a run where both RPS and RPA are missing.
            if (lignes.Count == 0)
                return string.Empty;
            string fichier = Path.Combine(Dossier, nom);
            File.WriteAllLines(fichier, lignes);
            return fichier;
        }

        public static ComboBox Combo(string valeur, params string[] valeurs)
        {
            ComboBox combo = new ComboBox();
            combo.Items.AddRange(valeurs);
            combo.SelectedItem = valeur;
            return combo;
        }

        /// <summary>Runs Traiter of the window on the files written so far.</summary>
        public string Traiter(string annee = "2015", string periode = "3")
        {
            // The year and period are given as combo boxes holding the same values as the window's
            // lists. The files get fixed names in Dossier, which PivoineTests reads back from the
            // saved parameters.
            return FormPivoine.Traiter(Finess, Combo(annee, "2014", "2015"), Combo(periode, "3", "6", "9", "12"),
                Ecrire("rps.txt", RPS), Ecrire("rpa.txt", RPA), Ecrire("anohosp.txt", AnoHosp), Ecrire("hosppmsi.txt", HospPmsi));
        }
    }
}
