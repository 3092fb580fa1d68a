/*
 * Reads stay records from the RSA file named in the settings and keeps those linked to the ANO
 * file that pass a fixed set of GHM, act, diagnosis, admission and age rules for one discharge
 * year. It then joins the kept stays to the embedded aso table and the TRA file, and draws a main
 * sample and a reserve sample into the inherited lists that the two properties expose. If the
 * number of stays changes across those joins, no sample is drawn and MsgRetourErreurSelection
 * holds the reason. FinessGeo must be set first, because every parsed stay receives it.
 * TestRecupererEchantillon applies the same filters to a fixed list of establishments, overwriting
 * the RSA and ANO file settings as it goes. It writes each establishment's eligible count to a
 * timestamped text file and to the console.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Quatevia.Lotas.Domaine;
using System.Windows.Forms;
using Quatevia.LotasBase.Common;
using Quatevia.ControlFiness;

namespace Quatevia.Lotas.Service
{
    /// <summary>
    /// Derives from ThemeService, which supplies the sample lists, TotalDossier,
    /// TotalDossierElligible and RecupererAleatoireEchantillon.
    /// </summary>
    public class CAService : ThemeService
    {
        /// <summary>
        /// Passed to Rsa225.ParseLigneRSA for every RSA line and copied through both projections,
        /// so it has to be assigned before RecupererEchantillon runs.
        /// </summary>
        public string FinessGeo { get; set; }
        
        /// <summary>
        /// Returns the live list that RecupererEchantillon clears and refills, not a copy, so
        /// callers see each new draw and can also change its contents.
        /// </summary>
        public List<Rsa225> ListeEchantillonPrincipale
        {
            get { return listEchantillonPrincipaleRsa225; }
        }
        /// <summary>
        /// Filled only when more eligible stays exist than the main sample size; otherwise it stays
        /// empty after the Clear in RecupererEchantillon.
        /// </summary>
        public List<Rsa225> ListeEchantillonReserve
        {
            get { return listEchantillonReserveRsa225; }
        }
        
        /// <summary>
        /// Starts empty and is set only when the chaining count check fails; RecupererEchantillon
        /// never resets it, so a message from an earlier call stays until a caller clears it.
        /// </summary>
        public string MsgRetourErreurSelection = string.Empty;
        public CAService()
        {
        }

        /// <summary>
        /// Builds the eligible population in four stages (RSA parse, ANO join plus filters, aso
        /// join, TRA join), checks that the joins neither lost nor duplicated stays, and only then
        /// replaces both sample lists.
        /// </summary>
        public void RecupererEchantillon()
        {
            try
            {
                List<Rsa225> rsa225List = new List<Rsa225>();
                // Convert.ToInt32 returns 0 for a missing key (a null string), so an absent
                // CAPRINCIPAL setting gives a main sample size of zero, while a non-numeric value
                // throws a FormatException.
                int TaillePrincipale = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["CAPRINCIPAL"]);
                int TailleReserve = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["CARESERVE"]);

                // Encoding.Default is the system ANSI code page on .NET Framework. OfType<Rsa225>
                // drops every line that the parser turns into null, so unparsable lines vanish
                // silently instead of failing the run.
                var listRsa225 = File.ReadAllLines(Properties.Settings.Default.fichierRSA, Encoding.Default)
                    .Select(lignersa => Rsa225.ParseLigneRSA(FinessGeo, lignersa)).OfType<Rsa225>().ToArray();

                // Only the IndexRSA of each ANO record is used below, as the join key that decides
                // which RSA stays are kept.
                var listAno = File.ReadAllLines(Properties.Settings.Default.fichierANO, Encoding.Default)
                    .Select(lignano => Ano.ParseLigneANO(lignano)).OfType<Ano>().ToArray();

                // Splitting on the characters of Environment.NewLine treats '\r' and '\n' as
                // separate separators, so CRLF text produces an empty entry between lines; those
                // entries are discarded only if Aso.ParseLigneASO returns null for them.
                var listAso = Properties.Resources.aso.Split(Environment.NewLine.ToCharArray())
                    .Select(ligneaso => Aso.ParseLigneASO(ligneaso)).OfType<Aso>().ToArray();

                // The inner Join yields one copy of a stay for each ANO line sharing its IndexRSA,
                // so a duplicated index duplicates the stay. In the first Where, GhmGenrsa must be
                // at least five characters long once the third-character test fails. Example:
                // "06C04x" passes on its third character "C". "14Z08x" passes only without act
                // JNJP001. Any other "14…" code is rejected. In the second Where, age is kept when
                // AgeEnAnnee is above 0 or AgeEnJour is at least 180, so a 90-day-old with
                // AgeEnAnnee 0 is dropped and a 200-day-old is kept.
                var query = listRsa225
                    .Join(listAno, r => r.IndexRSA, a => a.IndexRSA, (r, a) => r)
                    .Where(r => r.AnneeSortie == 2019 &&
                                r.MoisSortie >= 1 && r.MoisSortie<= 12 &&
                                !r.GhmGenrsa.StartsWith("28") &&
                                !r.GhmGenrsa.StartsWith("90") &&
                                !r.GhmGenrsa.StartsWith("15") &&
                                (!(r.GhmGenrsa.StartsWith("14") || r.GhmGenrsa.StartsWith("15")) || r.GhmGenrsa.Substring(0, 5) == "14Z08") && //[code 14Z08] affectation GHM pour prise en charge PMA 
                                (r.GhmGenrsa.Substring(2, 1) == "C" || //geste classant 
                                 r.GhmGenrsa.Substring(0, 5) == "03K02" ||//Choc toxique 
                                 r.GhmGenrsa.Substring(0, 5) == "05K14" ||//Greffe cardiaque sans ECMO 
                                 r.GhmGenrsa.Substring(0, 5) == "11K07" ||//Prothèse totale du sein 
                                 r.GhmGenrsa.Substring(0, 5) == "12K06" ||//Revascularisation percutanée de l'encéphale 
                                 r.GhmGenrsa.Substring(0, 5) == "09Z02" ||//[code 09Z02] Prise en charge pour chimiothérapie 
                                 r.GhmGenrsa.Substring(0, 5) == "23Z03" || //séance de radiothérapie 
                                 (r.GhmGenrsa.Substring(0, 5) == "14Z08" && !r.ListCCAM.Contains("JNJP001"))) && //[code 14Z08] affectation GHM pour prise en charge PMAPrise en charge PMA uniquement
                                (r.TypeUm1erP || r.DureeSejour == 0) &&
                                !r.ListCCAM.Contains("JDLE332")
                    )
                    .Where(r => r.ModeEntree == "8" &&
                                r.Provenance != "5" &&
                                r.ModeSortie != "9" &&
                                (r.AgeEnAnnee > 0 || r.AgeEnJour >= 180) &&
                                (!r.GhmGenrsa.StartsWith("14") || r.GhmGenrsa.Substring(0, 5) == "14Z08") && //[code 14Z08] affectation GHM pour prise en charge PMA 
                                !r.GhmGenrsa.StartsWith("15") &&
                                r.Dp.Substring(0, 4) != "Z532" &&
                                r.Dr.Substring(0, 4) != "Z532" &&
                                !r.ListDas.Contains("Z532") &&
                                !r.DpRum.Contains("Z532") &&
                                !r.TopUHCD
                    );

                // Counts every parsed stay of the year before the ANO join and the filters, so
                // TotalDossier is the denominator for the whole file, not only for eligible stays.
                this.TotalDossier = listRsa225.Where(r => r.AnneeSortie == 2019 && r.MoisSortie <= 12).Count();

                // Materialising here runs the filters once; the later queries and the count check
                // both work from this fixed list.
                List<Rsa225> listeFinaleRsa225 = Enumerable.ToList(query);
                
                List<Rsa225> ListRsa225Chainer = new List<Rsa225>();

                /*Ajout chainage*/
                IEnumerable<Rsa225> lrsaAso = from rsa225 in listeFinaleRsa225
                                              join aso in listAso on rsa225.GhmGenrsa equals aso.Ghm
                                              where aso.CodeAso == "M" || aso.CodeAso == "C" || aso.CodeAso == "O"
                                              select new Rsa225()
                                              {
                                                  // ActiviteMco is taken from the aso code, which the
                                                  // where clause has limited to M, C or O. A GHM with
                                                  // no aso row, or with any other code, drops the
                                                  // stay, and a GHM listed several times in aso yields
                                                  // several copies.
                                                  ActiviteMco = aso.CodeAso,
                                                  AgeEnAnnee = rsa225.AgeEnAnnee,
                                                  AnneeSortie = rsa225.AnneeSortie,
                                                  DateSortie = rsa225.DateSortie,
                                                  Dc = rsa225.Dc,
                                                  Dp = rsa225.Dp,
                                                  Dr = rsa225.Dr,
                                                  DureeSejour = rsa225.DureeSejour,
                                                  GhmGenrsa = rsa225.GhmGenrsa,
                                                  IndexRSA = rsa225.IndexRSA,
                                                  LitSoinsPalliatifs = rsa225.LitSoinsPalliatifs,
                                                  MatPrem2j = rsa225.MatPrem2j,
                                                  ModeEntree = rsa225.ModeEntree,
                                                  Provenance = rsa225.Provenance,
                                                  ModeSortie = rsa225.ModeSortie,
                                                  Destination = rsa225.Destination,
                                                  ListCCAM = rsa225.ListCCAM,
                                                  MoisSortie = rsa225.MoisSortie,
                                                  NbActes = rsa225.NbActes,
                                                  NbRum = rsa225.NbRum,
                                                  NbSupNN1 = rsa225.NbSupNN1,
                                                  NbSupNN2 = rsa225.NbSupNN2,
                                                  NbSupNN3 = rsa225.NbSupNN3,
                                                  NbSupREP = rsa225.NbSupREP,
                                                  NTas = rsa225.NTas,
                                                  NumeroAdministratif = rsa225.NumeroAdministratif,
                                                  NumeroRSS = rsa225.NumeroRSS,
                                                  NumSej = rsa225.NumSej,
                                                  ReaPrem2j = rsa225.ReaPrem2j,
                                                  ScPrem2j = rsa225.ScPrem2j,
                                                  SejourMultirum = rsa225.SejourMultirum,
                                                  Sexe = rsa225.Sexe,
                                                  SiPrem2j = rsa225.SiPrem2j,
                                                  SpPrem2j = rsa225.SpPrem2j,
                                                  TypeTas = rsa225.TypeTas,
                                                  TypeUm = rsa225.TypeUm,
                                                  TypeSejour = rsa225.TypeSejour,
                                                  ZsPrem2j = rsa225.ZsPrem2j,
                                                  TRS = rsa225.TRS,
                                                  IRA = rsa225.IRA,
                                                  FinessGeo = rsa225.FinessGeo
                                              };
                
                // Parsed only after the filters, because only stays that survive the aso join are
                // looked up in the TRA file by IndexRSA.
                Tra[] listTra = File.ReadAllLines(Properties.Settings.Default.fichierTRA, Encoding.Default)
                .Select(lignetra => Tra.ParseLigneTRA(lignetra)).OfType<Tra>().ToArray();
                
                // Chainage 1er séjour avec un 2d séjour 
                IEnumerable<Rsa225> PequipeChaine = from rsa225 in lrsaAso
                                                    join tra in listTra on rsa225.IndexRSA equals tra.IndexRSA
                                                    select new Rsa225()
                                                    {
                                                        // Stay data comes from the aso-joined record, but
                                                        // DateSortie, NumeroAdministratif, NumeroRSS and
                                                        // DateEntree come from the TRA line. A stay with no
                                                        // TRA line disappears, and one with several TRA
                                                        // lines appears once per line.
                                                        ActiviteMco = rsa225.ActiviteMco,
                                                        AgeEnAnnee = rsa225.AgeEnAnnee,
                                                        AnneeSortie = rsa225.AnneeSortie,
                                                        DateSortie = tra.DateSortie,
                                                        Dc = rsa225.Dc,
                                                        Dp = rsa225.Dp,
                                                        Dr = rsa225.Dr,
                                                        DureeSejour = rsa225.DureeSejour,
                                                        GhmGenrsa = rsa225.GhmGenrsa,
                                                        IndexRSA = rsa225.IndexRSA,
                                                        LitSoinsPalliatifs = rsa225.LitSoinsPalliatifs,
                                                        MatPrem2j = rsa225.MatPrem2j,
                                                        ModeEntree = rsa225.ModeEntree,
                                                        Provenance = rsa225.Provenance,
                                                        ModeSortie = rsa225.ModeSortie,
                                                        Destination = rsa225.Destination,
                                                        MoisSortie = rsa225.MoisSortie,
                                                        NbActes = rsa225.NbActes,
                                                        NbRum = rsa225.NbRum,
                                                        NbSupNN1 = rsa225.NbSupNN1,
                                                        NbSupNN2 = rsa225.NbSupNN2,
                                                        NbSupNN3 = rsa225.NbSupNN3,
                                                        NbSupREP = rsa225.NbSupREP,
                                                        NTas = rsa225.NTas,
                                                        NumeroAdministratif = tra.NumeroAdministratif,
                                                        NumeroRSS = tra.NumeroRSS,
                                                        NumSej = rsa225.NumSej,
                                                        ReaPrem2j = rsa225.ReaPrem2j,
                                                        ScPrem2j = rsa225.ScPrem2j,
                                                        SejourMultirum = rsa225.SejourMultirum,
                                                        Sexe = rsa225.Sexe,
                                                        SiPrem2j = rsa225.SiPrem2j,
                                                        SpPrem2j = rsa225.SpPrem2j,
                                                        TypeTas = rsa225.TypeTas,
                                                        TypeUm = rsa225.TypeUm,
                                                        TypeSejour = rsa225.TypeSejour,
                                                        ZsPrem2j = rsa225.ZsPrem2j,
                                                        SejourAnesth = rsa225.SejourAnesth,
                                                        TopUHCD = rsa225.TopUHCD,
                                                        DateEntree = tra.DateEntree,
                                                        ListCCAM = rsa225.ListCCAM,
                                                        TRS = rsa225.TRS,
                                                        IRA = rsa225.IRA,
                                                        FinessGeo = rsa225.FinessGeo
                                                    };
                // Enumerating PequipeChaine here runs both deferred joins, the aso join and then
                // the TRA join, at this point.
                ListRsa225Chainer.AddRange(PequipeChaine);
                // Counted over distinct IndexRSA values, so duplicates created by the joins do not
                // inflate the eligible total, but stays lost in the joins lower it.
                this.TotalDossierElligible = ListRsa225Chainer.Select(o => o.IndexRSA).Distinct().Count();

                // Example: 100 filtered stays, of which 3 have a GHM without an M/C/O aso row,
                // give 97 distinct indexes, so the message is set and the draw is skipped. The
                // left side is not distinct, so a stay duplicated by the ANO join also triggers
                // the mismatch.
                if (this.TotalDossierElligible != listeFinaleRsa225.Count())
                {
                    this.MsgRetourErreurSelection = "Problème chainage: Totaldossierelligible avant chainage = "
                        + listeFinaleRsa225.Count().ToString() + Environment.NewLine +
                        "est différent de Totaldossierelligible après chainage = " + this.TotalDossierElligible.ToString();
                    // Returning before the Clear calls leaves both sample lists holding the
                    // previous draw. Callers need to check MsgRetourErreurSelection rather than
                    // the lists to detect the failure.
                    return;
                }

                // Both lists are emptied before drawing, so a new draw replaces the previous
                // samples instead of adding to them.
                listEchantillonPrincipaleRsa225.Clear();
                listEchantillonReserveRsa225.Clear();

                // The draw is made from ListRsa225Chainer, which may still hold several rows per
                // IndexRSA. The last argument is true here and false for the reserve draw.
                RecupererAleatoireEchantillon(TaillePrincipale, ListRsa225Chainer, ref listEchantillonPrincipaleRsa225, true);
                // The reserve is drawn only when the chained list is larger than the main size.
                // Example: 40 stays with CAPRINCIPAL 60 leave the reserve empty, while 80 stays
                // allow a reserve draw from the same list.
                if (ListRsa225Chainer.Count > TaillePrincipale) RecupererAleatoireEchantillon(TailleReserve, ListRsa225Chainer, ref listEchantillonReserveRsa225, false);
            }
            catch (Exception ex)
            {
                // Builds a LotasException from the message, stack trace, the exception itself and
                // the name of the current method, which new StackFrame() resolves as the frame of
                // this method.
                LotasException dex = new LotasException(ex.Message, ex.StackTrace, ex, new StackFrame().GetMethod().Name);                
                // The caught exception is rethrown, so callers see the original exception type,
                // not LotasException.
                throw ex;
            }
        }

        /// <summary>
        /// Runs for each establishment in a fixed list: it resolves that establishment's PMSI
        /// number, finds its RSA and ANO files in an input folder, and applies the same filters and
        /// aso join as RecupererEchantillon. It records only the count of eligible stays and does
        /// not touch the sample lists.
        /// </summary>
        public void TestRecupererEchantillon()
        {
            // Declared outside the try so that the finally block can close the file on both normal
            // and failed runs.
            StreamWriter swResult = null;
            try
            {
                List<Rsa225> rsa225List = new List<Rsa225>();
                int TaillePrincipale = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["CAPRINCIPAL"]);
                int TailleReserve = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["CARESERVE"]);

                Aso[] listAso = Properties.Resources.aso.Split(Environment.NewLine.ToCharArray()).Select(ligneaso => Aso.ParseLigneASO(ligneaso)).OfType<Aso>().ToArray();
                // The file name carries a millisecond timestamp, so each run creates a new result
                // file in the working directory; append is false.
                swResult = new StreamWriter("resultat_TestRecupererEchantillon " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss-fff") + ".txt", false, Encoding.Default);

                // Only these two codes are processed. Each is looked up in the FINESS reference
                // named by the RefFiness setting.
                string[] listFiness = "170780050;170023279".Split(';');
                Quatevia.ControlFiness.CtrlFinessSrv ctrlFinessSrv = new CtrlFinessSrv(System.Configuration.ConfigurationManager.AppSettings["RefFiness"]);
                foreach (string sfinessGeo in listFiness)
                {
                    // Found again for each establishment: none keeps the codes of the one before.
                    string ffiness = string.Empty;
                    string sfiness_geo_ref = string.Empty;
                    // These three codes are skipped outright, before any lookup or file search.
                    if (sfinessGeo == "750712184" || sfinessGeo == "690781810" || sfinessGeo == "130786049") continue;
                    // The PMSI number is taken from the first reference row flagged Mco "O",
                    // trying the N_Finess column first, then Finessej, then Ftypusante. The
                    // Ftypusante branch reads IdRes instead of Finesspmsi. If no column matches,
                    // ffiness stays empty.
                    if (ctrlFinessSrv.RechListFinessParCol(NomColonne.N_Finess
                        , sfinessGeo).Where(el => el.Mco == "O").Select(f => f.Finesspmsi).Count() > 0)
                    {
                        ffiness = ctrlFinessSrv.RechListFinessParCol(NomColonne.N_Finess
                        , sfinessGeo).Where(el => el.Mco == "O").Select(f => f.Finesspmsi).ToArray()[0].ToString();
                    }
                    else if (ctrlFinessSrv.RechListFinessParCol(NomColonne.Finessej
                        , sfinessGeo).Where(el => el.Mco == "O").Select(f => f.Finesspmsi).Count() > 0)
                    {
                        ffiness = ctrlFinessSrv.RechListFinessParCol(NomColonne.Finessej
                        , sfinessGeo).Where(el => el.Mco == "O").Select(f => f.Finesspmsi).ToArray()[0].ToString();
                    }
                    else if (ctrlFinessSrv.RechListFinessParCol(NomColonne.Ftypusante
                        , sfinessGeo).Where(el => el.Mco == "O").Select(f => f.IdRes).Count() > 0)
                    {
                        ffiness = ctrlFinessSrv.RechListFinessParCol(NomColonne.Ftypusante
                        , sfinessGeo).Where(el => el.Mco == "O").Select(f => f.IdRes).ToArray()[0].ToString();
                    }
                    // Same three-column order as above, but the NoFinessEta field of the first
                    // matching row is taken. Rsa225.ParseLigneRSA then receives this value, not
                    // sfinessGeo.
                    if (ctrlFinessSrv.RechListFinessParCol(NomColonne.N_Finess
                       , sfinessGeo).Where(el => el.Mco == "O").Count() > 0)
                    {
                        sfiness_geo_ref = ctrlFinessSrv.RechListFinessParCol(NomColonne.N_Finess
                        , sfinessGeo).Where(el => el.Mco == "O").Select(f => f.NoFinessEta).ToArray()[0].ToString();
                    }
                    else if (ctrlFinessSrv.RechListFinessParCol(NomColonne.Finessej
                        , sfinessGeo).Where(el => el.Mco == "O").Count() > 0)
                    {
                        sfiness_geo_ref = ctrlFinessSrv.RechListFinessParCol(NomColonne.Finessej
                        , sfinessGeo).Where(el => el.Mco == "O").Select(f => f.NoFinessEta).ToArray()[0].ToString();
                    }
                    else if (ctrlFinessSrv.RechListFinessParCol(NomColonne.Ftypusante
                        , sfinessGeo).Where(el => el.Mco == "O").Count() > 0)
                    {
                        sfiness_geo_ref = ctrlFinessSrv.RechListFinessParCol(NomColonne.Ftypusante
                        , sfinessGeo).Where(el => el.Mco == "O").Select(f => f.NoFinessEta).ToArray()[0].ToString();
                    }
                    // Files are matched on the PMSI number as a name prefix. An empty ffiness
                    // makes the pattern "*", which lists the whole folder; that usually exceeds
                    // four files and sends the search to the geographic number on the next line.
                    string[] files = Directory.GetFiles("Y:\\lotas\\datain\\mco", ffiness + "*");
                    // No match, or more than four matches, means the PMSI-based search is not used
                    // and files are found by the geographic code instead.
                    if (files.Count() == 0 || files.Count() > 4) files = Directory.GetFiles("Y:\\lotas\\datain\\mco", sfinessGeo + "*");
                    // The two flags make the code take the first .ano and the first .rsa in
                    // directory order. Once a pair has been processed the flags are reset, so a
                    // later pair in the same list is counted too.
                    bool fichierRsaTrouve = false;
                    bool fichierAnoTrouve = false;
                    foreach (string file in files)
                    {
                        if (!fichierAnoTrouve && file.EndsWith(".ano"))
                        {
                            // Writes the shared settings that RecupererEchantillon also reads, so
                            // after this test those settings point at the last file found.
                            Properties.Settings.Default.fichierANO = file;
                            fichierAnoTrouve = true;
                        }
                        if (!fichierRsaTrouve && file.EndsWith(".rsa"))
                        {
                            Properties.Settings.Default.fichierRSA = file;
                            fichierRsaTrouve = true;
                        }
                        // Both files must be known before parsing. The non-short-circuit & is
                        // used, but since both operands are plain bools the result is the same as
                        // &&.
                        if (fichierRsaTrouve & fichierAnoTrouve)
                        {
                            // Parsing here is the same as in RecupererEchantillon, except that
                            // stays receive the reference NoFinessEta instead of the FinessGeo
                            // property.
                            var listRsa225 = File.ReadAllLines(Properties.Settings.Default.fichierRSA, Encoding.Default)
                                .Select(lignersa => Rsa225.ParseLigneRSA(sfiness_geo_ref, lignersa)).OfType<Rsa225>().ToArray();

                            var listAno = File.ReadAllLines(Properties.Settings.Default.fichierANO, Encoding.Default)
                                .Select(o => Ano.ParseLigneANO(o)).OfType<Ano>().ToArray();

                            // Same ANO join and the same two filters as RecupererEchantillon, so a
                            // change to the eligibility rules has to be made in both places to
                            // keep the test counts matching the real selection.
                            var query = listRsa225
                                .Join(listAno, r => r.IndexRSA, a => a.IndexRSA, (r, a) => r)
                                .Where(r => r.AnneeSortie == 2019 &&
                                            r.MoisSortie >= 1 && r.MoisSortie <= 12 &&
                                            !r.GhmGenrsa.StartsWith("28") &&
                                            !r.GhmGenrsa.StartsWith("90") &&
                                            !r.GhmGenrsa.StartsWith("15") &&
                                            (!(r.GhmGenrsa.StartsWith("14") || r.GhmGenrsa.StartsWith("15")) || r.GhmGenrsa.Substring(0, 5) == "14Z08") && //[code 14Z08] affectation GHM pour prise en charge PMA 
                                            (r.GhmGenrsa.Substring(2, 1) == "C" || //geste classant 
                                             r.GhmGenrsa.Substring(0, 5) == "03K02" ||//Choc toxique 
                                             r.GhmGenrsa.Substring(0, 5) == "05K14" ||//Greffe cardiaque sans ECMO 
                                             r.GhmGenrsa.Substring(0, 5) == "11K07" ||//Prothèse totale du sein 
                                             r.GhmGenrsa.Substring(0, 5) == "12K06" ||//Revascularisation percutanée de l'encéphale 
                                             r.GhmGenrsa.Substring(0, 5) == "09Z02" ||//[code 09Z02] Prise en charge pour chimiothérapie 
                                             r.GhmGenrsa.Substring(0, 5) == "23Z03" || //séance de radiothérapie 
                                             (r.GhmGenrsa.Substring(0, 5) == "14Z08" && !r.ListCCAM.Contains("JNJP001"))) && //[code 14Z08] affectation GHM pour prise en charge PMAPrise en charge PMA uniquement
                                            (r.TypeUm1erP || r.DureeSejour == 0) &&
                                            !r.ListCCAM.Contains("JDLE332")
                                )
                                .Where(r => r.ModeEntree == "8" &&
                                            r.Provenance != "5" &&
                                            r.ModeSortie != "9" &&
                                            (r.AgeEnAnnee > 0 || r.AgeEnJour >= 180) &&
                                            (!r.GhmGenrsa.StartsWith("14") || r.GhmGenrsa.Substring(0, 5) == "14Z08") && //[code 14Z08] affectation GHM pour prise en charge PMA 
                                            !r.GhmGenrsa.StartsWith("15") &&
                                            r.Dp.Substring(0, 4) != "Z532" &&
                                            r.Dr.Substring(0, 4) != "Z532" &&
                                            !r.ListDas.Contains("Z532") &&
                                            !r.DpRum.Contains("Z532") &&
                                            !r.TopUHCD
                                );

                            // Assigns the base-class TotalDossier for each file pair, so after the
                            // loop it holds the value for the last pair processed.
                            this.TotalDossier = listRsa225.Where(r => r.AnneeSortie == 2019 && r.MoisSortie >= 1 && r.MoisSortie <= 12).Count();

                            List<Rsa225> ListRsa225Chainer = new List<Rsa225>();

                            // Built straight from the deferred query, so the filters run only when
                            // ToList enumerates this join below. No TRA join is made, so this
                            // count is taken before chaining.
                            IEnumerable<Rsa225> lrsaAso = from rsa225 in query
                                                          join aso in listAso on rsa225.GhmGenrsa equals aso.Ghm
                                                          where aso.CodeAso == "M" || aso.CodeAso == "C" || aso.CodeAso == "O"
                                                          select new Rsa225()
                                                          {
                                                              // Only stay fields are copied here; FinessGeo, TRS,
                                                              // IRA and the TRA-derived dates are not carried
                                                              // over, because only the number of rows is used
                                                              // afterwards.
                                                              ActiviteMco = aso.CodeAso,
                                                              AgeEnAnnee = rsa225.AgeEnAnnee,
                                                              AnneeSortie = rsa225.AnneeSortie,
                                                              DateSortie = rsa225.DateSortie,
                                                              Dc = rsa225.Dc,
                                                              Dp = rsa225.Dp,
                                                              Dr = rsa225.Dr,
                                                              DureeSejour = rsa225.DureeSejour,
                                                              GhmGenrsa = rsa225.GhmGenrsa,
                                                              IndexRSA = rsa225.IndexRSA,
                                                              LitSoinsPalliatifs = rsa225.LitSoinsPalliatifs,
                                                              MatPrem2j = rsa225.MatPrem2j,
                                                              ModeEntree = rsa225.ModeEntree,
                                                              Provenance = rsa225.Provenance,
                                                              ModeSortie = rsa225.ModeSortie,
                                                              Destination = rsa225.Destination,
                                                              ListCCAM = rsa225.ListCCAM,
                                                              MoisSortie = rsa225.MoisSortie,
                                                              NbActes = rsa225.NbActes,
                                                              NbRum = rsa225.NbRum,
                                                              NbSupNN1 = rsa225.NbSupNN1,
                                                              NbSupNN2 = rsa225.NbSupNN2,
                                                              NbSupNN3 = rsa225.NbSupNN3,
                                                              NbSupREP = rsa225.NbSupREP,
                                                              NTas = rsa225.NTas,
                                                              NumeroAdministratif = rsa225.NumeroAdministratif,
                                                              NumeroRSS = rsa225.NumeroRSS,
                                                              NumSej = rsa225.NumSej,
                                                              ReaPrem2j = rsa225.ReaPrem2j,
                                                              ScPrem2j = rsa225.ScPrem2j,
                                                              SejourMultirum = rsa225.SejourMultirum,
                                                              Sexe = rsa225.Sexe,
                                                              SiPrem2j = rsa225.SiPrem2j,
                                                              SpPrem2j = rsa225.SpPrem2j,
                                                              TypeTas = rsa225.TypeTas,
                                                              TypeUm = rsa225.TypeUm,
                                                              TypeSejour = rsa225.TypeSejour,
                                                              ZsPrem2j = rsa225.ZsPrem2j
                                                          };

                            // Counts rows, not distinct IndexRSA values, so a stay that matches
                            // several ANO or aso lines is counted more than once.
                            int Count_Ghm_elligible = lrsaAso.ToList().Count; ;
                            FileInfo myFileInfo = new FileInfo(file);
                            // Writes one tab-separated line per processed file pair: the
                            // establishment code from the list and its eligible count.
                            swResult.WriteLine(sfinessGeo + "\t" + Count_Ghm_elligible.ToString());
                            Console.WriteLine(sfinessGeo + "\t" + Count_Ghm_elligible.ToString());
                            // Resetting both flags lets the loop pick up another .ano/.rsa pair
                            // among the remaining files of the same establishment.
                            fichierAnoTrouve = false;
                            fichierRsaTrouve = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LotasException dex = new LotasException(ex.Message, ex.StackTrace, ex, new StackFrame().GetMethod().Name);
                throw ex;
            }
            finally
            {
                // Closes the result file even when an exception escapes, so the lines written
                // before the failure are flushed to disk.
                if (swResult != null) swResult.Close();
            }
        }
    }
}
