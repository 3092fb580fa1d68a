/*
 * Draws a stroke-stay sample from flat text files. Each file is parsed line by line into records,
 * dropping lines the parser returns null for. Stays are found by matching STA signatures against
 * the three RHS signatures of each AVC record. The stay numbers found are collected into a shared
 * Hashtable index that is handed to the RHA, SHA and ANO parsers. The matching rows are joined
 * into one InfosSejourSSRSortie per retained stay or RHS, with the CCAM and CSARR acts attached.
 * The result is then split into the principal and reserve lists held by the base class. Both
 * public methods overwrite those lists and the Totaldossier counters, so the last one called wins.
 */
using Quatevia.Lotas.Domaine;
using Quatevia.Lotas.Service.Properties;
using Quatevia.LotasBase;
using Quatevia.LotasBase.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows.Forms;
using static QUATEVIA.UtilsLoTas.UtilsLoTas;

namespace Quatevia.Lotas.Service
{
    /// <summary>
    /// Sampling service for the AVC theme; its output lives in base-class fields
    /// (listEchantillonPrincipaleAVC, listEchantillonReserveAVC, Totaldossier,
    /// Totaldossierelligible) that the two Recuperer methods refill.
    /// </summary>
    public class AVCService : ThemeService
    {
        #region AVCSSR
        /// <summary>
        /// Liste des échantillons principaux
        /// </summary>
        public List<InfosSejourSSRSortie> lstEchantillonPrincipale
        {
            get
            {
                // Returns whatever list the base field holds at call time; it is cleared and
                // refilled by ref on each call to RecupererEchantillon or RecupererEchantillon2,
                // so read it after one of them has run.
                return listEchantillonPrincipaleAVC;
            }
        }
        /// <summary>
        /// Liste des échantillons réserve
        /// </summary>
        public List<InfosSejourSSRSortie> lstEchantillonReserve
        {
            get
            {
                // Filled only when the retained stays outnumber the principal sample size;
                // otherwise it stays empty after the Clear in the sampling methods.
                return listEchantillonReserveAVC;
            }
        }

        /// <summary>
        /// Handed to Rha.ParseIndexHashtableFinessGeo for every RHA line in both sampling methods,
        /// so it must be set before either is called.
        /// </summary>
        public string FinessGeo { get; set; }

        /// <summary>
        /// Variant that keeps stays inside a fixed date window and yields one output row per RHS of
        /// each retained stay, then draws a random subset through TAS before splitting it into
        /// principal and reserve lists.
        /// </summary>
        public void RecupererEchantillon()
        {

            // The window bounds come from the two literal strings, with DATE_DEB_DEFAUT and
            // DATE_FIN_DEFAUT used if parsing fails; they are applied only to the ANO dates in the
            // ano_avc query below.
            DateTime DATE_MIN_EXTRACT = Parse2DateTimeOrDefault("01012022", DATE_DEB_DEFAUT);
            DateTime DATE_MAX_EXTRACT = Parse2DateTimeOrDefault("31122022", DATE_FIN_DEFAUT);
            
            try
            {
                // A missing key gives null, which Convert.ToInt32 turns into 0; a non-numeric
                // value throws FormatException, which the catch below rewraps as LotasException.
                int DOUBLE_ECHANTILLON = Convert.ToInt32(ConfigurationManager.AppSettings["AVCPRINCIPAL"]);
                int DOUBLE_ECHANTILLON_RESERVE = Convert.ToInt32(ConfigurationManager.AppSettings["AVCRESERVE"]);
                var lof_sej = new List<InfosSejourSSRSortie>();

                // OfType<StaAVCDATA> also drops nulls, so any line for which ParseLigneAvcSSR
                // returns null is silently skipped rather than failing the whole read.
                StaAVCDATA[] avc_stadata = File.ReadAllLines(Settings.Default.avcfile, Encoding.Default).Select(l => StaAVCDATA.ParseLigneAvcSSR(l)).OfType<StaAVCDATA>().ToArray();
                Sta[] sta = File.ReadAllLines(Settings.Default.fichiersta, Encoding.Default).Select(l => Sta.Parse(l)).OfType<Sta>().ToArray();
                // Set of stay sequence numbers (values unused) built from the three signature
                // joins below; it must be complete before the RHA, SHA and ANO files are parsed,
                // since those parsers receive it.
                Hashtable lisIndexNumSeqSej = new Hashtable();
                // Deferred LINQ join: it is re-run each time it is enumerated, including in the
                // loop below, in ano_avc and inside the per-stay lookup.
                var avc_maj_sta = from r in sta join a in avc_stadata on r.SignatureRHS equals a.RHS1_sign select new { r.NumSequencielSejour, a };
                foreach (var ra in avc_maj_sta)
                {
                    // A stay can match several STA rows, so ContainsKey guards against the
                    // ArgumentException Hashtable.Add throws on a duplicate key.
                    if (!lisIndexNumSeqSej.ContainsKey(ra.NumSequencielSejour))
                    {
                        lisIndexNumSeqSej.Add(ra.NumSequencielSejour, "");
                    }
                }
                // Second and third joins only widen the index; stays matched solely through RHS2
                // or RHS3 signatures are indexed but are not joined into ano_avc, which uses the
                // RHS1 join.
                var avc_maj_sta2 = from r in sta join a in avc_stadata on r.SignatureRHS equals a.RHS2_sign select new { r.NumSequencielSejour };
                foreach (var ra in avc_maj_sta2)
                {
                    if (!lisIndexNumSeqSej.ContainsKey(ra.NumSequencielSejour))
                    {
                        lisIndexNumSeqSej.Add(ra.NumSequencielSejour, "");
                    }
                }
                var avc_maj_sta3 = from r in sta join a in avc_stadata on r.SignatureRHS equals a.RHS3_sign select new { r.NumSequencielSejour };
                foreach (var ra in avc_maj_sta3)
                {
                    if (!lisIndexNumSeqSej.ContainsKey(ra.NumSequencielSejour))
                    {
                        lisIndexNumSeqSej.Add(ra.NumSequencielSejour, "");
                    }
                }

                // The RHA, SHA and ANO parsers receive the index (and for RHA the FinessGeo), and
                // any line they return null for is removed by OfType; TRA is read without the
                // index.
                Rha[] rha = File.ReadAllLines(Settings.Default.fichierrha, Encoding.Default).Select(l => Rha.ParseIndexHashtableFinessGeo(FinessGeo, lisIndexNumSeqSej, l)).OfType<Rha>().ToArray();
                Sha[] sha = File.ReadAllLines(Settings.Default.fichiersha, Encoding.Default).Select(l => Sha.ParseHashtable(lisIndexNumSeqSej, l)).OfType<Sha>().ToArray();
                Tra[] tra = File.ReadAllLines(Settings.Default.fichiertra, Encoding.Default).Select(l => Tra.Parse(l)).OfType<Tra>().ToArray();
                Ano[] ano = File.ReadAllLines(Settings.Default.fichierano, Encoding.Default).Select(l => Ano.ParseAnoHashtableIndex(lisIndexNumSeqSej, l)).OfType<Ano>().ToArray();

                // Keeps ANO stays that also matched through the RHS1 signature and whose entry and
                // exit dates both fall inside the window, e.g. an entry of 15 Dec 2021 is excluded
                // even if exit is in 2022.
                var ano_avc = from a in ano
                              join b in avc_maj_sta on a.NumSequencielSejour equals b.NumSequencielSejour
                              where a.DateEntreeSejour >= DATE_MIN_EXTRACT && a.DateSortieSejour <= DATE_MAX_EXTRACT
                              select new { a.NumSequencielSejour, a.DateEntreeSejour, a.DateSortieSejour, a.NumPatient, b.a.List_RHS, b.a.RHS1_sign, b.a.DateSortie, b.a };

                // Adds the SHA movement fields; DateSortie is taken from the AVC record, not from
                // ANO, and SoinsPalliatifs is forced to false.
                var sejours_avc = from a in ano_avc
                                  join b in sha on a.NumSequencielSejour equals b.NumSequencielSejour
                                  select new InfosSejourSSR
                                  {
                                      NumSequencielSejour = a.NumSequencielSejour,
                                      NumAnonyme = a.NumPatient,
                                      DateEntree = a.DateEntreeSejour,
                                      DateSortie = a.DateSortie,
                                      Destination = b.Destination,
                                      ModeEntree = b.ModeEntree,
                                      Provenance = b.Provenance,
                                      ModeSortie = b.ModeSortie,
                                      SoinsPalliatifs = false,
                                      staAVCDATA = a.a
                                  };

                // Inner join with RHA gives one row per RHS of a stay: a stay with RHS 1, 2 and 3
                // in the RHA file produces three rows, each later becoming a separate output
                // record.
                var sejours_rha = from r in rha
                                  join sej in sejours_avc on r.NumSequencielSejour equals sej.NumSequencielSejour
                                  select new InfosSejourSSR
                                  {
                                      Age = r.Age,
                                      NumSequencielSejour = sej.NumSequencielSejour,
                                      NumSequencielRHS = r.NumSequenceRhs,
                                      NumAnonyme = sej.NumAnonyme,
                                      DateEntree = sej.DateEntree,
                                      DateSortie = sej.DateSortie,
                                      DureeSejour = sej.DureeSejour,
                                      Destination = sej.Destination,
                                      ModeEntree = sej.ModeEntree,
                                      Provenance = sej.Provenance,
                                      ModeSortie = sej.ModeSortie,
                                      DureeSejourTotal = sej.DureeSejourTotal,
                                      SoinsPalliatifs = sej.SoinsPalliatifs,
                                      AffectionEtiologique = r.AffectionEtiologique,
                                      Sexe = r.Sexe,
                                      ManifestationMorbide = r.ManifestationMorbide,
                                      FinalitePprincipale = r.FinalitePprincipale,
                                      staAVCDATA = sej.staAVCDATA
                                  };

                // Enumerating this query re-runs the whole join chain once; each row becomes one
                // InfosSejourSSRSortie.
                foreach (var sejour in sejours_rha)
                {
                    // Diagnostic check: compares this row's age with the age on the
                    // lowest-numbered RHS of the same stay and prints "false" to the console when
                    // they differ; the list cannot be empty because the row itself came from rha.
                    if (rha.Where(r => r.NumSequencielSejour == sejour.NumSequencielSejour).OrderBy(r => r.NumSequenceRhs).ToList()[0].Age != sejour.Age)
                    {
                        Console.WriteLine("false");
                    }
                    // Takes the first AVC record matched through RHS1 for this stay; one exists
                    // because the row passed the ano_avc join on avc_maj_sta.
                    StaAVCDATA stadata = avc_maj_sta.Where(s => s.NumSequencielSejour == sejour.NumSequencielSejour).Select(s => s.a).ToList()[0];

                    InfosSejourSSRSortie o = new InfosSejourSSRSortie();
                    o.AffectionEtiologique = sejour.AffectionEtiologique;
                    o.FinalitePprincipale = sejour.FinalitePprincipale;
                    o.ManifestationMorbide = sejour.ManifestationMorbide;
                    // Type 1 when either diagnosis code starts with I60, I61 or I62, otherwise 2;
                    // e.g. "I619" gives 1 and "I639" gives 2.
                    o.TypeAVC = sejour.AffectionEtiologique.StartsWith("I60") || sejour.AffectionEtiologique.StartsWith("I61") || sejour.AffectionEtiologique.StartsWith("I62") || sejour.ManifestationMorbide.StartsWith("I60") || sejour.ManifestationMorbide.StartsWith("I61") || sejour.ManifestationMorbide.StartsWith("I62") ? 1 : 2;
                    o.Sexe = sejour.Sexe;
                    o.GME = sejour.GMD;
                    o.DateDebut = sejour.DateEntree;
                    o.DateSortie = sejour.DateSortie;
                    // Whole days between exit and entry, truncated: entry on day 3 and exit on day
                    // 10 gives 7, a same-day stay gives 0.
                    o.DureeSejour = ((TimeSpan)(o.DateSortie - o.DateDebut)).Days;
                    o.ModeEntree = sejour.ModeEntree;
                    o.ModeSortie = sejour.ModeSortie;
                    o.Destination = sejour.Destination;
                    o.Provenance = sejour.Provenance;
                    o.Age = sejour.Age;
                    // Dependency scores are converted from the AVC record's fields; a blank or
                    // non-numeric value makes Convert.ToInt32 throw, ending the whole run through
                    // the catch below.
                    o.DepEntreeAlimentation = System.Convert.ToInt32(stadata.RHS1_alimenta);
                    o.DepEntreeComportement = System.Convert.ToInt32(stadata.RHS1_comporte);
                    o.DepEntreeContinence = System.Convert.ToInt32(stadata.RHS1_continen);
                    o.DepEntreeDeplacement = System.Convert.ToInt32(stadata.RHS1_deplacem);
                    o.DepEntreeHabillage = System.Convert.ToInt32(stadata.RHS1_habillag);
                    o.DepEntreeRelation = System.Convert.ToInt32(stadata.RHS1_relation);
                    // RHS2 scores are optional: a blank field leaves the property at its default
                    // instead of throwing.
                    if (!string.IsNullOrWhiteSpace(stadata.RHS2_comporte))
                    {
                        o.DepEntreeComportementRHS2 = System.Convert.ToInt32(stadata.RHS2_comporte);
                    }
                    if (!string.IsNullOrWhiteSpace(stadata.RHS2_relation))
                    {
                        o.DepEntreeCommunicationRHS2 = System.Convert.ToInt32(stadata.RHS2_relation);
                    }
                    // Exit scores come from the third RHS signature's fields of the same AVC
                    // record.
                    o.DepSortieAlimentation = System.Convert.ToInt32(stadata.RHS3_alimenta);
                    o.DepSortieComportement = System.Convert.ToInt32(stadata.RHS3_comporte);
                    o.DepSortieContinence = System.Convert.ToInt32(stadata.RHS3_continen);
                    o.DepSortieDeplacement = System.Convert.ToInt32(stadata.RHS3_deplacem);
                    o.DepSortieHabillage = System.Convert.ToInt32(stadata.RHS3_habillag);
                    o.DepSortieRelation = System.Convert.ToInt32(stadata.RHS3_relation);
                    o.NumSequencielSejour = sejour.NumSequencielSejour;
                    o.NumSequencielRHS = sejour.NumSequencielRHS;
                    o.NumAnonyme = sejour.NumAnonyme;
                    // Looks up the TRA row with the same stay and RHS numbers; if none exists
                    // NumSejour keeps its default, and if several exist the first in file order
                    // wins.
                    var numsej = from b in tra where (o.NumSequencielRHS == b.NumSequenceRhs & o.NumSequencielSejour == b.NumSequenceSejour) select b.NumSejour;
                    if (numsej.Count() > 0)
                    {
                        o.NumSejour = numsej.First();

                    }
                    var numadmi = from b in tra where (o.NumSequencielRHS == b.NumSequenceRhs & o.NumSequencielSejour == b.NumSequenceSejour) select b.NumAdministration;
                    if (numadmi.Count() > 0)
                    {
                        o.NumAdministration = numadmi.First();

                    }

                    // For each signature listed on the AVC record, finds the RHA row whose stay
                    // and RHS number match an STA row with that signature and appends its first
                    // match's acts; every RHS row of a stay gets the same acts because staAVCDATA
                    // is shared per stay.
                    foreach (var sej in sejour.staAVCDATA.List_RHS)
                    {

                        // b.NumSequencielRhs is converted for each pair tested, so a non-numeric
                        // value in the STA file throws here.
                        var maj_sej_rcs = from a in rha join b in sta on a.NumSequencielSejour equals b.NumSequencielSejour where b.SignatureRHS == sej && a.NumSequenceRhs == System.Convert.ToInt32(b.NumSequencielRhs) select a;
                        if (maj_sej_rcs.ToList().Count > 0)
                        {
                            o.ListeActesCCAM.AddRange(maj_sej_rcs.ToList()[0].ListeActesCCAM);
                            o.ListeActesCSARR.AddRange(maj_sej_rcs.ToList()[0].ListeActesCSARR);
                        }

                    }
                    lof_sej.Add(o);
                }

                // Plain copy of all built rows; no further filtering is applied before counting
                // and sampling.
                List<InfosSejourSSRSortie> lof_sej_retenus = (from s in lof_sej select s).ToList();
                // Counts every parsed ANO record, before the date window and the joins narrow the
                // set.
                Totaldossier = ano.Count();
                // Eligible count is the number of distinct anonymous patient numbers, so several
                // RHS rows or stays of one patient count once.
                Totaldossierelligible = lof_sej_retenus.GroupBy(a => a.NumAnonyme).ToList().Count;

                // TAS is given the combined principal plus reserve size and the number of retained
                // rows, and each element it returns is used as an index into lof_sej_retenus.
                var tabrandom = QUATEVIA.UtilsLoTas.UtilsLoTas.TAS((DOUBLE_ECHANTILLON + DOUBLE_ECHANTILLON_RESERVE), lof_sej_retenus.Count).ToList();
                List<InfosSejourSSRSortie> list_sej = tabrandom.Select(i => lof_sej_retenus[i]).ToList();
                // Both lists are cleared first so a previous run's sample does not remain, since
                // the reserve list is only refilled conditionally below.
                listEchantillonPrincipaleAVC.Clear();
                listEchantillonReserveAVC.Clear();
                // The same drawn list is passed for both calls, with the flag true for the
                // principal list and false for the reserve list.
                RecupererAleatoireEchantillonAVC(DOUBLE_ECHANTILLON,  list_sej, ref listEchantillonPrincipaleAVC, true);
                // The reserve is drawn only when there are more candidates than the principal
                // size; with 30 principal and 25 candidates the reserve stays empty.
                if (list_sej.Count > DOUBLE_ECHANTILLON)
                {
                    RecupererAleatoireEchantillonAVC(DOUBLE_ECHANTILLON_RESERVE, list_sej, ref listEchantillonReserveAVC, false);
                }

            }
            catch (Exception ex)
            {
                // Any failure is rewrapped with its message, stack trace and the name of this
                // method, read from the current stack frame.
                throw new LotasException(ex.Message, ex.StackTrace, ex, new StackFrame().GetMethod().Name);
            }
        }

        /// <summary>
        /// Variant without the date window that keeps only RHS number 1 per stay, takes NumSejour
        /// and NumAdministration from TRA through a join, and passes the whole retained list, not a
        /// TAS-indexed subset, to the sample split.
        /// </summary>
        public void RecupererEchantillon2()
        {

            try
            {
                int DOUBLE_ECHANTILLON = Convert.ToInt32(ConfigurationManager.AppSettings["AVCPRINCIPAL"]);
                int DOUBLE_ECHANTILLON_RESERVE = Convert.ToInt32(ConfigurationManager.AppSettings["AVCRESERVE"]);
                var lof_sej = new List<InfosSejourSSRSortie>();

                // Parsing and index building below follow the same steps as RecupererEchantillon,
                // so changes to one pipeline usually need mirroring in the other.
                StaAVCDATA[] avc_stadata = File.ReadAllLines(Settings.Default.avcfile, Encoding.Default).Select(l => StaAVCDATA.ParseLigneAvcSSR(l)).OfType<StaAVCDATA>().ToArray();
                Sta[] sta = File.ReadAllLines(Settings.Default.fichiersta, Encoding.Default).Select(l => Sta.Parse(l)).OfType<Sta>().ToArray();
              
                Hashtable lisIndexNumSeqSej = new Hashtable();
                
                var avc_maj_sta = from r in sta join a in avc_stadata on r.SignatureRHS equals a.RHS1_sign select new { r.NumSequencielSejour, a };
                foreach (var ra in avc_maj_sta)
                {
                    if (!lisIndexNumSeqSej.ContainsKey(ra.NumSequencielSejour))
                    {
                        lisIndexNumSeqSej.Add(ra.NumSequencielSejour, "");
                    }
                }
                var avc_maj_sta2 = from r in sta join a in avc_stadata on r.SignatureRHS equals a.RHS2_sign select new { r.NumSequencielSejour };
                foreach (var ra in avc_maj_sta2)
                {
                    if (!lisIndexNumSeqSej.ContainsKey(ra.NumSequencielSejour))
                    {
                        lisIndexNumSeqSej.Add(ra.NumSequencielSejour, "");
                    }
                }
                var avc_maj_sta3 = from r in sta join a in avc_stadata on r.SignatureRHS equals a.RHS3_sign select new { r.NumSequencielSejour };
                foreach (var ra in avc_maj_sta3)
                {
                    if (!lisIndexNumSeqSej.ContainsKey(ra.NumSequencielSejour))
                    {
                        lisIndexNumSeqSej.Add(ra.NumSequencielSejour, "");
                    }
                }

                // RHA parsing uses the same FinessGeo and index as the other method.
                Rha[] rha = File.ReadAllLines(Settings.Default.fichierrha, Encoding.Default).Select(l => Rha.ParseIndexHashtableFinessGeo(FinessGeo,lisIndexNumSeqSej, l)).OfType<Rha>().ToArray();
                Sha[] sha = File.ReadAllLines(Settings.Default.fichiersha, Encoding.Default).Select(l => Sha.ParseHashtable(lisIndexNumSeqSej, l)).OfType<Sha>().ToArray();
                Tra[] tra = File.ReadAllLines(Settings.Default.fichiertra, Encoding.Default).Select(l => Tra.Parse(l)).OfType<Tra>().ToArray();
                Ano[] ano = File.ReadAllLines(Settings.Default.fichierano, Encoding.Default).Select(l => Ano.ParseAnoHashtableIndex(lisIndexNumSeqSej, l)).OfType<Ano>().ToArray();

                // No date filter here: every ANO stay matched through the RHS1 signature is kept.
                var ano_avc = from a in ano
                              join b in avc_maj_sta on a.NumSequencielSejour equals b.NumSequencielSejour
                              select new { a.NumSequencielSejour, a.DateEntreeSejour, b.a };

                // Unlike the first variant, the stay duration is copied from SHA, and NumAnonyme
                // is not carried over.
                var sejours_avc = from a in ano_avc
                                  join b in sha on a.NumSequencielSejour equals b.NumSequencielSejour
                                  select new InfosSejourSSR
                                  {
                                      NumSequencielSejour = a.NumSequencielSejour,
                                      DateEntree = a.DateEntreeSejour,
                                      Destination = b.Destination,
                                      ModeEntree = b.ModeEntree,
                                      Provenance = b.Provenance,
                                      ModeSortie = b.ModeSortie,
                                      SoinsPalliatifs = false,
                                      staAVCDATA = a.a,
                                      DureeSejour = b.DureeSejour
                                  };

                // Restricting to RHS number 1 gives at most one RHA row per stay, unless the joins
                // above duplicated the stay.
                var RHA_total_maj = from r in rha
                                    join sej in sejours_avc on r.NumSequencielSejour equals sej.NumSequencielSejour
                                    where r.NumSequenceRhs == 1
                                    select new InfosSejourSSR
                                    {
                                        Age = r.Age,
                                        NumSequencielSejour = sej.NumSequencielSejour,
                                        NumAnonyme = sej.NumAnonyme,
                                        DateEntree = sej.DateEntree,
                                        DateSortie = sej.staAVCDATA.DateSortie,
                                        DureeSejour = sej.DureeSejour,
                                        Destination = sej.Destination,
                                        ModeEntree = sej.ModeEntree,
                                        Provenance = sej.Provenance,
                                        ModeSortie = sej.ModeSortie,
                                        DureeSejourTotal = sej.DureeSejourTotal,
                                        SoinsPalliatifs = sej.SoinsPalliatifs,
                                        AffectionEtiologique = r.AffectionEtiologique,
                                        Sexe = r.Sexe,
                                        ManifestationMorbide = r.ManifestationMorbide,
                                        FinalitePprincipale = r.FinalitePprincipale,
                                        staAVCDATA = sej.staAVCDATA
                                    };

                // Inner join on TRA RHS 1 rows: a stay with no such TRA row is dropped here
                // instead of keeping a default NumSejour.
                var RHA_total_fin = from a in tra
                                    join sej in RHA_total_maj on a.NumSequenceSejour equals sej.NumSequencielSejour
                                    where a.NumSequenceRhs == 1
                                    select new InfosSejourSSR
                                    {
                                        Age = sej.Age,
                                        NumSequencielSejour = sej.NumSequencielSejour,
                                        NumSequencielRHS = a.NumSequenceRhs,
                                        NumAnonyme = sej.NumAnonyme,
                                        DateEntree = sej.DateEntree,
                                        DateSortie = sej.staAVCDATA.DateSortie,
                                        DureeSejour = sej.DureeSejour,
                                        Destination = sej.Destination,
                                        ModeEntree = sej.ModeEntree,
                                        Provenance = sej.Provenance,
                                        ModeSortie = sej.ModeSortie,
                                        DureeSejourTotal = sej.DureeSejourTotal,
                                        SoinsPalliatifs = sej.SoinsPalliatifs,
                                        AffectionEtiologique = sej.AffectionEtiologique,
                                        Sexe = sej.Sexe,
                                        ManifestationMorbide = sej.ManifestationMorbide,
                                        FinalitePprincipale = sej.FinalitePprincipale,
                                        staAVCDATA = sej.staAVCDATA,
                                        NumSejour = a.NumSejour,
                                        NumAdministration = a.NumAdministration
                                    };
                // Grouping on every carried field collapses rows that the joins duplicated, e.g.
                // when two STA rows of one stay match the same RHS1 signature; rows differing in
                // any key field stay separate.
                var RHA_fusion = RHA_total_fin.GroupBy(sej => new { sej.Age, sej.NumSequencielSejour, sej.NumSequencielRHS, sej.DateEntree, sej.staAVCDATA.DateSortie, sej.DureeSejour, sej.Destination, sej.ModeEntree, sej.Provenance, sej.ModeSortie, sej.DureeSejourTotal, sej.SoinsPalliatifs, sej.AffectionEtiologique, sej.Sexe, sej.ManifestationMorbide, sej.FinalitePprincipale, sej.staAVCDATA, sej.NumSejour, sej.NumAdministration }).Select(g => new InfosSejourSSR { Age = g.Key.Age, NumSequencielSejour = g.Key.NumSequencielSejour, NumSequencielRHS = g.Key.NumSequencielRHS, DateEntree = g.Key.DateEntree, DateSortie = g.Key.staAVCDATA.DateSortie, DureeSejour = g.Key.DureeSejour, Destination = g.Key.Destination, ModeEntree = g.Key.ModeEntree, Provenance = g.Key.Provenance, ModeSortie = g.Key.ModeSortie, DureeSejourTotal = g.Key.DureeSejourTotal, SoinsPalliatifs = g.Key.SoinsPalliatifs, AffectionEtiologique = g.Key.AffectionEtiologique, Sexe = g.Key.Sexe, ManifestationMorbide = g.Key.ManifestationMorbide, FinalitePprincipale = g.Key.FinalitePprincipale, staAVCDATA = g.Key.staAVCDATA ,NumSejour=g.Key.NumSejour,NumAdministration=g.Key.NumAdministration });

                // Each fused row becomes one output record; the field mapping mirrors the first
                // variant.
                foreach (var  sejour in RHA_fusion)
                {

                    InfosSejourSSRSortie o = new InfosSejourSSRSortie();
                    o.AffectionEtiologique = sejour.AffectionEtiologique;
                    o.FinalitePprincipale = sejour.FinalitePprincipale;
                    o.ManifestationMorbide = sejour.ManifestationMorbide;
                    o.TypeAVC = sejour.AffectionEtiologique.StartsWith("I60") || sejour.AffectionEtiologique.StartsWith("I61") || sejour.AffectionEtiologique.StartsWith("I62") || sejour.ManifestationMorbide.StartsWith("I60") || sejour.ManifestationMorbide.StartsWith("I61") || sejour.ManifestationMorbide.StartsWith("I62") ? 1 : 2;
                    o.Sexe = sejour.Sexe;
                    o.GME = sejour.GMD;
                    o.DateDebut = sejour.DateEntree;
                    o.DateSortie =sejour.DateSortie;
                    // Unlike the first variant, both ends are counted: entry on day 3 and exit on
                    // day 10 gives 8, a same-day stay gives 1.
                    o.DureeSejour = ((TimeSpan)(o.DateSortie - o.DateDebut)).Days+1;
                    // Writes the computed duration next to the SHA duration on the console for
                    // side-by-side comparison; it has no effect on the result.
                    Console.WriteLine(o.DureeSejour.ToString() +" | " + sejour.DureeSejour.ToString());
                    o.ModeEntree = sejour.ModeEntree;
                    o.ModeSortie = sejour.ModeSortie;
                    o.Destination = sejour.Destination;
                    o.Provenance = sejour.Provenance;
                    o.Age = sejour.Age;
                    o.DepEntreeAlimentation = System.Convert.ToInt32(sejour.staAVCDATA.RHS1_alimenta);
                    o.DepEntreeComportement = System.Convert.ToInt32(sejour.staAVCDATA.RHS1_comporte);
                    o.DepEntreeContinence = System.Convert.ToInt32(sejour.staAVCDATA.RHS1_continen);
                    o.DepEntreeDeplacement = System.Convert.ToInt32(sejour.staAVCDATA.RHS1_deplacem);
                    o.DepEntreeHabillage = System.Convert.ToInt32(sejour.staAVCDATA.RHS1_habillag);
                    o.DepEntreeRelation = System.Convert.ToInt32(sejour.staAVCDATA.RHS1_relation);
                    // As in the first variant, blank RHS2 scores leave the defaults while blank
                    // RHS1 or RHS3 scores throw.
                    if (!string.IsNullOrWhiteSpace(sejour.staAVCDATA.RHS2_comporte))
                    {
                        o.DepEntreeComportementRHS2 = System.Convert.ToInt32(sejour.staAVCDATA.RHS2_comporte);
                    }
                    if (!string.IsNullOrWhiteSpace(sejour.staAVCDATA.RHS2_relation))
                    {
                        o.DepEntreeCommunicationRHS2 = System.Convert.ToInt32(sejour.staAVCDATA.RHS2_relation);
                    }
                    o.DepSortieAlimentation = System.Convert.ToInt32(sejour.staAVCDATA.RHS3_alimenta);
                    o.DepSortieComportement = System.Convert.ToInt32(sejour.staAVCDATA.RHS3_comporte);
                    o.DepSortieContinence = System.Convert.ToInt32(sejour.staAVCDATA.RHS3_continen);
                    o.DepSortieDeplacement = System.Convert.ToInt32(sejour.staAVCDATA.RHS3_deplacem);
                    o.DepSortieHabillage = System.Convert.ToInt32(sejour.staAVCDATA.RHS3_habillag);
                    o.DepSortieRelation = System.Convert.ToInt32(sejour.staAVCDATA.RHS3_relation);
                    o.NumSequencielSejour = sejour.NumSequencielSejour;
                    o.NumSequencielRHS = sejour.NumSequencielRHS;
                    // NumSejour and NumAdministration come directly from the TRA join above rather
                    // than from a lookup.
                    o.NumSejour = sejour.NumSejour;
                    o.NumAdministration = sejour.NumAdministration;
                
                    // Acts are collected exactly as in the first variant, by signature match
                    // between STA and RHA.
                    foreach (var sej in sejour.staAVCDATA.List_RHS)
                    {

                        var maj_sej_rcs = from a in rha join b in sta on a.NumSequencielSejour equals b.NumSequencielSejour where b.SignatureRHS == sej && a.NumSequenceRhs == System.Convert.ToInt32(b.NumSequencielRhs) select a;
                        if (maj_sej_rcs.ToList().Count > 0)
                        {
                            o.ListeActesCCAM.AddRange(maj_sej_rcs.ToList()[0].ListeActesCCAM);
                            o.ListeActesCSARR.AddRange(maj_sej_rcs.ToList()[0].ListeActesCSARR);
                        }

                    }
                    lof_sej.Add(o);
                }
                var lof_sej_retenus = (from s in lof_sej select s).ToList();

                // Counts every parsed ANO record, as in the first variant.
                Totaldossier = ano.Count();
                // Here eligibility counts distinct NumSejour values rather than distinct patients.
                Totaldossierelligible = lof_sej_retenus.GroupBy(a => a.NumSejour).ToList().Count;

                // The retained list is passed on in enumeration order, with no TAS draw applied
                // first.
                var list_sej = lof_sej_retenus.ToList();
                listEchantillonPrincipaleAVC.Clear();
                listEchantillonReserveAVC.Clear();
                // Lists are cleared just above, then the principal list is filled from the whole
                // retained set, and the reserve only when that set outnumbers the principal size.
                RecupererAleatoireEchantillonAVC(DOUBLE_ECHANTILLON, list_sej, ref listEchantillonPrincipaleAVC, true);
                if (list_sej.Count > DOUBLE_ECHANTILLON)
                {
                    RecupererAleatoireEchantillonAVC(DOUBLE_ECHANTILLON_RESERVE, list_sej, ref listEchantillonReserveAVC, false);
                }

            }
            catch (Exception ex)
            {
                // Failures are rewrapped the same way as in the first variant, tagged with this
                // method's name.
                throw new LotasException(ex.Message, ex.StackTrace, ex, new StackFrame().GetMethod().Name);
            }
        }
        #endregion
    }
}
