/*
 * Draws a principal and a reserve sample of stays from flat files whose paths sit in the
 * application settings. RecupererEchantillon parses the tra, ano and rapss files and reduces each
 * stay to its first and last sequence. It keeps stays aged 18 or more that pass the date,
 * return-code, length and close-stay filters, and tags them with OBSTE, SP and EHPA flags in three
 * successive copies. The result goes to StratesHAD with an OBSTE ratio for the draws, and
 * RecupererInfosEchantillon then fills the two lists the read-only properties expose.
 * TestRecupererEchantillon repeats the filtering for each code of a fixed list, pointing the
 * shared settings at that code's files, and writes only stay counts to a timestamped text file.
 * DateDebut, DateFin, the totals and the sample lists are inherited from ThemeService and shared
 * by both methods.
 */
using Quatevia.Lotas.Domaine;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.IO;
using System.Text;
using QUATEVIA.UtilsLoTas;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;

namespace Quatevia.Lotas.Service
{
    /// <summary>
    /// DateDebut, DateFin, Totaldossier, Totaldossierelligible and the two sample list fields are
    /// used here but not declared here, so they come from ThemeService. Values set by one run stay
    /// on the object until the next run overwrites them.
    /// </summary>
    public class DPAService : ThemeService
    {
        /// <summary>
        /// Returns the inherited list object itself, not a copy, so a caller holding a list
        /// returned earlier sees it cleared when RecupererEchantillon runs again.
        /// </summary>
        public List<TraAno> lstEchantillonPrincipale { get { return listEchantillonPrincipale; } }
        public List<TraAno> lstEchantillonReserve { get { return listEchantillonReserve; } }

        /// <summary>
        /// Passed as the first argument of Rapss.Parse for every rapss line RecupererEchantillon
        /// reads, so it must be set before that call; TestRecupererEchantillon passes each list
        /// code instead and does not read this property.
        /// </summary>
        public string FinessGeo { get; set; }
        /// <summary>
        /// Runs the selection in a fixed order: the tra file gives each stay's sequence range, the
        /// ano file its dates, patient and return code, and the rapss file its attributes and
        /// flags. Every step joins on the stay number, so a stay absent from any of the three files
        /// drops out of the sample. Results land in the inherited totals and sample lists, not in a
        /// return value.
        /// </summary>
        public void RecupererEchantillon()
        {
            try
            {
                // A missing key yields a null string, which Convert.ToInt32 turns into 0; a
                // non-numeric value throws FormatException, which the catch below rewraps. These
                // sizes are passed to StratesHAD.GetEchantillon.
                var dpaPrincipal = Convert.ToInt32(ConfigurationManager.AppSettings["DPAPRINCIPAL"]);
                var dpaReserve = Convert.ToInt32(ConfigurationManager.AppSettings["DPARESERVE"]);
                // The window of the stays drawn, which the JSON header reports.
                DateDebut = DateTime.ParseExact("01/02/2018", UtilsLoTas.DATE_FORMAT, UtilsLoTas.DATE_PROVIDER);
                // DateFin bounds the exit date of valid stays inclusively, while DateDebut bounds
                // both the entry date of valid stays and the close-stay list.
                DateFin = DateTime.ParseExact("30/11/2018", UtilsLoTas.DATE_FORMAT, UtilsLoTas.DATE_PROVIDER);

                // OfType<Tra>() drops any null that Tra.Parse returns, so lines rejected that way
                // are skipped without notice; the file is read whole into memory with
                // Encoding.Default, like the ano and rapss files.
                var tras = (System.IO.File.ReadAllLines(Properties.Settings.Default.trafile, Encoding.Default).Select(o => Tra.Parse(o)).OfType<Tra>()).ToArray();

                #region Filtre pour garder uniquement la dernière sous séquence

                // One entry per stay with the lowest and highest SequenceSoussequence seen for it.
                // Example: a stay with rows at sequences 1, 2 and 3 gives min 1 and max 3; later
                // steps read entry attributes at the min and exit attributes at the max.
                var tras_groups = from a in tras
                                  group a by a.NoSejour into g
                                  select new { NoSejour = g.Key, SequenceSoussequenceMin = g.Min(p => p.SequenceSoussequence), SequenceSoussequenceMax = g.Max(p => p.SequenceSoussequence) };

                // Keeps only the row at the highest sequence of each stay, taking its
                // NoSejourAdministratif, then joins the groups again to attach min and max. If two
                // rows of a stay share the highest sequence, the stay comes out twice.
                var tras_finale = (from a in tras
                                   join b in tras_groups on a.NoSejour equals b.NoSejour
                                   where a.SequenceSoussequence == b.SequenceSoussequenceMax
                                   select new { a.NoSejour, a.NoSejourAdministratif } into c
                                   join d in tras_groups on c.NoSejour equals d.NoSejour
                                   select new TraPlus { NoSejour = c.NoSejour, NoSejourAdministratif = c.NoSejourAdministratif, SequenceSoussequenceMin = d.SequenceSoussequenceMin, SequenceSoussequenceMax = d.SequenceSoussequenceMax }).ToArray();
                #endregion

                // A null from Ano.Parse is dropped by OfType<Ano>(), as for the tra file.
                var anos = (System.IO.File.ReadAllLines(Properties.Settings.Default.anofile, Encoding.Default).Select(o => Ano.Parse(o)).OfType<Ano>()).ToArray();
                // Inner join on the stay number: a tra stay with no ano row is lost, and a stay
                // with several ano rows yields one TraAno per ano row, each carrying that row's
                // dates, patient and return code.
                var tras_anos = (from a in tras_finale
                                 join b in anos on a.NoSejour equals b.NumSejour


                                 select new TraAno
                                 {
                                     NoSejour = a.NoSejour,
                                     NoSejourAdministratif = a.NoSejourAdministratif,
                                     SequenceSoussequenceMin = a.SequenceSoussequenceMin,
                                     SequenceSoussequenceMax = a.SequenceSoussequenceMax,
                                     DateEntreeSejour = b.DateEntreeSejour,
                                     DateSortieSejour = b.DateSortieSejour,
                                     DureeSejour = b.DureeSejour,
                                     NoPatient = b.NumPatient,
                                     CodeRetour = b.CodeRetour
                                 }).ToArray();

                #region Séjours sans séjour proche du même patient

                // This list holds the stays to keep: those with no close stay of the same patient
                // and an entry on or after 01/02/2018. It is intersected with the valid stays below,
                // so it must be filled before that join.
                List<string> lstSejSansSejourProche = new List<string>();
                // A stay is kept only if no other row of the same patient lies within 30 days on
                // either side; rows with identical entry and exit dates, the item included, are
                // not compared. Example: item 10/03/2018 to 20/03/2018 and another stay entering
                // 15/04/2018 give 26 days, so the item is dropped; an entry on 25/04/2018 gives 36
                // days and does not count. Overlapping stays give gaps of zero or less and always
                // count. The test is symmetric, so both stays of a close pair are dropped. Every
                // row is scanned once per row.
                foreach (var item in tras_anos)
                {
                    // On ne garde pas les dates de sortie de séjour avec des dates de sortie de séjour proches
                    if (tras_anos.Where(c =>
                                    (c.NoPatient == item.NoPatient
                                     && !(c.DateSortieSejour == item.DateSortieSejour && c.DateEntreeSejour == item.DateEntreeSejour)
                                     && ((item.DateEntreeSejour.Subtract(c.DateSortieSejour).TotalDays <= 30 && c.DateEntreeSejour <= item.DateEntreeSejour)
                                        || (c.DateEntreeSejour.Subtract(item.DateSortieSejour).TotalDays <= 30 && c.DateEntreeSejour >= item.DateEntreeSejour))
                                    )
                                 ).Count() == 0)
                    {
                        // Only stays entering on or after DateDebut join the list; the exit date
                        // and DateFin are not checked here, but the intersection with the valid
                        // stays below applies them.
                        if (item.DateEntreeSejour >= DateDebut)
                            lstSejSansSejourProche.Add(item.NoSejour);
                    }
                }

                // Valid stays need CodeRetour exactly "000000000", entry on or after DateDebut,
                // exit on or before DateFin and DureeSejour of at least 8. DureeSejour comes from
                // the ano row and is not recomputed from the dates. Example: a stay entering
                // 01/02/2018 with DureeSejour 7 is rejected whatever its exit date.
                var tras_anos_valides = tras_anos.Where(c => c.CodeRetour == "000000000" && c.DateEntreeSejour >= DateDebut && c.DateSortieSejour <= DateFin && c.DureeSejour >= 8).ToArray();
                #endregion

                #region Traitements pour les dossiers OBSTE, SP et EHPA

                // Each rapss line is parsed with FinessGeo and null results are dropped by
                // OfType<Rapss>(); a stay can have several rapss rows, one per sequence.
                var rapss = (File.ReadAllLines(Properties.Settings.Default.rapssfile, Encoding.Default).Select(o => Rapss.Parse(FinessGeo, o)).OfType<Rapss>()).ToArray();
                // Counts distinct stays across the whole rapss file before any filter; it is the
                // denominator of the ratio handed to StratesHAD, so it does not shrink as stays
                // are excluded.
                var nbTot_dosElligible = Convert.ToDouble(rapss.Select(o => o.NumSejour).Distinct().Count());
                // Stay numbers that are both valid and free of close stays, each once; Distinct is
                // needed because the inner join repeats a stay for every matching row on either
                // side.
                var lstNorssRes = (from a in tras_anos_valides
                                   join b in lstSejSansSejourProche on a.NoSejour equals b
                                   select new { NUM = b }).Select(o => o.NUM).Distinct().ToArray();
                // Goes back to the full TraAno rows for those stays; the query is lazy and is
                // enumerated again by each join that uses it below.
                var tras_anos_elligibles = from a in tras_anos
                                           join b in lstNorssRes on a.NoSejour equals b
                                           select a;
                // Stays with any rapss row whose GHPC is "9999", at any sequence; they are removed
                // from the flag partitions below, not from tras_anos3 itself.
                List<string> sej_erreur = rapss.Where(o => o.GHPC == "9999").Select(o => o.NumSejour).ToList();
                // Entry-side attributes come from the rapss row at the stay's lowest sequence.
                // This join compares trimmed stay numbers, while the exit-side join below compares
                // them as they are, and tras_anos2 keeps only stays found by both.
                var tras_anos_ = (from a in rapss
                                  join b in tras_anos_elligibles on a.NumSejour.Trim() equals b.NoSejour.Trim()
                                  where a.SequenceSoussequence == b.SequenceSoussequenceMin
                                  select new
                                  {
                                      NOSEJ = a.NumSejour,
                                      IK = a.IndiceKarnofsky,
                                      MOD_ENT = a.ModeEntree,
                                      PROV = a.Provenance,
                                      SEXE = a.Sexe,
                                      TYP_LIEU_DOM = a.TypeLieuDomicile
                                  });

                // Exit-side attributes, including age and GHPC, come from the rapss row at the
                // highest sequence; several rapss rows at that sequence give several rows.
                var tras_anos__ = (from a in rapss
                                   join b in tras_anos_elligibles on a.NumSejour equals b.NoSejour
                                   where a.SequenceSoussequence == b.SequenceSoussequenceMax
                                   select new
                                   {
                                       NOSEJ = a.NumSejour,
                                       AGE = a.Age,
                                       MOD_SOR = a.ModeSortie,
                                       DEST = a.Destination,
                                       GHPC = a.GHPC
                                   });
                // Pairs, per stay, the first sequence's IK, sex, entry mode, provenance and
                // TypeLieuDomicile with the last sequence's age, exit mode, destination and GHPC.
                var tras_anos2 = from a in tras_anos_
                                 join b in tras_anos__ on a.NOSEJ equals b.NOSEJ
                                 select new
                                 {
                                     NOSEJ = a.NOSEJ,
                                     IK = a.IK,
                                     AGE = b.AGE,
                                     SEXE = a.SEXE,
                                     TYP_LIEU_DOM = a.TYP_LIEU_DOM,
                                     MOD_ENT = a.MOD_ENT,
                                     PROV = a.PROV,
                                     MOD_SOR = b.MOD_SOR,
                                     DEST = b.DEST,
                                     GHPC = b.GHPC
                                 };
                // The age tested is the one read at the last sequence, and stays under 18 there
                // are dropped. TYP_LIEU_DOM is not carried over; the EHPA step below reads
                // TypeLieuDomicile from the rapss rows directly.
                var tras_anos3 = (from a in tras_anos
                                  join b in tras_anos2 on a.NoSejour equals b.NOSEJ
                                  where b.AGE >= 18
                                  select new
                                  {
                                      NOSEJ = a.NoSejour,
                                      NOSEJADM = a.NoSejourAdministratif,
                                      SEQ_SOUSEQ_MIN = a.SequenceSoussequenceMin,
                                      SEQ_SOUSEQ_MAX = a.SequenceSoussequenceMax,
                                      DATE_ENT_SEJ = a.DateEntreeSejour,
                                      DATE_SOR_SEJ = a.DateSortieSejour,
                                      DURSEJ = a.DureeSejour,
                                      NOPAT = a.NoPatient,
                                      IK = b.IK,
                                      AGE = b.AGE,
                                      SEXE = b.SEXE,
                                      GHPC = b.GHPC,
                                      MOD_ENT = b.MOD_ENT,
                                      PROV = b.PROV,
                                      MOD_SOR = b.MOD_SOR,
                                      DEST = b.DEST
                                  }).ToArray();

                // List.Find returns null when no element matches, so this keeps the stay numbers
                // with no "9999" row, once each. The three flag steps all start from this list,
                // which is why stays with a "9999" row never reach tras_anos_STR.
                var tras_anos3_ = (from a in tras_anos3
                                   where sej_erreur.Find(el => el.Equals(a.NOSEJ)) == null
                                   select a.NOSEJ)
                               .Distinct().ToList();
                // Codes that mark a stay as OBSTE when found in either ModePriseChargePrincipal or
                // ModePriseChargeAssocie.
                List<string> LOF_PEC_OBST = new List<string> { "19", "20", "21" };
                // A stay is OBSTE if any of its rapss rows, at any sequence, carries one of those
                // codes in either mode field.
                var lof_sej_obste = (from a in tras_anos3_
                                     join b in rapss on a equals b.NumSejour
                                     where LOF_PEC_OBST.Find(el => el.Equals(b.ModePriseChargePrincipal) || el.Equals(b.ModePriseChargeAssocie)) != null
                                     select new { NORSS = a }
                               )
                                    .Select(a => a.NORSS).Distinct().ToList();
                // Numerator of the ratio: the same code test over the whole rapss file, not
                // limited to eligible stays, so it never exceeds nbTot_dosElligible.
                var nbTot_dosObste = Convert.ToDouble((from a in rapss
                                                       where LOF_PEC_OBST.Find(el => el.Equals(a.ModePriseChargePrincipal) || el.Equals(a.ModePriseChargeAssocie)) != null
                                                       select a.NumSejour)
                               .Distinct().Count());

                // Complement of lof_sej_obste within tras_anos3_, so each remaining stay number
                // falls in exactly one of the two lists.
                var lof_sej_cas_std = (from a in tras_anos3_
                                       where lof_sej_obste.Find(el => el.Equals(a)) == null
                                       select a)
                                   .Distinct().ToList();


                // Rebuilds full TraAno rows for OBSTE stays from tras_anos3 with OBSTE set. Each
                // later step copies every field again, so a field added to TraAno must be copied
                // in every projection or it is lost; CodeRetour is not copied here.
                var lof_tras_anos3_obste = from a in tras_anos3
                                           join b in lof_sej_obste on a.NOSEJ equals b
                                           select new TraAno
                                           {
                                               NoSejour = a.NOSEJ,
                                               NoSejourAdministratif = a.NOSEJADM,
                                               SequenceSoussequenceMin = a.SEQ_SOUSEQ_MIN,
                                               SequenceSoussequenceMax = a.SEQ_SOUSEQ_MAX,
                                               DateEntreeSejour = a.DATE_ENT_SEJ,
                                               DateSortieSejour = a.DATE_SOR_SEJ,
                                               DureeSejour = a.DURSEJ,
                                               NoPatient = a.NOPAT,
                                               IndiceKarnofsky = a.IK,
                                               Age = a.AGE,
                                               Sexe = a.SEXE,
                                               ModeEntree = a.MOD_ENT,
                                               Provenance = a.PROV,
                                               ModeSortie = a.MOD_SOR,
                                               Destination = a.DEST,
                                               GHPC = a.GHPC,
                                               OBSTE = true
                                           };

                // Same projection for the other stays with OBSTE false; the two stay lists are
                // disjoint, so no stay gets both values.
                var lof_tras_anos3_cas_std = from a in tras_anos3
                                             join b in lof_sej_cas_std on a.NOSEJ equals b
                                             select new TraAno
                                             {
                                                 NoSejour = a.NOSEJ,
                                                 NoSejourAdministratif = a.NOSEJADM,
                                                 SequenceSoussequenceMin = a.SEQ_SOUSEQ_MIN,
                                                 SequenceSoussequenceMax = a.SEQ_SOUSEQ_MAX,
                                                 DateEntreeSejour = a.DATE_ENT_SEJ,
                                                 DateSortieSejour = a.DATE_SOR_SEJ,
                                                 DureeSejour = a.DURSEJ,
                                                 NoPatient = a.NOPAT,
                                                 IndiceKarnofsky = a.IK,
                                                 Age = a.AGE,
                                                 Sexe = a.SEXE,
                                                 ModeEntree = a.MOD_ENT,
                                                 Provenance = a.PROV,
                                                 ModeSortie = a.MOD_SOR,
                                                 Destination = a.DEST,
                                                 GHPC = a.GHPC,
                                                 OBSTE = false
                                             };

                // Input of the SP step: every row of the OBSTE step, OBSTE rows first.
                List<TraAno> tras_anos_SP = new List<TraAno>();
                tras_anos_SP.AddRange(lof_tras_anos3_obste);
                tras_anos_SP.AddRange(lof_tras_anos3_cas_std);

                // SP needs a single rapss row with both DelaiSequenceEntree under 21 and "04" in
                // either mode field; a stay with the delay on one row and the code on another is
                // not SP. Example: delay 20 with principal mode "04" qualifies, delay 21 does not.
                var lof_sej_sp = (from a in tras_anos3_
                                  join b in rapss on a equals b.NumSejour
                                  where b.DelaiSequenceEntree < 21 && (b.ModePriseChargePrincipal == "04" || b.ModePriseChargeAssocie == "04")
                                  select a)
                                .Distinct().ToList();
                // Complement of lof_sej_sp within tras_anos3_, as for OBSTE.
                var lof_sej_cas_sp = (from a in tras_anos3_
                                      where lof_sej_sp.Find(el => el.Equals(a)) == null
                                      select a)
                                  .Distinct().ToList();

                // Copies each row of the OBSTE step, keeping its OBSTE flag, and sets SP true for
                // stays in lof_sej_sp.
                var lof_tras_anos3_sp = from a in tras_anos_SP
                                        join b in lof_sej_sp on a.NoSejour equals b
                                        select new TraAno
                                        {
                                            NoSejour = a.NoSejour,
                                            NoSejourAdministratif = a.NoSejourAdministratif,
                                            SequenceSoussequenceMin = a.SequenceSoussequenceMin,
                                            SequenceSoussequenceMax = a.SequenceSoussequenceMax,
                                            DateEntreeSejour = a.DateEntreeSejour,
                                            DateSortieSejour = a.DateSortieSejour,
                                            DureeSejour = a.DureeSejour,
                                            NoPatient = a.NoPatient,
                                            IndiceKarnofsky = a.IndiceKarnofsky,
                                            Age = a.Age,
                                            Sexe = a.Sexe,
                                            ModeEntree = a.ModeEntree,
                                            Provenance = a.Provenance,
                                            ModeSortie = a.ModeSortie,
                                            Destination = a.Destination,
                                            OBSTE = a.OBSTE,
                                            GHPC = a.GHPC,
                                            SP = true

                                        };
                // Same copy with SP false. Both SP lists together cover tras_anos3_, and
                // tras_anos_SP holds only those stays, so each of its rows reaches exactly one of
                // the two queries.
                var lof_tras_anos3_cas_sp = from a in tras_anos_SP
                                            join b in lof_sej_cas_sp on a.NoSejour equals b
                                            select new TraAno
                                            {
                                                NoSejour = a.NoSejour,
                                                NoSejourAdministratif = a.NoSejourAdministratif,
                                                SequenceSoussequenceMin = a.SequenceSoussequenceMin,
                                                SequenceSoussequenceMax = a.SequenceSoussequenceMax,
                                                DateEntreeSejour = a.DateEntreeSejour,
                                                DateSortieSejour = a.DateSortieSejour,
                                                DureeSejour = a.DureeSejour,
                                                NoPatient = a.NoPatient,
                                                IndiceKarnofsky = a.IndiceKarnofsky,
                                                Age = a.Age,
                                                Sexe = a.Sexe,
                                                ModeEntree = a.ModeEntree,
                                                Provenance = a.Provenance,
                                                ModeSortie = a.ModeSortie,
                                                Destination = a.Destination,
                                                OBSTE = a.OBSTE,
                                                GHPC = a.GHPC,
                                                SP = false
                                            };
                //****EHPA
                List<TraAno> tras_anos_ans = new List<TraAno>();
                // Input of the EHPA step, carrying both OBSTE and SP.
                tras_anos_ans.AddRange(lof_tras_anos3_sp);
                tras_anos_ans.AddRange(lof_tras_anos3_cas_sp);

                // A stay counts as EHPA if any rapss row, at any sequence, has TypeLieuDomicile
                // "3"; the query is lazy and is evaluated by the join below.
                var lof_sej_ehpa = rapss.Where(o => o.TypeLieuDomicile == "3").Select(o => o.NumSejour).Distinct();


                // Restricts the EHPA stays to tras_anos3_; the next list is its complement there.
                var lof_sej_ehpa_intersec = (from a in tras_anos3_
                                             join b in lof_sej_ehpa on a equals b
                                             select a).Distinct().ToList();
                var lof_sej_cas_ehpa = (from a in tras_anos3_
                                        where lof_sej_ehpa_intersec.Find(el => el.Equals(a)) == null
                                        select a)
                                  .Distinct().ToList();

                // Final copy sets EHPA true and keeps OBSTE and SP, so each row now carries all
                // three flags.
                var lof_tras_anos3_ehpa = from a in tras_anos_ans
                                          join b in lof_sej_ehpa_intersec on a.NoSejour equals b
                                          select new TraAno
                                          {
                                              NoSejour = a.NoSejour,
                                              NoSejourAdministratif = a.NoSejourAdministratif,
                                              SequenceSoussequenceMin = a.SequenceSoussequenceMin,
                                              SequenceSoussequenceMax = a.SequenceSoussequenceMax,
                                              DateEntreeSejour = a.DateEntreeSejour,
                                              DateSortieSejour = a.DateSortieSejour,
                                              DureeSejour = a.DureeSejour,
                                              NoPatient = a.NoPatient,
                                              IndiceKarnofsky = a.IndiceKarnofsky,
                                              Age = a.Age,
                                              Sexe = a.Sexe,
                                              ModeEntree = a.ModeEntree,
                                              Provenance = a.Provenance,
                                              ModeSortie = a.ModeSortie,
                                              Destination = a.Destination,
                                              OBSTE = a.OBSTE,
                                              GHPC = a.GHPC,
                                              SP = a.SP,
                                              EHPA = true
                                          };
                // Same copy with EHPA false; with the previous query it covers every row of
                // tras_anos_ans.
                var lof_tras_anos3_cas_ehpa = from a in tras_anos_ans
                                              join b in lof_sej_cas_ehpa on a.NoSejour equals b
                                              select new TraAno
                                              {
                                                  NoSejour = a.NoSejour,
                                                  NoSejourAdministratif = a.NoSejourAdministratif,
                                                  SequenceSoussequenceMin = a.SequenceSoussequenceMin,
                                                  SequenceSoussequenceMax = a.SequenceSoussequenceMax,
                                                  DateEntreeSejour = a.DateEntreeSejour,
                                                  DateSortieSejour = a.DateSortieSejour,
                                                  DureeSejour = a.DureeSejour,
                                                  NoPatient = a.NoPatient,
                                                  IndiceKarnofsky = a.IndiceKarnofsky,
                                                  Age = a.Age,
                                                  Sexe = a.Sexe,
                                                  ModeEntree = a.ModeEntree,
                                                  Provenance = a.Provenance,
                                                  ModeSortie = a.ModeSortie,
                                                  Destination = a.Destination,
                                                  OBSTE = a.OBSTE,
                                                  GHPC = a.GHPC,
                                                  SP = a.SP,
                                                  EHPA = false
                                              };

                // Rows handed to StratesHAD and used for the totals. A stay may occupy several
                // rows when an earlier join repeated it, which is why the counts below use
                // Distinct.
                List<TraAno> tras_anos_STR = new List<TraAno>();
                tras_anos_STR.AddRange(lof_tras_anos3_ehpa);
                tras_anos_STR.AddRange(lof_tras_anos3_cas_ehpa);
                #endregion Fin Oct_2019  

                // With no rapss stays the OBSTE count is also 0, and 0.0 / 0.0 would give NaN;
                // using 1 turns the ratio into 0 instead.
                if (nbTot_dosElligible == 0)
                    nbTot_dosElligible = 1;
                // The second argument is the share of OBSTE stays in the whole rapss file, not in
                // tras_anos_STR. Example: 10 OBSTE stays among 40 distinct rapss stays gives 0.25.
                StratesHAD strat = new StratesHAD(tras_anos_STR, nbTot_dosObste / nbTot_dosElligible);

                #region Tirage de BETA

                // Both draws come from the same StratesHAD instance, principal first, with the
                // sizes read from the settings.
                var lstEchPrincipale = strat.GetEchantillon(dpaPrincipal);
                var lstEchReserve = strat.GetEchantillon(dpaReserve);
                #endregion
                // Each draw is passed with its own count as the size, so the rows kept are those
                // at the indices UtilsLoTas.TAS returns for that count.
                var lstTasPrincipale = GenerateTasFor(lstEchPrincipale, lstEchPrincipale.Count);
                var lstTasReserve = GenerateTasFor(lstEchReserve, lstEchReserve.Count);
                // Totaldossier counts distinct stays after the tra and ano join, before any
                // filter; Totaldossierelligible counts distinct stays that reached tras_anos_STR.
                Totaldossier = tras_anos.Select(o => o.NoSejour).Distinct().Count();
                Totaldossierelligible = tras_anos_STR.Select(o => o.NoSejour).Distinct().Count();

                // Clears the list objects the properties expose before RecupererInfosEchantillon
                // receives the fields by ref.
                listEchantillonPrincipale.Clear();
                listEchantillonReserve.Clear();

                // Keeps drawn rows whose stay is in tras_anos_STR; a stay present in several rows
                // of tras_anos_STR makes the drawn row appear that many times.
                var lstTrain = (from p in lstTasPrincipale
                                join a in tras_anos_STR on p.NoSejour equals a.NoSejour
                                select p).ToList();
                var lstTrainReserve = (from p in lstTasReserve
                                       join a in tras_anos_STR on p.NoSejour equals a.NoSejour
                                       select p).ToList();

                // The fields go by ref, so RecupererInfosEchantillon can fill or replace them; the
                // last argument is true for the principal sample and false for the reserve.
                RecupererInfosEchantillon(dpaPrincipal, lstTrain, ref listEchantillonPrincipale, true);
                RecupererInfosEchantillon(dpaReserve, lstTrainReserve, ref listEchantillonReserve, false);
            }
            catch (Exception ex)
            {
                // Callers receive a plain Exception with the caught message, whose InnerException
                // is the caught exception's own InnerException rather than the caught exception,
                // so its type and stack trace are not attached.
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        #region Tirage de test
        /// <summary>
        /// For each code in ListBCAT, finds its .snir and .rapss files in the RepDataInHad folder,
        /// runs the same selection as RecupererEchantillon without a tra file, and writes one line
        /// of code, Totaldossier and Totaldossierelligible to a text file and the console. Samples
        /// are drawn but only the counts are kept.
        /// </summary>
        public void TestRecupererEchantillon()
        {
            // Processed in this order; each entry is a lookup key in the referential, a file-name
            // prefix in the fallback and the first argument of Rapss.Parse.
            string[] ListBCAT = {
"010000024",
"010005379",
"020000089",
"020000105",
"020004297",
"020010898",
"020014767",
"030000061",
"030000079",
"030000087",
"050000348",
"060000478",
"060000544",
"060006558",
"060785243",
"070000609",
"080008279",
"080010267",
"090000175",
"100007699",
"100010578",
"110000247",
"110005048",
"110005394",
"120783618",
"130000409",
"130000565",
"130001647",
"130002215",
"130021488",
"130021819",
"130022619",
"130024458",
"130782071",
"130783236",
"130785652",
"130802143",
"130809015",
"140000027",
"140000076",
"140000209",
"140000233",
"140000373",
"140002619",
"140016155",
"140026709",
"150000040",
"160002036",
"170000087",
"170000103",
"180000010",
"180008278",
"190000026",
"190010629",
"210003059",
"210780789",
"210987657",
"210987731",
"220000368",
"220019616",
"220020341",
"230782617",
"240000489",
"240000687",
"240011668",
"250012069",
"250012838",
"250016037",
"250016045",
"260000138",
"260000146",
"270000425",
"270000441",
"270016058",
"280001678",
"290000785",
"290032838",
"290036375",
"2A0001988",
"2A0002614",
"2B0000038",
"2B0001739",
"2B0003289",
"300000031",
"300012309",
"300013745",
"300013778",
"310000310",
"310005459",
"310016977",
"310780259",
"320004328",
"330000332",
"330000340",
"330000589",
"330025958",
"340000223",
"340016476",
"340017839",
"340017847",
"340021211",
"340780154",
"340782036",
"340796663",
"350042628",
"350044772",
"360000137",
"370009938",
"370103673",
"380000067",
"380000174",
"380000406",
"390004349",
"400008199",
"400780888",
"410005003",
"420000010",
"420002479",
"420010258",
"420010308",
"430000117",
"440000016",
"440000271",
"440012128",
"450018528",
"450018536",
"460000110",
"460006075",
"470009358",
"480001825",
"490000312",
"490016334",
"490016870",
"500000021",
"500000187",
"500000450",
"500021274",
"500021282",
"510002298",
"510017098",
"510019979",
"510020548",
"520003823",
"530000264",
"540000155",
"540001096",
"540001104",
"540010568",
"540020146",
"550000012",
"550000434",
"560000192",
"560008799",
"560018509",
"560022188",
"570000091",
"570000117",
"570000281",
"570000901",
"570001099",
"580001899",
"590025128",
"590025458",
"590032108",
"590032199",
"590035838",
"590043469",
"590045407",
"590046124",
"590048476",
"590812509",
"600000194",
"600003008",
"600010102",
"610004269",
"610005837",
"610006256",
"610006777",
"610007155",
"610007312",
"620003889",
"620010348",
"620010389",
"620013649",
"620105981",
"630000412",
"630000446",
"630008118",
"630010296",
"630010528",
"640000162",
"640000402",
"640000600",
"640013298",
"640789699",
"650001779",
"650004799",
"660000084",
"660006172",
"670005479",
"670008838",
"670780113",
"670798636",
"680007648",
"680017829",
"690000880",
"690788930",
"700000698",
"710015231",
"710978289",
"720000124",
"720016856",
"730000031",
"730000049",
"730000080",
"740000237",
"740000302",
"740000328",
"740010475",
"740781141",
"740781224",
"750042459",
"750806226",
"760000463",
"760020529",
"760021329",
"760027938",
"760035709",
"760783035",
"760805770",
"770000164",
"770016475",
"770021186",
"770021251",
"770700011",
"780004529",
"780023545",
"790000087",
"790000111",
"790017289",
"800000226",
"800000523",
"800015448",
"800015489",
"800015539",
"800015588",
"800016768",
"800016776",
"810000505",
"810007989",
"820000032",
"820000883",
"830012498",
"830019600",
"830100251",
"830100392",
"830207114",
"840011340",
"850006008",
"860000025",
"860000223",
"860008929",
"870003514",
"870004231",
"880000039",
"880006606",
"880006721",
"890009178",
"890975543",
"920300043",
"920813623",
"930000286",
"930000328",
"950000323",
"970100020",
"970100418",
"970100442",
"970102596",
"970103099",
"970111217",
"970111365",
"970111563",
"970112033",
"970112884",
"970211215",
"970212833",
"970303608",
"970303640",
"970303657",
"970304614",
"970403119",
"970404711",
"970404851",
"970405395",
"970406625",
"970407318",
"970407656",
"970410783"
                };

            // Named with the start time down to milliseconds, using hyphens because colons are not
            // allowed in Windows file names. The relative path puts it in the current working
            // directory, and false overwrites a file of the same name.
            StreamWriter sw = new StreamWriter("resultatRCG " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss-fff") + ".txt", false, Encoding.Default);
            sw.WriteLine("TestRecupererEchantillon : Start " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss-fff"));
            Console.WriteLine("TestRecupererEchantillon : Start " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss-fff"));
            try
            {
                // Read once for all codes, with the same defaults and failures as in
                // RecupererEchantillon.
                var dpaPrincipal = Convert.ToInt32(ConfigurationManager.AppSettings["DPAPRINCIPAL"]);
                var dpaReserve = Convert.ToInt32(ConfigurationManager.AppSettings["DPARESERVE"]);
                // Prefix used to look for the code's files; it ends up as the PMSI code, the IdRes
                // value or the code itself.
                var FinessGeoAvecFichierIn = "";
                // Referential service built from the RefFiness setting; it is queried up to three
                // times per code.
                var Ctrlfiness = new Quatevia.ControlFiness.CtrlFinessSrv(ConfigurationManager.AppSettings["RefFiness"]);
                // The data folder comes from the settings, so that it can point at this machine.
                var repDataIn = ConfigurationManager.AppSettings["RepDataInHad"];

                foreach (string sfinessGEO  in ListBCAT)
                {
                    // Establishments flagged Had "O" are looked up by their PMSI code, the others
                    // by their own geographic code.
                    if (Ctrlfiness.RechListFinessParCol(Quatevia.ControlFiness.NomColonne.FINESS_GEO, sfinessGEO).Where(el => el.Had=="O").Count() > 0)
                       {FinessGeoAvecFichierIn = Ctrlfiness.RechListFinessParCol(Quatevia.ControlFiness.NomColonne.FINESS_GEO, sfinessGEO).Where(el => el.Had == "O").Select(f => f.Finesspmsi).ToArray()[0];  }
                    else FinessGeoAvecFichierIn = sfinessGEO;
                    // The pattern matches names starting with the prefix, so a prefix that begins
                    // another code also picks up that code's files.
                    var files = System.IO.Directory.GetFiles(repDataIn, FinessGeoAvecFichierIn + "*");
                    // No file or more than three triggers the fallback; one to three files are
                    // taken as they are.
                    if (files.Count()==0 || files.Count()>3)
                    {
                        // An establishment missing from the referential keeps its geographic code.
                        FinessGeoAvecFichierIn = Ctrlfiness.RechListFinessParCol(Quatevia.ControlFiness.NomColonne.FINESS_GEO, sfinessGEO).Select(f => f.IdRes).FirstOrDefault() ?? sfinessGEO;
                        // Second try with the IdRes of the first referential entry for this code.
                        files = System.IO.Directory.GetFiles(repDataIn, FinessGeoAvecFichierIn + "*");
                        // Last try with the code itself. If the second try found files, even more
                        // than three, they are used; if this try also finds none, the code is
                        // reported as absent below.
                        if (files.Count()==0) { files= System.IO.Directory.GetFiles(repDataIn, sfinessGEO + "*"); }
                    }

                    // With no files at all the code goes to the else branch and gets an absence
                    // line instead of counts.
                    if (files.Count() > 0)
                    {
                        // Each flag marks that a file of its kind has been taken for the current
                        // pair, so only the first .snir and the first .rapss found are used for
                        // it.
                        bool fgrss = false;
                        bool fgano = false;

                        foreach (string file in files)
                        {
                            if (fgano == false && file.EndsWith(".snir"))
                            {
                                // Changes the shared Properties.Settings.Default object, so a
                                // later RecupererEchantillon call in the same process reads this
                                // file unless the setting is set again; the same holds for
                                // rapssfile.
                                Properties.Settings.Default.anofile = file;
                                fgano = true;
                            }
                            if (fgrss == false && file.EndsWith(".rapss"))
                            {
                                Properties.Settings.Default.rapssfile = file;
                                fgrss = true;
                            }

                            // Runs once both files are known. The flags are reset at the end, so a
                            // further .snir and .rapss later in the same list start another pass
                            // and overwrite the totals.
                            if (fgrss == true && fgano == true)
                            {
                                //###### Total Dossiers Eligibles #######
                                var rapss = (File.ReadAllLines(Properties.Settings.Default.rapssfile, Encoding.Default).Select(o => Rapss.Parse(sfinessGEO, o)).OfType<Rapss>()).ToArray();

                                // With no tra file, the sequence range per stay comes from the
                                // rapss rows themselves, parsed with the list code instead of
                                // FinessGeo.
                                var rapss_groups = from a in rapss
                                                   group a by a.NumSejour into g
                                                   select new { NOSEJ = g.Key, SEQ_SOUSEQ_MIN = g.Min(p => p.SequenceSoussequence), SEQ_SOUSEQ_MAX = g.Max(p => p.SequenceSoussequence) };

                                // Same shape as tras_finale in RecupererEchantillon, but
                                // NoSejourAdministratif is never set, and ties at the highest
                                // sequence repeat a stay in the same way.
                                var tras_anos_jointure = from a in rapss
                                                         join b in rapss_groups on a.NumSejour equals b.NOSEJ
                                                         where a.SequenceSoussequence == b.SEQ_SOUSEQ_MAX
                                                         select new { NOSEJ = a.NumSejour } into s
                                                         join d in rapss_groups on s.NOSEJ equals d.NOSEJ
                                                         select new TraPlus { NoSejour = s.NOSEJ, SequenceSoussequenceMin = d.SEQ_SOUSEQ_MIN, SequenceSoussequenceMax = d.SEQ_SOUSEQ_MAX };
                                var tras_anos = tras_anos_jointure.ToArray();
                                // Same ano parsing and inner join as in RecupererEchantillon.
                                var anos = (File.ReadAllLines(Properties.Settings.Default.anofile, Encoding.Default).Select(o => Ano.Parse(o)).OfType<Ano>()).ToArray();
                                var tras_anos_jointure2 = from a in tras_anos
                                                          join b in anos on a.NoSejour equals b.NumSejour
                                                          select new TraAno
                                                          {
                                                              NoSejour = a.NoSejour,
                                                              NoSejourAdministratif = a.NoSejourAdministratif,
                                                              SequenceSoussequenceMin = a.SequenceSoussequenceMin,
                                                              SequenceSoussequenceMax = a.SequenceSoussequenceMax,
                                                              DateEntreeSejour = b.DateEntreeSejour,
                                                              DateSortieSejour = b.DateSortieSejour,
                                                              DureeSejour = b.DureeSejour,
                                                              NoPatient = b.NumPatient,
                                                              CodeRetour = b.CodeRetour
                                                          };
                                // Materialised because the close-stay loop scans it once per row.
                                var tras_anos_tot = tras_anos_jointure2.ToArray();
                                List<string> lstSejSansSejourProche = new List<string>();
                                // Same 30-day rule as in RecupererEchantillon, with the start date
                                // parsed inline; this method does not set DateDebut or DateFin.
                                foreach (var item in tras_anos_tot)
                                {
                                    // On ne garde pas les dates de sortie de séjour avec des dates de sortie de séjour proches
                                    if (tras_anos_tot.Where(c =>
                                                    (c.NoPatient == item.NoPatient
                                                     && !(c.DateSortieSejour == item.DateSortieSejour && c.DateEntreeSejour == item.DateEntreeSejour)
                                                     && ((item.DateEntreeSejour.Subtract(c.DateSortieSejour).TotalDays <= 30 && c.DateEntreeSejour <= item.DateEntreeSejour)
                                                        || (c.DateEntreeSejour.Subtract(item.DateSortieSejour).TotalDays <= 30 && c.DateEntreeSejour >= item.DateEntreeSejour))
                                                    )
                                                 ).Count() == 0)
                                    {
                                        if (item.DateEntreeSejour >= DateTime.ParseExact("01/02/2018", UtilsLoTas.DATE_FORMAT, UtilsLoTas.DATE_PROVIDER))
                                            lstSejSansSejourProche.Add(item.NoSejour);
                                    }
                                }
                                // Same validity test with the window parsed inline on each
                                // evaluation; the query is lazy and runs when lstNorssRes is
                                // built.
                                var tras_anos_valides = tras_anos_tot.Where(ano => ano.CodeRetour == "000000000" && ano.DateEntreeSejour >= DateTime.ParseExact("01/02/2018", UtilsLoTas.DATE_FORMAT, UtilsLoTas.DATE_PROVIDER) && ano.DateSortieSejour <= DateTime.ParseExact("30/11/2018", UtilsLoTas.DATE_FORMAT, UtilsLoTas.DATE_PROVIDER) && ano.DureeSejour >= 8);
              
                                // Distinct stays in this code's rapss file before any filter: the
                                // denominator of the ratio.
                                double nbTot_dosElligible = Convert.ToDouble(rapss.Select(o => o.NumSejour).Distinct().Count());

                                // From here to the draws the steps match RecupererEchantillon one
                                // for one, so a change to the filters there needs the same change
                                // here.
                                var lstNorssRes = (from a in tras_anos_valides
                                                   join b in lstSejSansSejourProche on a.NoSejour equals b
                                                   select new
                                                   {
                                                       NUM = b
                                                   }).Select(o => o.NUM).Distinct().ToArray();

                                // Lazy, and enumerated again by both sequence-side joins below.
                                var tras_anos_elligibles = from a in tras_anos_tot
                                                           join b in lstNorssRes on a.NoSejour equals b
                                                           select a;

                                // As in RecupererEchantillon, the entry side compares trimmed stay
                                // numbers and the exit side below compares them as they are.
                                var tras_anos_ = (from a in rapss
                                                  join b in tras_anos_elligibles on a.NumSejour.Trim() equals b.NoSejour.Trim()
                                                  where a.SequenceSoussequence == b.SequenceSoussequenceMin
                                                  select new
                                                  {
                                                      NOSEJ = a.NumSejour,
                                                      IK = a.IndiceKarnofsky,
                                                      MOD_ENT = a.ModeEntree,
                                                      PROV = a.Provenance,
                                                      SEXE = a.Sexe,
                                                      TYP_LIEU_DOM = a.TypeLieuDomicile
                                                  });

                                var tras_anos__ = (from a in rapss
                                                   join b in tras_anos_elligibles on a.NumSejour equals b.NoSejour
                                                   where a.SequenceSoussequence == b.SequenceSoussequenceMax
                                                   select new
                                                   {
                                                       NOSEJ = a.NumSejour,
                                                       AGE = a.Age,
                                                       MOD_SOR = a.ModeSortie,
                                                       DEST = a.Destination,
                                                       GHPC = a.GHPC
                                                   });
                                var tras_anos2 = from a in tras_anos_
                                                 join b in tras_anos__ on a.NOSEJ equals b.NOSEJ
                                                 select new
                                                 {
                                                     NOSEJ = a.NOSEJ,
                                                     IK = a.IK,
                                                     AGE = b.AGE,
                                                     SEXE = a.SEXE,
                                                     TYP_LIEU_DOM = a.TYP_LIEU_DOM,
                                                     MOD_ENT = a.MOD_ENT,
                                                     PROV = a.PROV,
                                                     MOD_SOR = b.MOD_SOR,
                                                     DEST = b.DEST,
                                                     GHPC = b.GHPC
                                                 };
                                // Age at the last sequence decides, and stays under 18 are
                                // dropped.
                                var tras_anos3 = (from a in tras_anos_tot
                                                  join b in tras_anos2 on a.NoSejour equals b.NOSEJ
                                                  where b.AGE >= 18
                                                  select new
                                                  {
                                                      NOSEJ = a.NoSejour,
                                                      NOSEJADM = a.NoSejourAdministratif,
                                                      SEQ_SOUSEQ_MIN = a.SequenceSoussequenceMin,
                                                      SEQ_SOUSEQ_MAX = a.SequenceSoussequenceMax,
                                                      DATE_ENT_SEJ = a.DateEntreeSejour,
                                                      DATE_SOR_SEJ = a.DateSortieSejour,
                                                      DURSEJ = a.DureeSejour,
                                                      NOPAT = a.NoPatient,
                                                      IK = b.IK,
                                                      AGE = b.AGE,
                                                      SEXE = b.SEXE,
                                                      GHPC = b.GHPC,
                                                      MOD_ENT = b.MOD_ENT,
                                                      PROV = b.PROV,
                                                      MOD_SOR = b.MOD_SOR,
                                                      DEST = b.DEST
                                                  }).ToArray();

                                // Built after tras_anos3 here but used the same way: stays with a
                                // "9999" GHPC row are left out of tras_anos3_.
                                List<string> sej_erreur = rapss.Where(o => o.GHPC == "9999").Select(o => o.NumSejour).ToList();
                                var tras_anos3_ = (from a in tras_anos3
                                                   where sej_erreur.Find(el => el.Equals(a.NOSEJ)) == null
                                                   select a.NOSEJ)
                                               .Distinct().ToList();

                                ////#####################  OBSTE
                                List<string> LOF_PEC_OBST = new List<string> { "19", "20", "21" };
                                // Selects the stay numbers directly rather than through an
                                // anonymous wrapper; the list it yields is the same as in
                                // RecupererEchantillon.
                                var lof_sej_obste = (from a in tras_anos3_
                                                     join b in rapss on a equals b.NumSejour
                                                     where LOF_PEC_OBST.Find(el => el.Equals(b.ModePriseChargePrincipal) || el.Equals(b.ModePriseChargeAssocie)) != null
                                                     select a)
                                                    .Distinct().ToList();
                                // Numerator of the ratio over this code's whole rapss file.
                                var nbTot_dosObste = Convert.ToDouble((from a in rapss
                                                                       where LOF_PEC_OBST.Find(el => el.Equals(a.ModePriseChargePrincipal) || el.Equals(a.ModePriseChargeAssocie)) != null
                                                                       select a.NumSejour)
                                               .Distinct().Count());
                                var lof_sej_cas_std = (from a in tras_anos3_
                                                       where lof_sej_obste.Find(el => el.Equals(a)) == null
                                                       select a)
                                                   .Distinct().ToList();

                                // OBSTE and non-OBSTE rows are built as in RecupererEchantillon;
                                // together they cover tras_anos3_.
                                var lof_tras_anos3_obste = from a in tras_anos3
                                                           join b in lof_sej_obste on a.NOSEJ equals b
                                                           select new TraAno
                                                           {
                                                               NoSejour = a.NOSEJ,
                                                               NoSejourAdministratif = a.NOSEJADM,
                                                               SequenceSoussequenceMin = a.SEQ_SOUSEQ_MIN,
                                                               SequenceSoussequenceMax = a.SEQ_SOUSEQ_MAX,
                                                               DateEntreeSejour = a.DATE_ENT_SEJ,
                                                               DateSortieSejour = a.DATE_SOR_SEJ,
                                                               DureeSejour = a.DURSEJ,
                                                               NoPatient = a.NOPAT,
                                                               IndiceKarnofsky = a.IK,
                                                               Age = a.AGE,
                                                               Sexe = a.SEXE,
                                                               ModeEntree = a.MOD_ENT,
                                                               Provenance = a.PROV,
                                                               ModeSortie = a.MOD_SOR,
                                                               Destination = a.DEST,
                                                               GHPC = a.GHPC,
                                                               OBSTE = true
                                                           };
                                var lof_tras_anos3_cas_std = from a in tras_anos3
                                                             join b in lof_sej_cas_std on a.NOSEJ equals b
                                                             select new TraAno
                                                             {
                                                                 NoSejour = a.NOSEJ,
                                                                 NoSejourAdministratif = a.NOSEJADM,
                                                                 SequenceSoussequenceMin = a.SEQ_SOUSEQ_MIN,
                                                                 SequenceSoussequenceMax = a.SEQ_SOUSEQ_MAX,
                                                                 DateEntreeSejour = a.DATE_ENT_SEJ,
                                                                 DateSortieSejour = a.DATE_SOR_SEJ,
                                                                 DureeSejour = a.DURSEJ,
                                                                 NoPatient = a.NOPAT,
                                                                 IndiceKarnofsky = a.IK,
                                                                 Age = a.AGE,
                                                                 Sexe = a.SEXE,
                                                                 ModeEntree = a.MOD_ENT,
                                                                 Provenance = a.PROV,
                                                                 ModeSortie = a.MOD_SOR,
                                                                 Destination = a.DEST,
                                                                 GHPC = a.GHPC,
                                                                 OBSTE = false
                                                             };
                                List<TraAno> tras_anos_SP = new List<TraAno>();
                                tras_anos_SP.AddRange(lof_tras_anos3_obste);
                                tras_anos_SP.AddRange(lof_tras_anos3_cas_std);

                                ////  ##################### SP
                                var lof_sej_sp = (from a in tras_anos3_
                                                  join b in rapss on a equals b.NumSejour
                                                  where b.DelaiSequenceEntree < 21 && (b.ModePriseChargePrincipal == "04" || b.ModePriseChargeAssocie == "04")
                                                  select a)
                                                .Distinct().ToList();
                                var lof_sej_cas_sp = (from a in tras_anos3_
                                                      where lof_sej_sp.Find(el => el.Equals(a)) == null
                                                      select a)
                                                  .Distinct().ToList();

                                // SP step, keeping the OBSTE flag from tras_anos_SP.
                                var lof_tras_anos3_sp = from a in tras_anos_SP
                                                        join b in lof_sej_sp on a.NoSejour equals b
                                                        select new TraAno
                                                        {
                                                            NoSejour = a.NoSejour,
                                                            NoSejourAdministratif = a.NoSejourAdministratif,
                                                            SequenceSoussequenceMin = a.SequenceSoussequenceMin,
                                                            SequenceSoussequenceMax = a.SequenceSoussequenceMax,
                                                            DateEntreeSejour = a.DateEntreeSejour,
                                                            DateSortieSejour = a.DateSortieSejour,
                                                            DureeSejour = a.DureeSejour,
                                                            NoPatient = a.NoPatient,
                                                            IndiceKarnofsky = a.IndiceKarnofsky,
                                                            Age = a.Age,
                                                            Sexe = a.Sexe,
                                                            ModeEntree = a.ModeEntree,
                                                            Provenance = a.Provenance,
                                                            ModeSortie = a.ModeSortie,
                                                            Destination = a.Destination,
                                                            OBSTE = a.OBSTE,
                                                            GHPC = a.GHPC,
                                                            SP = true
                                                        };
                                var lof_tras_anos3_cas_sp = from a in tras_anos_SP
                                                            join b in lof_sej_cas_sp on a.NoSejour equals b
                                                            select new TraAno
                                                            {
                                                                NoSejour = a.NoSejour,
                                                                NoSejourAdministratif = a.NoSejourAdministratif,
                                                                SequenceSoussequenceMin = a.SequenceSoussequenceMin,
                                                                SequenceSoussequenceMax = a.SequenceSoussequenceMax,
                                                                DateEntreeSejour = a.DateEntreeSejour,
                                                                DateSortieSejour = a.DateSortieSejour,
                                                                DureeSejour = a.DureeSejour,
                                                                NoPatient = a.NoPatient,
                                                                IndiceKarnofsky = a.IndiceKarnofsky,
                                                                Age = a.Age,
                                                                Sexe = a.Sexe,
                                                                ModeEntree = a.ModeEntree,
                                                                Provenance = a.Provenance,
                                                                ModeSortie = a.ModeSortie,
                                                                Destination = a.Destination,
                                                                OBSTE = a.OBSTE,
                                                                GHPC = a.GHPC,
                                                                SP = false
                                                            };
                                List<TraAno> tras_anos_ans = new List<TraAno>();
                                tras_anos_ans.AddRange(lof_tras_anos3_sp);
                                tras_anos_ans.AddRange(lof_tras_anos3_cas_sp);

                                ////  ##################### EHPA
                                var lof_sej_ehpa = rapss.Where(o => o.TypeLieuDomicile == "3").Select(o => o.NumSejour).Distinct();

                                var lof_sej_ehpa_intersec = (from a in tras_anos3_
                                                             join b in lof_sej_ehpa on a equals b
                                                             select a).Distinct().ToList();
                                var lof_sej_cas_ehpa = (from a in tras_anos3_
                                                        where lof_sej_ehpa_intersec.Find(el => el.Equals(a)) == null
                                                        select a)
                                                  .Distinct().ToList();

                                // EHPA step, keeping OBSTE and SP from tras_anos_ans.
                                var lof_tras_anos3_ehpa = from a in tras_anos_ans
                                                          join b in lof_sej_ehpa_intersec on a.NoSejour equals b
                                                          select new TraAno
                                                          {
                                                              NoSejour = a.NoSejour,
                                                              NoSejourAdministratif = a.NoSejourAdministratif,
                                                              SequenceSoussequenceMin = a.SequenceSoussequenceMin,
                                                              SequenceSoussequenceMax = a.SequenceSoussequenceMax,
                                                              DateEntreeSejour = a.DateEntreeSejour,
                                                              DateSortieSejour = a.DateSortieSejour,
                                                              DureeSejour = a.DureeSejour,
                                                              NoPatient = a.NoPatient,
                                                              IndiceKarnofsky = a.IndiceKarnofsky,
                                                              Age = a.Age,
                                                              Sexe = a.Sexe,
                                                              ModeEntree = a.ModeEntree,
                                                              Provenance = a.Provenance,
                                                              ModeSortie = a.ModeSortie,
                                                              Destination = a.Destination,
                                                              OBSTE = a.OBSTE,
                                                              GHPC = a.GHPC,
                                                              SP = a.SP,
                                                              EHPA = true
                                                          };
                                var lof_tras_anos3_cas_ehpa = from a in tras_anos_ans
                                                              join b in lof_sej_cas_ehpa on a.NoSejour equals b
                                                              select new TraAno
                                                              {
                                                                  NoSejour = a.NoSejour,
                                                                  NoSejourAdministratif = a.NoSejourAdministratif,
                                                                  SequenceSoussequenceMin = a.SequenceSoussequenceMin,
                                                                  SequenceSoussequenceMax = a.SequenceSoussequenceMax,
                                                                  DateEntreeSejour = a.DateEntreeSejour,
                                                                  DateSortieSejour = a.DateSortieSejour,
                                                                  DureeSejour = a.DureeSejour,
                                                                  NoPatient = a.NoPatient,
                                                                  IndiceKarnofsky = a.IndiceKarnofsky,
                                                                  Age = a.Age,
                                                                  Sexe = a.Sexe,
                                                                  ModeEntree = a.ModeEntree,
                                                                  Provenance = a.Provenance,
                                                                  ModeSortie = a.ModeSortie,
                                                                  Destination = a.Destination,
                                                                  OBSTE = a.OBSTE,
                                                                  GHPC = a.GHPC,
                                                                  SP = a.SP,
                                                                  EHPA = false
                                                              };
                                // Final flagged rows for this code; only their distinct stay count
                                // is written out.
                                List<TraAno> tras_anos_STR = new List<TraAno>();
                                tras_anos_STR.AddRange(lof_tras_anos3_ehpa);
                                tras_anos_STR.AddRange(lof_tras_anos3_cas_ehpa);

                                // Same NaN guard as in RecupererEchantillon.
                                if (nbTot_dosElligible == 0)
                                    nbTot_dosElligible = 1;
                                // The draws and GenerateTasFor run and their results are not used;
                                // an exception from them ends the whole loop through the catch
                                // below.
                                StratesHAD strat = new StratesHAD(tras_anos_STR, nbTot_dosObste / nbTot_dosElligible);
                                var lstEchPrincipale = strat.GetEchantillon(dpaPrincipal);
                                var lstEchReserve = strat.GetEchantillon(dpaReserve);
                                GenerateTasFor(lstEchPrincipale, lstEchPrincipale.Count);
                                GenerateTasFor(lstEchReserve, lstEchReserve.Count);
                                // Overwrites the inherited totals on each pass, so after the loop
                                // they hold the values of the last code processed.
                                Totaldossier = tras_anos_tot.Select(o => o.NoSejour).Distinct().Count();
                                Totaldossierelligible = tras_anos_STR.Select(o => o.NoSejour).Distinct().Count();

                                // One semicolon-separated line per processed pair: the code,
                                // distinct stays after the ano join and distinct stays in
                                // tras_anos_STR.
                                sw.WriteLine(sfinessGEO + ";" + Totaldossier + ";" + Totaldossierelligible);
                                Console.WriteLine(sfinessGEO + ";" + Totaldossier + ";" + Totaldossierelligible);
                                fgano = false;
                                fgrss = false;
                            }
                        }
                    }
                    else
                    {
                        // Names the last prefix tried, which may be the PMSI or IdRes value rather
                        // than the list code.
                        sw.WriteLine("==> " + FinessGeoAvecFichierIn + " non présent dans les fichiers;");
                        Console.WriteLine("==> " + FinessGeoAvecFichierIn + "non présent dans les fichiers;;");

                    }



                }

            }
            catch (Exception ex)
            {
                // Same rewrap as in RecupererEchantillon; the finally block closes the writer
                // before the new exception leaves the method.
                throw new Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                // Closed on every path, so the lines written before an error are kept.
                sw.Close();
            }

        }
        #endregion

        /// <summary>
        /// Builds a new list by taking lof[i] for each index UtilsLoTas.TAS(taille_echan,
        /// lof.Count) returns, in that order, and leaves lof unchanged. Any index outside 0 to
        /// lof.Count - 1 throws ArgumentOutOfRangeException. Both callers pass lof.Count as
        /// taille_echan.
        /// </summary>
        private List<TraAno> GenerateTasFor(List<TraAno> lof, int taille_echan)
        {

            List<TraAno> newList = new List<TraAno>();
            // ToList materialises the indices, so TAS is enumerated a single time per call.
            List<int> lstTas = UtilsLoTas.TAS(taille_echan, lof.Count).ToList();
            newList.AddRange(lstTas.Select(i => lof[i]));
            return newList;
        }
    }
}
