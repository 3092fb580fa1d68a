/*
 * Runs whole PIVOINE processes on data from DonneesPsy and checks every output. These are the
 * anonymised RPS and RAA files, the STA and ANO files, the error list, the CSV log, the HTML
 * report, the export archive and the backups. Further tests cover the saved parameters, the
 * application and FINESS signatures, and the window's list values. JeuRPS supplies the RPS case
 * shared by three tests. Outputs are reached through the static paths of FicAppli and Rep and the
 * static results of Moteur and MoteurPublic, so the export and parameter tests first run Traiter
 * themselves.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Quatevia.Pmsi.Pivoine.DGF.Metier;
using Quatevia.Pmsi.Pivoine.DGF.Metier.Versionnalisation;
using Quatevia.Pmsi.PivoineOQN.Metier;
using Quatevia.PIVOINE;
using Quatevia.PIVOINE.SERVICE;
using Xunit;

namespace Tests.Pivoine
{
    public class PivoineTests
    {
        /// <summary>Four RPS lines: two stays kept, one bad diagnosis, one line out of period.</summary>
        private static DonneesPsy JeuRPS()
        {
            // Five lines. SEJ002 has an unknown diagnosis and SEJ003 ends in April, after period
            // 3. SEJ004 is one stay split into two sequences on 10 and 11 February, which leaves
            // three exported lines for two stays, each matched by an ANO line.
            var d = new DonneesPsy();
            d.RPS.Add(DonneesPsy.LigneRPS("IPP001", "SEJ001", cp: "69001", das: new[] { "F329" }));
            d.RPS.Add(DonneesPsy.LigneRPS("IPP002", "SEJ002", dp: "F999"));
            d.RPS.Add(DonneesPsy.LigneRPS("IPP003", "SEJ003", datFinSeq: "10042015", datSor: "10042015"));
            d.RPS.Add(DonneesPsy.LigneRPS("IPP004", "SEJ004", datEnt: "02022015", datDebSeq: "02022015", datFinSeq: "10022015", datSor: "28022015"));
            d.RPS.Add(DonneesPsy.LigneRPS("IPP004", "SEJ004", datEnt: "02022015", datDebSeq: "11022015", datFinSeq: "28022015", datSor: "28022015"));
            d.AnoHosp.Add(DonneesPsy.LigneAnoHosp("ANONYME000000001", "SEJ001"));
            d.AnoHosp.Add(DonneesPsy.LigneAnoHosp("ANONYME000000004", "SEJ004", datHosp: "02022015"));
            return d;
        }

        [Fact]
        public void Traitement_RPS_anonymise_chaine_et_ecrit_journal_et_rapport()
        {
            var d = JeuRPS();
            string resume;
            // The geographic-code table is read while another reader holds it.
            using (new FileStream(FicAppli.Ref.ficCodeGeo, FileMode.Open, FileAccess.Read, FileShare.Read))
                resume = d.Traiter();

            Assert.Contains("RPS exportés : 3 (2 séjours, 2 séjours chaînés)", resume);
            var rpsa = File.ReadAllLines(FicAppli.Export.ficRPSA);
            Assert.Equal(3, rpsa.Length);
            // The IPP, stay number and birth date of the input must not appear anywhere in the
            // anonymised lines.
            Assert.All(rpsa, l => Assert.DoesNotContain("IPP00", l));
            Assert.All(rpsa, l => Assert.DoesNotContain("SEJ00", l));
            Assert.All(rpsa, l => Assert.DoesNotContain("15031970", l));
            // Age at entry, geographic code of the postal code, stay sequence, days of presence.
            Assert.Equal("044", rpsa[0].Substring(37, 3));
            Assert.Equal("69381", rpsa[0].Substring(41, 5));
            // The sequence counter is 000001 for SEJ001. The two SEJ004 lines share the anonymous
            // key at offsets 21 to 36, and the second of them is numbered 000002.
            Assert.Equal("000001", rpsa[0].Substring(59, 6));
            Assert.Equal("030", rpsa[0].Substring(76, 3));
            Assert.Equal(rpsa[1].Substring(21, 16), rpsa[2].Substring(21, 16));
            Assert.Equal("000002", rpsa[2].Substring(59, 6));

            var sta = File.ReadAllLines(FicAppli.Export.ficSTA);
            Assert.Equal(3, sta.Length);
            // Every STA line is 51 characters, beginning with the FINESS and a fixed field
            // sequence.
            Assert.All(sta, l => Assert.Equal(51, l.Length));
            Assert.Equal(DonneesPsy.Finess + "000001030FGABS", sta[0].Substring(0, 23));

            // No HOSP-PMSI file: it is made from the RPS, one line per RPS line.
            Assert.Equal(5, File.ReadAllLines(Rep.Wks + "hosp_pmsi.autogen.txt").Length);
            var ano = File.ReadAllLines(Rep.Wks + "chainage.ano.txt");
            Assert.Equal(2, ano.Length);
            Assert.Equal("006", ano[0].Substring(18, 3));
            Assert.Equal("ANONYME000000001", ano[0].Substring(39, 17).Trim());
            Assert.True(MoteurPublic.BoolTraitementChainage);

            // F012 comes from SEJ002 and B005 from SEJ003. Both count as blocking, which is why
            // only three lines are exported.
            Assert.Equal(new[] { "F012", "B005" }.OrderBy(c => c), Moteur.ColListErrRPS.Select(e => e.ErrCod).OrderBy(c => c));
            Assert.Equal(2, MoteurPublic.NbErrRpsBlq);
            var csv = File.ReadAllLines(Rep.Log + DonneesPsy.Finess + ".2015.3.erreurs.csv", System.Text.Encoding.Default);
            Assert.Equal(3, csv.Length);
            // Each row has 15 fields. The B005 row carries 3, the input line number of SEJ003.
            Assert.Equal(15, csv[0].Split(';').Length);
            Assert.Contains(csv, l => l.StartsWith("Préliminaire;RPS;B005;") && l.Contains(";3;"));
            string rapport = File.ReadAllText(Rep.Log + DonneesPsy.Finess + ".2015.3.rapport.html", System.Text.Encoding.Default);
            // The report repeats the same counts: 5 lines read, 3 RPSA, 2 stays, 2 blocking errors
            // on 2 RPS, and 2 ANO lines.
            Assert.Contains("Nombre de RPS lus (dont lignes vides):    5", rapport);
            Assert.Contains("Nombre de RPSA exportés :     3", rapport);
            Assert.Contains("Nombre de séjours exportés :  2", rapport);
            Assert.Contains("Nombre d'erreurs bloquantes :       2 ( 2 RPS impacté(s))", rapport);
            Assert.Contains("Nombre de ANO exportés :                   2", rapport);
        }

        /// <summary>
        /// A 2014 stay with an ANO line in the 225-character 2014 layout. Exactly one line is
        /// expected in each output, with the ANO return code 0000 kept at offset 30.
        /// </summary>
        [Fact]
        public void Traitement_RPS_2014_au_format_ANO_de_2014()
        {
            var d = new DonneesPsy();
            d.RPS.Add(DonneesPsy.LigneRPS("IPP001", "SEJ001", datEnt: "05012014", datDebSeq: "05012014", datFinSeq: "20022014", datSor: "20022014"));
            d.AnoHosp.Add(DonneesPsy.LigneAnoHosp("ANONYME000000001", "SEJ001", datHosp: "05012014", format2014: true));
            d.Traiter("2014");

            Assert.Single(File.ReadAllLines(FicAppli.Export.ficRPSA));
            Assert.Single(File.ReadAllLines(FicAppli.Export.ficSTA));
            string ano = File.ReadAllLines(Rep.Wks + "chainage.ano.txt").Single();
            Assert.Equal("005", ano.Substring(18, 3));
            Assert.Equal("009", ano.Substring(21, 3));
            Assert.Equal("0000", ano.Substring(30, 4));
        }

        [Fact]
        public void Traitement_RPA_anonymise_les_RAA()
        {
            // Four RPA lines. The first and last are IPP101 in February, IPP102 has nature X, and
            // IPP103's act falls in May, after period 3.
            var d = new DonneesPsy();
            d.RPA.Add(DonneesPsy.LigneRPA("IPP101", actes: new[] { "ACTE0001", "ACTE0002" }));
            d.RPA.Add(DonneesPsy.LigneRPA("IPP102", nature: "X"));
            d.RPA.Add(DonneesPsy.LigneRPA("IPP103", datActe: "10052015"));
            d.RPA.Add(DonneesPsy.LigneRPA("IPP101", datActe: "12022015"));
            string resume = d.Traiter();

            Assert.Contains("RAA exportés : 2", resume);
            var r3a = File.ReadAllLines(FicAppli.Export.ficR3A);
            Assert.Equal(2, r3a.Length);
            Assert.All(r3a, l => Assert.DoesNotContain("IPP10", l));
            // A birth date of 01011980 and an act on 10022015 give age 035. Offset 58 holds the
            // act's month and year, and the text from offset 71 is the act count followed by the
            // acts.
            Assert.Equal("035", r3a[0].Substring(37, 3));
            Assert.Equal("69381", r3a[0].Substring(41, 5));
            Assert.Equal("022015", r3a[0].Substring(58, 6));
            Assert.Equal("2ACTE0001ACTE0002", r3a[0].Substring(71));
            Assert.Equal(r3a[0].Substring(21, 16), r3a[1].Substring(21, 16));
            // B005 comes from the May act and F015 is also expected. Each of the two rejected
            // lines gets one blocking error.
            Assert.Equal(new[] { "B005", "F015" }, Moteur.ColListErrRAA.Select(e => e.ErrCod).OrderBy(c => c));
            Assert.True(MoteurPublic.BoolTraitementRPA);
            string rapport = File.ReadAllText(Rep.Log + DonneesPsy.Finess + ".2015.3.rapport.html", System.Text.Encoding.Default);
            Assert.Contains("Nombre de R3A exportés :     2", rapport);
            Assert.Contains("Nombre d'erreurs bloquantes :       2 ( 2 RAA impacté(s))", rapport);
        }

        [Fact]
        public void Export_sauvegarde_le_traitement_et_ecrit_le_panier()
        {
            // Needs a finished run, so Traiter comes before Exporter. The RPA line makes the
            // export hold an R3A file next to the RPS outputs.
            var d = JeuRPS();
            d.RPA.Add(DonneesPsy.LigneRPA("IPP101"));
            d.Traiter();
            string panier = Path.Combine(d.Dossier, "panier");

            Assert.True(FormPivoine.Exporter(panier));

            string export = Rep.Export + DonneesPsy.Finess + ".2015.3.rimp.zip";
            using (var zip = ZipFile.OpenRead(export))
            {
                // The outer archive holds only a description and an inner zip. The description
                // carries the FINESS and the two signatures of the run.
                Assert.Equal(new[] { "archive.ini", "data.zip" }, zip.Entries.Select(e => e.Name).OrderBy(n => n));
                string description = new StreamReader(zip.GetEntry("archive.ini").Open()).ReadToEnd();
                Assert.Contains("Finess=" + DonneesPsy.Finess, description);
                Assert.Contains("ArchiveID=" + MoteurPublic.ChaineSignatureDatim, description);
                Assert.Contains("SignatureApplicationGeneratrice=" + MoteurPublic.ChaineSignatureVersion, description);
                using (var data = new ZipArchive(zip.GetEntry("data.zip").Open()))
                    Assert.Equal(new[] { ".ano", ".r3a", ".rpsa", ".sta", ".ver" }, data.Entries.Select(e => Path.GetExtension(e.Name)).OrderBy(n => n));
            }
            // The run's datim signature is also written to the working folder, and two zip backups
            // for this FINESS, year and period are expected in the backup folder.
            Assert.Equal(MoteurPublic.ChaineSignatureDatim, File.ReadAllText(Rep.Wks + Cst.Fichiers.sgndatim));
            Assert.Equal(2, Directory.GetFiles(Rep.Sauvegarde, DonneesPsy.Finess + ".2015.3.*.zip").Length);
            Assert.True(File.Exists(Path.Combine(panier, DonneesPsy.Finess + ".2015.3.rimp.zip")));

            // A backup of input files alone, under a culture whose dates use dots, still writes
            // both archives.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                // MajParam sets the target folder and base name, AjoutZipIn adds one input file,
                // and CreaSauvegarde writes the archives, two "seules.*.zip" files being expected.
                var entrees = new OSauvegarde();
                entrees.MajParam(Path.Combine(d.Dossier, "entrees"), "seules");
                entrees.AjoutZipIn(Path.Combine(d.Dossier, "rps.txt"));
                entrees.CreaSauvegarde();
            }
            finally
            {
                // Restored in finally so that a failure inside the backup cannot leave de-DE on
                // the thread.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
            }
            Assert.Equal(2, Directory.GetFiles(Path.Combine(d.Dossier, "entrees"), "seules.*.zip").Length);
        }

        [Fact]
        public void Parametres_enregistres_puis_relus_dans_pivoine_ini()
        {
            var d = JeuRPS();
            // After a run with period 6, the parameters saved by Traiter are read back.
            d.Traiter(periode: "6");
            Assert.Equal(Path.Combine(d.Dossier, "rps.txt"), Utils.LireRPS());
            Assert.Equal(Path.Combine(d.Dossier, "anohosp.txt"), Utils.LireANOHOSP());
            // No RPA lines were written, so the saved RPA path is empty.
            Assert.Equal("", Utils.LireRPA());
            Assert.Equal(DonneesPsy.Finess, Utils.LireFINESS());
            Assert.Equal(DonneesPsy.Finess, Utils.LireFINESS_GEO());
            Assert.Equal("2015", Utils.LireANNEE());
            // The period 6 chosen in the list is read back as "2".
            Assert.Equal("2", Utils.LireTRIMESTRE());
        }

        [Fact]
        public void Traiter_sans_fichier_est_refuse()
        {
            // With every list empty, all four paths are empty and the run is expected to refuse
            // with a plain Exception.
            var d = new DonneesPsy();
            var ex = Assert.Throws<Exception>(() => d.Traiter());
            Assert.Contains("fichier RPS ou un fichier RPA", ex.Message);
        }

        [Fact]
        public void Signatures_de_l_application_et_du_referentiel_FINESS()
        {
            // Rep.Demarrage is pointed at a fresh folder so that the signatures depend only on the
            // files written here.
            string demarrage = Path.Combine(Path.GetTempPath(), "pivoine-sgn-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(demarrage, "sys", "ref"));
            Rep.Demarrage = demarrage;
            // Three signatures are taken: with no executable, then with its content "v1", then
            // with "v2". All three must differ, and each is expected to be 40 characters long.
            string absents = SignatureApplication.CalcCtlVersion();
            File.WriteAllText(Path.Combine(demarrage, "PIVOINE.exe"), "v1");
            string v1 = SignatureApplication.CalcCtlVersion();
            File.WriteAllText(Path.Combine(demarrage, "PIVOINE.exe"), "v2");
            Assert.NotEqual(absents, v1);
            Assert.NotEqual(v1, SignatureApplication.CalcCtlVersion());
            Assert.Equal(40, v1.Length);

            // The FINESS reference signature must change when the file's content changes.
            File.WriteAllText(Path.Combine(demarrage, "sys", "ref", "finess.ref"), "750000001");
            string ref1 = SignatureApplication.CalcCtlFINESS_ref();
            File.WriteAllText(Path.Combine(demarrage, "sys", "ref", "finess.ref"), "750000002");
            Assert.NotEqual(ref1, SignatureApplication.CalcCtlFINESS_ref());
        }

        [Fact]
        public void Parametres_des_listes_de_la_fenetre()
        {
            // Reads the configuration file copied next to the tests. The period list must be
            // exactly 3, 6, 9 and 12 in that order, like the one DonneesPsy.Traiter builds, and
            // asking for the error-controls group must throw.
            var config = new UtileConfig(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UtilEPop.config")));
            Assert.Contains("2015", config.GetGroupeValeur(UtileConfig.ComboAnnee));
            Assert.Equal(new[] { "3", "6", "9", "12" }, config.GetGroupeValeur(UtileConfig.ComboMois));
            Assert.Throws<Exception>(() => config.GetGroupeValeur(UtileConfig.GroupeErreurCtls));
        }
    }
}
