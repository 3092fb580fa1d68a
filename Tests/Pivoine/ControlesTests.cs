/*
 * Runs the whole processing on files built by DonneesPsy and checks which error codes the RPS,
 * ANO-HOSP, HOSP-PMSI and chaining controls raise, and on which lines or stays. Each test fills
 * the input lists and calls Traiter. It then reads the results from static members of Moteur and
 * MoteurPublic, so every assertion concerns the run just made. CodesParSejour gives one code
 * string per stay, so a test can compare all of a stay's codes at once. Two tests also read the
 * anonymised RPS file, the ANO file and the CSV error log written by the run.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quatevia.Pmsi.Pivoine.DGF.Metier;
using Quatevia.Pmsi.PivoineOQN.Metier;
using Xunit;

namespace Tests.Pivoine
{
    /// <summary>
    /// The rules the RPS processing rests on: the preliminary checks and their codes, the period bounds,
    /// the format checks, the chaining return codes and duplicates, and tests 115 to 117.
    /// </summary>
    public class ControlesTests
    {
        /// <summary>
        /// Groups the RPS errors of the last run by trimmed stay number and joins each group's
        /// codes, sorted, with commas: a stay that got C002 then C001 maps to "C001,C002". A stay
        /// with no error has no key, which the tests check with ContainsKey.
        /// </summary>
        private static Dictionary<string, string> CodesParSejour()
        {
            return Moteur.ColListErrRPS.GroupBy(e => e.ObjetErreur.NoSej.Trim()).ToDictionary(g => g.Key, g => string.Join(",", g.Select(e => e.ErrCod).OrderBy(c => c)));
        }

        /// <summary>
        /// Eleven input lines, each but the first and the last carrying one preliminary fault.
        /// Every error is expected to be blocking, and only the first line is expected to be kept.
        /// </summary>
        [Fact]
        public void Controles_preliminaires_et_bornes_de_la_periode()
        {
            var d = new DonneesPsy();
            // With period 6 of 2015, a sequence and stay ending on 30 June are expected to stay
            // inside the period.
            d.RPS.Add(DonneesPsy.LigneRPS("IPP001", "OK30JUIN", datFinSeq: "30062015", datSor: "30062015"));
            // Cut to 149 characters, one short of the fixed 150-character part LigneRPS builds,
            // this line is expected to get B001.
            d.RPS.Add(DonneesPsy.LigneRPS("IPP002", "LONGUEUR").Substring(0, 149));
            // The dot inside the IPP is expected to raise B002.
            d.RPS.Add(DonneesPsy.LigneRPS("IPP.03", "CARACTERE"));
            d.RPS.Add(DonneesPsy.LigneRPS("IPP004", "FORMAT", format: "P04"));
            // This FINESS differs from the one Traiter passes, giving B004.
            d.RPS.Add(DonneesPsy.LigneRPS("IPP005", "FINESS", finess: "690000001"));
            // The first of July is one day past the end of period 6, so B005.
            d.RPS.Add(DonneesPsy.LigneRPS("IPP006", "JUILLET", datFinSeq: "01072015", datSor: "01072015"));
            // A stay wholly in the previous year also gets B005, making two lines out of period.
            d.RPS.Add(DonneesPsy.LigneRPS("IPP007", "ANNEEAVANT", datEnt: "05122014", datDebSeq: "05122014", datFinSeq: "31122014", datSor: "31122014"));
            // An empty stay number is expected to give B006.
            d.RPS.Add(DonneesPsy.LigneRPS("IPP008", ""));
            // These two lines share an IPP but have different birth dates, and each is expected to
            // get B007.
            d.RPS.Add(DonneesPsy.LigneRPS("IPP009", "INCOHERENT"));
            d.RPS.Add(DonneesPsy.LigneRPS("IPP009", "INCOHERENT", datNaiss: "16031970"));
            // An empty line is counted among the lines read but raises no error.
            d.RPS.Add("");
            d.Traiter(periode: "6");

            // Each entry is "line number:code", in the order the errors were recorded; the numbers
            // count the lines of the file from 1.
            var codes = Moteur.ColListErrRPS.Select(e => e.ObjetErreur.NumLigne + ":" + e.ErrCod).ToList();
            Assert.Equal(new[] { "2:B001", "3:B002", "4:B003", "5:B004", "6:B005", "7:B005", "8:B006", "9:B007", "10:B007" }, codes);
            Assert.All(Moteur.ColListErrRPS, e => Assert.Equal("Bloquant", e.TypeErreur));
            Assert.Equal("OK30JUIN", Moteur.ColListRPS.Single().NoSej.Trim());
            // 11 counts every line, the empty one included. 2 counts the two B005 lines. 7 counts
            // the B001, B002, B003, B004 and B006 lines plus the two B007 lines.
            Assert.Equal(11, Moteur.EntierNbRPSLus);
            Assert.Equal(2, MoteurPublic.NB_RPS_HORSPERIODE);
            Assert.Equal(7, MoteurPublic.NB_RPS_ERRFORMAT);
        }

        /// <summary>
        /// A single line with a foreign FINESS leaves no line to process, and Traiter is expected
        /// to stop with a PivoineException instead of writing empty outputs.
        /// </summary>
        [Fact]
        public void Aucune_ligne_retenue_arrete_le_traitement()
        {
            var d = new DonneesPsy();
            d.RPS.Add(DonneesPsy.LigneRPS("IPP001", "SEJ001", finess: "690000001"));
            var ex = Assert.Throws<Quatevia.PIVOINE.COMMON.PivoineException>(() => d.Traiter());
            Assert.Contains("Arrêt du traitement", ex.Message);
        }

        /// <summary>
        /// Each stay number names the one field changed from the valid defaults of LigneRPS, and
        /// each stay is expected to get only the code it is checked against.
        /// </summary>
        [Fact]
        public void Controles_de_format_des_RPS()
        {
            var d = new DonneesPsy();
            // Day 32 of month 13 is expected to give F002.
            d.RPS.Add(DonneesPsy.LigneRPS("IPP001", "NAISSANCE", datNaiss: "32131970"));
            d.RPS.Add(DonneesPsy.LigneRPS("IPP002", "SEXE", sexe: "3"));
            d.RPS.Add(DonneesPsy.LigneRPS("IPP003", "POSTAL", cp: "ABCDE"));
            d.RPS.Add(DonneesPsy.LigneRPS("IPP004", "ENTREE", datEnt: "00002015"));
            // The sequence starts on 4 January, the day before the default entry on 5 January,
            // giving F010.
            d.RPS.Add(DonneesPsy.LigneRPS("IPP005", "SEQUENCE", datDebSeq: "04012015"));
            d.RPS.Add(DonneesPsy.LigneRPS("IPP006", "DP", dp: "F999"));
            // A two-character diagnosis, padded to eight, is expected to get the same F012 as an
            // unknown one.
            d.RPS.Add(DonneesPsy.LigneRPS("IPP009", "DPPARTIEL", dp: "F0"));
            // The first associated diagnosis is valid and the second is not, so F013 is expected.
            d.RPS.Add(DonneesPsy.LigneRPS("IPP007", "DAS", das: new[] { "F200", "Z999" }));
            // Day and month are blank while the year is valid, and no error is expected for this
            // stay.
            d.RPS.Add(DonneesPsy.LigneRPS("IPP008", "ANNEENAISS", datNaiss: "    1970"));
            d.Traiter();

            var codes = CodesParSejour();
            Assert.Equal("F002", codes["NAISSANCE"]);
            Assert.Equal("F003", codes["SEXE"]);
            Assert.Equal("F004", codes["POSTAL"]);
            Assert.Equal("F006", codes["ENTREE"]);
            Assert.Equal("F010", codes["SEQUENCE"]);
            Assert.Equal("F012", codes["DP"]);
            Assert.Equal("F012", codes["DPPARTIEL"]);
            Assert.Equal("F013", codes["DAS"]);
            Assert.False(codes.ContainsKey("ANNEENAISS"));
            // Non-blocking faults leave the RPS in the anonymised file, the postal code then
            // giving the geographic code 99999.
            var rpsa = File.ReadAllLines(FicAppli.Export.ficRPSA);
            // Three of the nine input lines reach the anonymised file.
            Assert.Equal(3, rpsa.Length);
            Assert.Equal("99999", rpsa[0].Substring(41, 5));
            // The default entry date of 05012015 gives an age of 045 at offset 37 here.
            // PivoineTests expects 044 for the full default birth date.
            Assert.Equal("045", rpsa[2].Substring(37, 3));
        }

        /// <summary>
        /// Six stays with different link faults. SEJ4 is linked by two HOSP-PMSI rows, SEJ5 by
        /// none, ADM2 has two ANO rows, ADM3's row has a changed signature, and ADM6 has three rows
        /// for two patients.
        /// </summary>
        [Fact]
        public void Codes_retour_et_doublons_du_chainage()
        {
            var d = new DonneesPsy();
            foreach (string sej in new[] { "SEJ1", "SEJ2", "SEJ3", "SEJ4", "SEJ5", "SEJ6" })
                d.RPS.Add(DonneesPsy.LigneRPS("IPP" + sej, sej));
            d.HospPmsi.Add(DonneesPsy.LigneHospPmsi("ADM1", "SEJ1"));
            d.HospPmsi.Add(DonneesPsy.LigneHospPmsi("ADM2", "SEJ2"));
            d.HospPmsi.Add(DonneesPsy.LigneHospPmsi("ADM3", "SEJ3"));
            d.HospPmsi.Add(DonneesPsy.LigneHospPmsi("ADM4A", "SEJ4"));
            d.HospPmsi.Add(DonneesPsy.LigneHospPmsi("ADM4B", "SEJ4"));
            d.HospPmsi.Add(DonneesPsy.LigneHospPmsi("ADM6", "SEJ6"));
            // This row is shorter than the 40 characters that LigneHospPmsi produces.
            d.HospPmsi.Add("TROP COURT");
            d.AnoHosp.Add(DonneesPsy.LigneAnoHosp("ANONYME1", "ADM1", codeRetour: "1000"));
            d.AnoHosp.Add(DonneesPsy.LigneAnoHosp("ANONYME2A", "ADM2"));
            d.AnoHosp.Add(DonneesPsy.LigneAnoHosp("ANONYME2B", "ADM2"));
            // Index 8 is the first character of the MagicSign_8 value, just after the 8-character
            // "ANOHOSP1" prefix, so only the signature is altered.
            d.AnoHosp.Add(DonneesPsy.LigneAnoHosp("ANONYME3", "ADM3").Remove(8, 1).Insert(8, "#"));
            // Two rows of one patient that differ in other fields, and a row of another patient.
            d.AnoHosp.Add(DonneesPsy.LigneAnoHosp("ANONYME6A", "ADM6"));
            d.AnoHosp.Add(DonneesPsy.LigneAnoHosp("ANONYME6A", "ADM6", datHosp: "06012015"));
            d.AnoHosp.Add(DonneesPsy.LigneAnoHosp("ANONYME6B", "ADM6"));
            d.Traiter();

            // Both lists are sorted before comparison, so the check holds whatever order the
            // controls record errors in.
            Assert.Equal(new[] { "A001", "A002", "A002", "A002", "A002", "CR_NSS_1" }, MoteurPublic.LstErrAHCurr.Select(e => e.ErrCod).OrderBy(c => c));
            Assert.Equal(new[] { "H001", "H002", "H002" }, MoteurPublic.LstErrHPCurr.Select(e => e.ErrCod).OrderBy(c => c));
            var codes = CodesParSejour();
            // SEJ1, whose admin id has one HOSP-PMSI row and one ANO row, is expected to get no
            // chaining code. SEJ4 and SEJ5 get only C002, and the other three stays get C001 as
            // well.
            Assert.Equal("C001,C002", codes["SEJ2"]);
            Assert.Equal("C001,C002", codes["SEJ3"]);
            Assert.Equal("C002", codes["SEJ4"]);
            Assert.Equal("C002", codes["SEJ5"]);
            Assert.Equal("C001,C002", codes["SEJ6"]);
            Assert.False(codes.ContainsKey("SEJ1"));
            // One ANO line per stay; the stays without a patient get the placeholder.
            var ano = File.ReadAllLines(Rep.Wks + "chainage.ano.txt");
            // Six lines, one per RPS stay. The first carries the ANO row's return code 1000 at
            // offset 30, and the other five carry the placeholder.
            Assert.Equal(6, ano.Length);
            Assert.Equal("1000", ano[0].Substring(30, 4));
            Assert.Equal(5, ano.Count(l => l.Substring(30, 6) == "999922"));
            // In the error log the stay identifiers of HOSP-PMSI take the columns that ANO-HOSP
            // lines leave "N/A".
            var journal = File.ReadAllLines(Rep.Log + DonneesPsy.Finess + ".2015.3.erreurs.csv", System.Text.Encoding.Default).Select(l => l.Split(';')).ToList();
            Assert.Contains(journal, c => c[2] == "H002" && c[7] == "ADM4A" && c[8] == "SEJ4" && c[11] == "N/A");
            Assert.Contains(journal, c => c[2] == "A002" && c[7] == "N/A" && c[8] == "N/A");
        }

        /// <summary>
        /// No HOSP-PMSI lines are given, so each ANO row names the stay number directly as its
        /// admin id.
        /// </summary>
        [Fact]
        public void Tests_115_116_117_entre_RPS_et_ANO_HOSP()
        {
            var d = new DonneesPsy();
            // SEJ5 and SEJ6 share IPPA but have two anonymous numbers, and both are expected to
            // get 115.1.
            d.RPS.Add(DonneesPsy.LigneRPS("IPPA", "SEJ5"));
            d.RPS.Add(DonneesPsy.LigneRPS("IPPA", "SEJ6"));
            // SEJ7 and SEJ8 have two IPPs but one anonymous number, and each is expected to get
            // 115.2.
            d.RPS.Add(DonneesPsy.LigneRPS("IPPB", "SEJ7"));
            d.RPS.Add(DonneesPsy.LigneRPS("IPPC", "SEJ8"));
            d.RPS.Add(DonneesPsy.LigneRPS("IPPD", "SEJ9"));
            d.AnoHosp.Add(DonneesPsy.LigneAnoHosp("ANONYMEA1", "SEJ5"));
            d.AnoHosp.Add(DonneesPsy.LigneAnoHosp("ANONYMEA2", "SEJ6"));
            d.AnoHosp.Add(DonneesPsy.LigneAnoHosp("ANONYMEBC", "SEJ7"));
            d.AnoHosp.Add(DonneesPsy.LigneAnoHosp("ANONYMEBC", "SEJ8"));
            // The ANO birth date and sex differ from the RPS defaults 15031970 and 1, and SEJ9 is
            // expected to get 116.0 and 117.0.
            d.AnoHosp.Add(DonneesPsy.LigneAnoHosp("ANONYMED", "SEJ9", datNaiss: "16031970", sexe: "2"));
            d.Traiter();

            var codes = CodesParSejour();
            Assert.Equal(2, Moteur.ColListErrRPS.Count(e => e.ErrCod == "115.1"));
            Assert.Equal("115.2", codes["SEJ7"]);
            Assert.Equal("115.2", codes["SEJ8"]);
            Assert.Equal("116.0,117.0", codes["SEJ9"]);
        }
    }
}
