/*
 * Exercises LoTas from both ends: full runs that extract a generated archive and write the sample
 * files, and direct checks of the stratified draw, TAS, the line parsers, and signature search and
 * extraction. Several tests share static state, namely the file paths in the Lotas settings and
 * TraitementRPSS.PeriodeTiree. For that reason the Traitement helper first clears those paths, and
 * the tests depend on running one at a time. Data comes from DonneesHad, whose set of twenty stays
 * has twelve eligible ones, and most tests work in fresh temporary folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Quatevia.Lotas.Domaine;
using Quatevia.Lotas.Service;
using Quatevia.LotasBase.Domaine;
using QUATEVIA.UtilsLoTas;
using Xunit;
using LotasSettings = Quatevia.Lotas.Service.Properties.Settings;

namespace Tests.Lotas
{
    public class LotasTests
    {
        private static TraitementRPSS Traitement(string archives, string travail)
        {
            // Clearing the three file settings keeps paths left by
            // Strates_et_drapeaux_des_dossiers_eligibles from being read instead of the extracted
            // archive.
            LotasSettings.Default.rapssfile = LotasSettings.Default.trafile = LotasSettings.Default.anofile = "";
            return new TraitementRPSS
            {
                StatutEtablissement = Statut.Public,
                RepertoireTmp = Path.Combine(travail, "tmp") + Path.DirectorySeparatorChar,
                RepertoireSauvegarde = archives,
                RepertoireSauvegardeArchive = archives
            };
        }

        [Fact]
        public void Tirage_DPA_ecrit_les_echantillons_des_seuls_dossiers_eligibles()
        {
            string archives = DonneesHad.DossierTemporaire(), travail = DonneesHad.DossierTemporaire();
            DonneesHad.Jeu().Archiver(archives, 2018, 12, "20190110120000");

            var traitement = Traitement(archives, travail);
            Assert.True(traitement.TraitementFichierRsaToLotas(DonneesHad.Finess, 2018, 12, ""));
            // PeriodeTiree is a static string set by the run, here the same as the period asked.
            Assert.Equal("12", TraitementRPSS.PeriodeTiree);

            string racine = Path.Combine(travail, "dpa");
            // The status given here differs from the run's Public, and the .json is expected to
            // carry this one, Prive.
            var xml = new XmlService { Statut = Statut.Prive, Finess = DonneesHad.Finess, FinessGeo = DonneesHad.Finess, TypeTheme = Theme.dpa };
            xml.FilePathXml = racine + ".xml";
            xml.FilePathtxt = racine + ".txt";
            xml.FilePathJson = racine + ".json";
            Assert.True(xml.GenererXml());

            // Of the twelve eligible stays, ten are expected in the principal sample and two in
            // the reserve, so every eligible stay is drawn.
            Assert.Equal(12, xml.TotalEligible);
            Assert.Equal(10, xml.Nbechanprinc);
            Assert.Equal(2, xml.Nbechanreserv);
            Assert.Equal(12, xml.Tottas);
            var tires = xml.Echantprinc.Concat(xml.Echantreserve).Select(t => t.NoSejour).ToList();
            Assert.Equal(DonneesHad.Eligibles.OrderBy(s => s), tires.OrderBy(s => s));
            // Draw numbers run from 1 to 12 across the principal sample, then the reserve.
            Assert.Equal(Enumerable.Range(1, 12), xml.Echantprinc.Concat(xml.Echantreserve).Select(t => t.NTas));

            var lignes = File.ReadAllLines(racine + ".txt");
            // Twelve drawn stays give thirteen lines, each of 14 tab-separated fields, with P in
            // the second field on the ten principal lines.
            Assert.Equal(13, lignes.Length);
            Assert.Equal(10, lignes.Count(l => l.Split('\t')[1] == "P"));
            Assert.All(lignes, l => Assert.Equal(14, l.Split('\t').Length));
            // E1 has main mode 19 in the data, and its line shows the administrative number ADME1
            // followed by the OBSTE flag.
            Assert.Contains(lignes, l => l.Contains("\tADME1\tOBSTE\t"));

            var json = JObject.Parse(File.ReadAllText(racine + ".json"));
            Assert.Equal("Prive", (string)json[Xml.STATUT]);
            // The total of stays is 20, counting the refused ones, while the dossiers array holds
            // only the 12 drawn.
            Assert.Equal("20", (string)json[Xml.TOTAL_DOSSIER]);
            Assert.Equal("12", (string)json[Xml.TOTAL_ELIGIBLE]);
            Assert.Equal(12, ((JArray)json["dossiers"]).Count);
            Assert.True(File.Exists(racine + ".xml"));
        }

        [Fact]
        public void Strates_et_drapeaux_des_dossiers_eligibles()
        {
            string donnees = DonneesHad.DossierTemporaire();
            DonneesHad.Jeu().Ecrire(donnees, "jeu");
            // Pointing the settings at loose files lets DPAService read the data without an
            // archive.
            LotasSettings.Default.trafile = Path.Combine(donnees, "jeu.tra");
            LotasSettings.Default.anofile = Path.Combine(donnees, "jeu.ano");
            LotasSettings.Default.rapssfile = Path.Combine(donnees, "jeu.rapss");

            var serv = new DPAService { FinessGeo = DonneesHad.Finess };
            serv.RecupererEchantillon();

            // ToDictionary throws on a repeated key, so this also checks that no stay is drawn
            // twice.
            var tous = serv.lstEchantillonPrincipale.Concat(serv.lstEchantillonReserve).ToDictionary(t => t.NoSejour);
            Assert.Equal(20, serv.Totaldossier);
            Assert.Equal(12, serv.Totaldossierelligible);
            // Each flag matches the field changed in Jeu: mode 19 for OBSTE, associated mode 04
            // with delay 5 for SP, and place type 3 for EHPA.
            Assert.Equal(new[] { "E1", "E2" }, tous.Values.Where(t => t.OBSTE).Select(t => t.NoSejour).OrderBy(s => s));
            Assert.Equal(new[] { "E3" }, tous.Values.Where(t => t.SP).Select(t => t.NoSejour));
            Assert.Equal(new[] { "E4" }, tous.Values.Where(t => t.EHPA).Select(t => t.NoSejour));
            Assert.All(serv.lstEchantillonPrincipale, t => Assert.Equal("p", t.TypeTas));
            Assert.All(serv.lstEchantillonReserve, t => Assert.Equal("r", t.TypeTas));
            Assert.Equal("ADME5", tous["E5"].NoSejourAdministratif);
        }

        [Fact]
        public void Recherche_de_l_archive_descend_des_periodes_puis_se_replie_sur_la_periode_0()
        {
            string archives = DonneesHad.DossierTemporaire(), travail = DonneesHad.DossierTemporaire();
            var jeu = DonneesHad.Jeu();
            // There are two archives of period 9 with different timestamps and none for period 6,
            // and the run asked for period 6 is expected to settle on period 9.
            jeu.Archiver(archives, 2018, 9, "20181010120000");
            jeu.Archiver(archives, 2018, 9, "20181011120000");
            Assert.True(Traitement(archives, travail).TraitementFichierRsaToLotas(DonneesHad.Finess, 2018, 6, ""));
            Assert.Equal("9", TraitementRPSS.PeriodeTiree);
            // Only the three data files are kept in tmp2; the other extracted files are deleted.
            Assert.Equal(new[] { ".ano", ".rapss", ".tra" }, Directory.GetFiles(Path.Combine(travail, "tmp", "tmp2")).Select(Path.GetExtension).OrderBy(e => e));

            string archives0 = DonneesHad.DossierTemporaire();
            // The period 0 archive sits in its own folder, so with the facility listed, a request
            // for period 12 is expected to end on period 0.
            jeu.Archiver(archives0, 2018, 0, "20190101120000");
            // The list is read in the working folder beside the program, whatever the current folder.
            string liste = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Quatevia.Outils.ParamRep.Properties.Settings.Default.RepertoireTravail, Quatevia.FinessPeriode.Periode0.FICHIER);
            Directory.CreateDirectory(Path.GetDirectoryName(liste));
            File.WriteAllText(liste, DonneesHad.Finess + Environment.NewLine);
            try
            {
                Assert.True(Traitement(archives0, travail).TraitementFichierRsaToLotas(DonneesHad.Finess, 2018, 12, ""));
                Assert.Equal("0", TraitementRPSS.PeriodeTiree);
            }
            finally
            {
                // Deleting the list in finally keeps later tests from falling back on period 0.
                File.Delete(liste);
            }
        }

        [Fact]
        public void Archive_illisible_ou_incomplete_refusee()
        {
            string archives = DonneesHad.DossierTemporaire(), travail = DonneesHad.DossierTemporaire();
            // A .out.zip that is not a zip, paired with an .in.zip, must make the run return false
            // rather than throw.
            File.WriteAllText(Path.Combine(archives, DonneesHad.Finess + ".2018.12.20190110120000.out.zip"), "pas un zip");
            File.WriteAllText(Path.Combine(archives, DonneesHad.Finess + ".2018.12.20190110120000.in.zip"), "");
            Assert.False(Traitement(archives, travail).TraitementFichierRsaToLotas(DonneesHad.Finess, 2018, 12, ""));

            string archives2 = DonneesHad.DossierTemporaire();
            var jeu = new DonneesHad();
            jeu.Sejour("E1", "PAT1", "01032018", "20032018", 19);
            jeu.Archiver(archives2, 2018, 12, "20190110120000");
            // The archive is rebuilt under the same name from the .rapss and .ano only, while the
            // .in.zip written by Archiver stays.
            File.Delete(Directory.GetFiles(archives2, "*.out.zip")[0]);
            jeu.Tra.Clear();
            string contenu = DonneesHad.DossierTemporaire();
            File.WriteAllLines(Path.Combine(contenu, "a.rapss"), jeu.Rapss);
            File.WriteAllLines(Path.Combine(contenu, "a.ano"), jeu.Ano);
            System.IO.Compression.ZipFile.CreateFromDirectory(contenu, Path.Combine(archives2, DonneesHad.Finess + ".2018.12.20190110120000.out.zip"));
            var incomplete = Traitement(archives2, travail);
            // A file of an earlier run does not stand in for the .tra that the archive lacks.
            LotasSettings.Default.trafile = Path.Combine(contenu, "a.rapss");
            Assert.False(incomplete.TraitementFichierRsaToLotas(DonneesHad.Finess, 2018, 12, ""));
        }

        [Fact]
        public void Signature_et_dezippage_d_une_archive_de_sauvegarde()
        {
            string archives = DonneesHad.DossierTemporaire(), travail = DonneesHad.DossierTemporaire();
            DonneesHad.Jeu().Archiver(archives, 2018, 12, "20190110120000");
            string zip = Directory.GetFiles(archives, "*.out.zip")[0];
            string signature;
            // The expected signature is computed here on its own, as the upper-case hexadecimal
            // MD5 of the whole file.
            using (var md5 = System.Security.Cryptography.MD5.Create())
                signature = BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(zip))).Replace("-", "");

            var traitement = Traitement(archives, travail);
            // Passing it in lower case checks that the match ignores case; a signature matching no
            // file gives null.
            Assert.Equal(zip, traitement.VerifSignature(DonneesHad.Finess, "2018", "12", signature.ToLower()));
            Assert.Null(traitement.VerifSignature(DonneesHad.Finess, "2018", "12", "0000"));

            string autreTmp = Path.Combine(travail, "autre");
            // Extraction into a folder the test chooses puts the archive's three data files and
            // lisezmoi.txt at its top level.
            Assert.True(traitement.DezipperFichier(zip, autreTmp));
            Assert.True(File.Exists(Path.Combine(autreTmp, DonneesHad.Finess + ".2018.12.rapss")));
            // A second extraction into the same folder keeps no file of the first.
            DonneesHad.Jeu().Archiver(archives, 2018, 11, "20181210120000");
            Assert.True(traitement.DezipperFichier(Directory.GetFiles(archives, "*.11.*.out.zip")[0], autreTmp));
            // Ordinal order puts the names starting with digits before lisezmoi.txt.
            Assert.Equal(new[] { DonneesHad.Finess + ".2018.11.ano", DonneesHad.Finess + ".2018.11.rapss", DonneesHad.Finess + ".2018.11.tra", "lisezmoi.txt" },
                Directory.GetFiles(autreTmp).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            // A missing archive makes extraction return false.
            Assert.False(traitement.DezipperFichier(zip + ".absent"));
        }

        [Fact]
        public void Comptes_par_etablissement_de_TestRecupererEchantillon()
        {
            // These paths are relative to the current folder: a referential whose row maps the
            // geographic FINESS to PMSI code 010000032, and HAD files named after that code.
            Directory.CreateDirectory("lotas-test/had");
            File.WriteAllLines("lotas-test/finess.csv", new[] { "finess_geo;finess_pmsi;id_res;had", DonneesHad.Finess + ";010000032;010000040;O" });
            var jeu = DonneesHad.Jeu();
            File.WriteAllLines("lotas-test/had/010000032.2018.rapss", jeu.Rapss);
            File.WriteAllLines("lotas-test/had/010000032.2018.snir", jeu.Ano);
            // Result files already present are noted, so the one this run writes can be picked out
            // by difference.
            var avant = Directory.GetFiles(".", "resultatRCG *.txt");

            new DPAService().TestRecupererEchantillon();

            string resultat = Directory.GetFiles(".", "resultatRCG *.txt").Except(avant).Single();
            var lignes = File.ReadAllLines(resultat);
            File.Delete(resultat);
            // The set has twenty stays, one of them under another FINESS, and twelve eligible; the
            // line for the facility is expected to read 19 then 12.
            Assert.Contains(DonneesHad.Finess + ";19;12", lignes);
            // A facility missing from the referential is looked for under its own code, not under
            // the files of the facility before it.
            Assert.Contains("==> 010005379 non présent dans les fichiers;", lignes);
            Assert.DoesNotContain(lignes, l => l.StartsWith("010005379;"));
        }

        [Fact]
        public void TAS_tire_sans_remise_dans_l_ordre_du_tirage()
        {
            var tirage = UtilsLoTas.TAS(5, 8).ToList();
            // TAS keeps min(n, count), so 5 of 8 gives five distinct indexes within 0 to 7, and 9
            // of 4 gives every index once.
            Assert.Equal(5, tirage.Count);
            Assert.Equal(5, tirage.Distinct().Count());
            Assert.All(tirage, i => Assert.InRange(i, 0, 7));
            Assert.Equal(Enumerable.Range(0, 4), UtilsLoTas.TAS(9, 4).OrderBy(i => i));
            // With count 0 the size is 0 and nothing is drawn.
            Assert.Empty(UtilsLoTas.TAS(3, 0));
        }

        [Fact]
        public void Strates_HAD_tirent_en_proportion_puis_completent_par_la_plus_grande()
        {
            // Sixteen stays, four of them obstetric: a quarter of the set.
            var lof = Enumerable.Range(0, 16).Select(i => new TraAno { NoSejour = "S" + i, OBSTE = i < 4 }).ToList();
            var strat = new StratesHAD(lof, 0.25);
            var premier = strat.GetEchantillon(8);
            // Drawing 8 from a set that is one quarter obstetric gives 2 obstetric and 6 other
            // stays, and Nb_elem reports 8.
            Assert.Equal(2, premier.Count(t => t.OBSTE));
            Assert.Equal(6, premier.Count(t => !t.OBSTE));
            Assert.Equal(8, strat.Nb_elem);

            // 0.3 x 5 gives 1 obstetric stay and 0.7 x 5 gives 3 others: the fifth comes from the
            // largest stratum at construction.
            var reste = new StratesHAD(lof, 0.3).GetEchantillon(5);
            Assert.Equal(1, reste.Count(t => t.OBSTE));
            Assert.Equal(4, reste.Count(t => !t.OBSTE));

            // Asking for 40 from 16 stays returns all 16.
            var tout = new StratesHAD(lof).GetEchantillon(40);
            Assert.Equal(16, tout.Count);

            // Each object draws from its own stays, whatever is built after it.
            var premiere = new StratesHAD(lof, 0.25);
            new StratesHAD(Enumerable.Range(0, 6).Select(i => new TraAno { NoSejour = "T" + i, OBSTE = i < 2 }), 0.5);
            Assert.All(premiere.GetEchantillon(4), t => Assert.StartsWith("S", t.NoSejour));
        }

        [Fact]
        public void Les_lignes_illisibles_sont_ecartees()
        {
            Assert.Null(Tra.Parse("trop court"));
            // 31 February is not a date, so the line is refused though its length is right.
            Assert.Null(Ano.Parse("E1".PadRight(20) + "PAT1".PadRight(17) + "31022018" + "20032018" + "0019" + "000000000"));
            // The first nine characters are not the facility given, so the line is refused.
            Assert.Null(Rapss.Parse("010000024", "999999999" + new string(' ', 60)));
            var ano = Ano.Parse("E1".PadRight(20) + "PAT1".PadRight(17) + "01032018" + "20032018" + "0019" + "000000000");
            // The exit date comes from characters 46-53, and the duration 0019 reads as 19.
            Assert.Equal(new DateTime(2018, 3, 20), ano.DateSortieSejour);
            Assert.Equal(19, ano.DureeSejour);
        }
    }
}
