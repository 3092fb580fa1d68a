/*
 * Reads RSA lines from the file named in Settings.Default.fichierRSA and keeps only those whose
 * IndexRSA matches an ANO line with return code "000000000". It then filters them on exit year,
 * exit month, GHM prefix and TypeSejour. RecupererEchantillon also keeps the SejourAnesth records,
 * adds the ASO code of their GHM and the dates and numbers from the TRA file, stores both counts
 * and draws the main and reserve samples into the lists behind the two properties.
 * TestRecupererEchantillon repeats only the filtering for each code of a fixed list and writes the
 * counts per file pair. It overwrites Settings.Default.fichierRSA and fichierANO as it goes, so a
 * later RecupererEchantillon call reads the last pair it found.
 */
using Quatevia.Lotas.Domaine;
using Quatevia.Lotas.Service.Properties;
using Quatevia.LotasBase.Common;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
namespace Quatevia.Lotas.Service
{
	/// <summary>
	/// The sample lists, the TotalDossier and TotalDossierElligible counters and
	/// RecupererAleatoireEchantillon are not declared in this class and come from ThemeService.
	/// </summary>
	public class DANService :  ThemeService
	{
        /// <summary>
        /// Generere les echatillons principaux pour l'envoi du DAN
        /// </summary>
       public List<Rsa225> lstEchantillonPrincipale
        {
            // Returns the field's list reference itself, so a caller holding it sees the Clear and
            // refill done by RecupererEchantillon, unless the sampling call replaces the field
            // through its ref argument.
            get
            {
                return listEchantillonPrincipaleRsa225;
            }
        }
         /// <summary>
         /// Generer l'echatillon Reserve pour l'envoi du DAN
         /// </summary>
        public List<Rsa225> lstEchantillonReserve
        {
            // Stays empty after a run in which the retained count does not exceed the main sample
            // size, because RecupererEchantillon clears it before deciding whether to draw.
            get
            {
                return listEchantillonReserveRsa225;
            }
        }

        /// <summary>
        /// File reads happen eagerly through ToArray, but the joins and filters are lazy queries
        /// that run only when Count and AddRange enumerate them. joinedRsaAno is therefore
        /// evaluated once for TotalDossier and again for the retained list.
        /// </summary>
        public void RecupererEchantillon()
        {
            try
            {

                // Convert.ToInt32 turns a missing setting (null) into 0 and throws FormatException
                // on non-numeric text. The value is both the count passed for the main draw and
                // the threshold for drawing a reserve.
                int echPrincipal = Convert.ToInt32(ConfigurationManager.AppSettings["DANPRINCIPAL"]);
                int echReserve = Convert.ToInt32(ConfigurationManager.AppSettings["DANRESERVE"]);


                // OfType<Rsa225> drops every line for which ParseLigneRSA returned null.
                // Encoding.Default is the system ANSI code page on .NET Framework.
                Rsa225[] rsa225s = File.ReadAllLines(Settings.Default.fichierRSA,Encoding.Default).Select(lignersa => Rsa225.ParseLigneRSA(lignersa)).OfType<Rsa225>().ToArray();
                // Only ANO lines whose CodeRetour is exactly "000000000" are kept, and the join
                // below drops every RSA line without such a match.
                Ano[] anos = File.ReadAllLines(Settings.Default.fichierANO,Encoding.Default).Select(o => Ano.ParseLigneANO(o)).OfType<Ano>().Where(ano => ano.CodeRetour == "000000000").ToArray();
                // Splitting on each character of Environment.NewLine separately means a "\r\n"
                // resource gives an empty entry between every two lines. Those entries also go
                // through ParseLigneASO, and only non-null results stay.
                Aso[] asos = Resources.aso.Split(Environment.NewLine.ToCharArray()).Select(ligneaso => Aso.ParseLigneASO(ligneaso)).OfType<Aso>().ToArray();

                // Inner join that keeps only the RSA side. An RSA whose IndexRSA matches two
                // accepted ANO lines comes out twice.
                var joinedRsaAno = rsa225s
                    .Join(
                        anos,
                        r => r.IndexRSA,
                        a => a.IndexRSA,
                        (r, a) => r
                    );
                // Eligible means exit in 2017, MoisSortie from 6 to 11 inclusive, GhmGenrsa
                // starting with neither "28" nor "90", TypeSejour neither "A" nor "B", and
                // SejourAnesth true. For example, a record leaving in month 5 is excluded whatever
                // its other values.
                var rsaselligibles =
                    joinedRsaAno.Where(r => r.AnneeSortie == 2017 && r.MoisSortie >= 6 && r.MoisSortie <= 11
                                            && !r.GhmGenrsa.StartsWith("28") && !r.GhmGenrsa.StartsWith("90") && r.TypeSejour != "A"
                                            && r.TypeSejour != "B" && r.SejourAnesth);


                // Same conditions without the SejourAnesth test, used only for the TotalDossier
                // count.
                var rsas = joinedRsaAno.Where(r => r.AnneeSortie == 2017 && r.MoisSortie >= 6 && r.MoisSortie <= 11
                                                   && !r.GhmGenrsa.StartsWith("28") && !r.GhmGenrsa.StartsWith("90") && r.TypeSejour != "A"
                                                   && r.TypeSejour != "B");

                // Enumerates the join and filter here, and the eligible query repeats that work
                // when AddRange runs.
                TotalDossier = rsas.Count();


                // Materialises the final result so that the count and both sampling calls work on
                // one fixed list.
                List<Rsa225> rsaToRetainList = new List<Rsa225>();

                // Records whose GHM has no ASO row are dropped, and a GHM listed twice in the ASO
                // table yields two copies. ActiviteMco takes the ASO code, and properties not
                // assigned here, such as DateEntree and SejourAnesth, keep whatever Rsa225
                // initialises them to.
                var joinedRsaAnoAso =
                  rsaselligibles.Join(
                                asos,
                                rsa => rsa.GhmGenrsa,
                                aso => aso.Ghm,
                                (rsa, aso) => new Rsa225
                                {
                                    ActiviteMco = aso.CodeAso,
                                    AgeEnAnnee = rsa.AgeEnAnnee,
                                    AnneeSortie = rsa.AnneeSortie,
                                    DateSortie = rsa.DateSortie,
                                    Dc = rsa.Dc,
                                    Dp = rsa.Dp,
                                    Dr = rsa.Dr,
                                    DureeSejour = rsa.DureeSejour,
                                    GhmGenrsa = rsa.GhmGenrsa,
                                    IndexRSA = rsa.IndexRSA,
                                    LitSoinsPalliatifs = rsa.LitSoinsPalliatifs,
                                    MatPrem2j = rsa.MatPrem2j,
                                    ModeEntree = rsa.ModeEntree,
                                    Provenance = rsa.Provenance,
                                    ModeSortie = rsa.ModeSortie,
                                    Destination = rsa.Destination,
                                    ListCCAM = rsa.ListCCAM,
                                    MoisSortie = rsa.MoisSortie,
                                    NbActes = rsa.NbActes,
                                    NbRum = rsa.NbRum,
                                    NbSupNN1 = rsa.NbSupNN1,
                                    NbSupNN2 = rsa.NbSupNN2,
                                    NbSupNN3 = rsa.NbSupNN3,
                                    NbSupREP = rsa.NbSupREP,
                                    NTas = rsa.NTas,
                                    NumeroAdministratif = rsa.NumeroAdministratif,
                                    NumeroRSS = rsa.NumeroRSS,
                                    NumSej = rsa.NumSej,
                                    ReaPrem2j = rsa.ReaPrem2j,
                                    ScPrem2j = rsa.ScPrem2j,
                                    SejourMultirum = rsa.SejourMultirum,
                                    Sexe = rsa.Sexe,
                                    SiPrem2j = rsa.SiPrem2j,
                                    SpPrem2j = rsa.SpPrem2j,
                                    TypeTas = rsa.TypeTas,
                                    TypeUm = rsa.TypeUm,
                                    TypeSejour = rsa.TypeSejour,
                                    ZsPrem2j = rsa.ZsPrem2j
                                });


                // Parsed the same way as the RSA file. This read happens before any of the lazy
                // joins above has run.
                Tra[] tras = File.ReadAllLines(Settings.Default.fichierTRA, Encoding.Default).Select(lignetra => Tra.ParseLigneTRA(lignetra)).OfType<Tra>().ToArray();


                // Joins on IndexRSA, so a record with no TRA line is dropped. DateSortie,
                // DateEntree, NumeroAdministratif and NumeroRSS come from the TRA line and every
                // other value from the record built by the ASO join.
                var rsaTra =
                          joinedRsaAnoAso.Join(
                                        tras,
                                        rsa => rsa.IndexRSA,
                                        tra => tra.IndexRSA,
                                        (rsa, tra) => new Rsa225
                                        {
                                            ActiviteMco = rsa.ActiviteMco,
                                            AgeEnAnnee = rsa.AgeEnAnnee,
                                            AnneeSortie = rsa.AnneeSortie,
                                            DateSortie = tra.DateSortie,
                                            DateEntree = tra.DateEntree,
                                            Dc = rsa.Dc,
                                            Dp = rsa.Dp,
                                            Dr = rsa.Dr,
                                            DureeSejour = rsa.DureeSejour,
                                            GhmGenrsa = rsa.GhmGenrsa,
                                            IndexRSA = rsa.IndexRSA,
                                            LitSoinsPalliatifs = rsa.LitSoinsPalliatifs,
                                            MatPrem2j = rsa.MatPrem2j,
                                            ModeEntree = rsa.ModeEntree,
                                            Provenance = rsa.Provenance,
                                            ModeSortie = rsa.ModeSortie,
                                            Destination = rsa.Destination,
                                            ListCCAM = rsa.ListCCAM,
                                            MoisSortie = rsa.MoisSortie,
                                            NbActes = rsa.NbActes,
                                            NbRum = rsa.NbRum,
                                            NbSupNN1 = rsa.NbSupNN1,
                                            NbSupNN2 = rsa.NbSupNN2,
                                            NbSupNN3 = rsa.NbSupNN3,
                                            NbSupREP = rsa.NbSupREP,
                                            NTas = rsa.NTas,
                                            NumeroAdministratif = tra.NumeroAdministratif,
                                            NumeroRSS = tra.NumeroRSS,
                                            NumSej = rsa.NumSej,
                                            ReaPrem2j = rsa.ReaPrem2j,
                                            ScPrem2j = rsa.ScPrem2j,
                                            SejourMultirum = rsa.SejourMultirum,
                                            Sexe = rsa.Sexe,
                                            SiPrem2j = rsa.SiPrem2j,
                                            SpPrem2j = rsa.SpPrem2j,
                                            TypeTas = rsa.TypeTas,
                                            TypeUm = rsa.TypeUm,
                                            TypeSejour = rsa.TypeSejour,
                                            ZsPrem2j = rsa.ZsPrem2j
                                        });




                // Enumerating here runs the whole lazy chain: the RSA/ANO join, the eligibility
                // filter, the ASO join and the TRA join.
                rsaToRetainList.AddRange(rsaTra);





                // Counts the records that passed the filters, SejourAnesth, the ASO join and the
                // TRA join. The test method stores a different measure in the same counter.
                TotalDossierElligible = rsaToRetainList.Count();

       

                // Clearing both lists first keeps the previous run's records out of this run's
                // results.
                listEchantillonPrincipaleRsa225.Clear();
                listEchantillonReserveRsa225.Clear();
                // The final argument is true for the main draw and false for the reserve draw.
                RecupererAleatoireEchantillon(echPrincipal, rsaToRetainList, ref listEchantillonPrincipaleRsa225, true );
                // The reserve draw runs only when more records remain than the main size. For
                // example, with DANPRINCIPAL at 60, 75 retained records lead to a reserve draw,
                // while 60 retained records leave the reserve list empty.
                if (rsaToRetainList.Count > echPrincipal)
                {
                    // Receives the same full rsaToRetainList that the main draw was given.
                    RecupererAleatoireEchantillon(echReserve, rsaToRetainList, ref listEchantillonReserveRsa225,false);
                }
            }
            catch (Exception ex)
            {
                // A StackFrame built with no argument describes the current method, so the name
                // passed is RecupererEchantillon. The LotasException object is built and not kept.
                new LotasException(ex.Message, ex.StackTrace, ex, (new System.Diagnostics.StackFrame()).GetMethod().Name);
                // The caller receives the same exception object that was caught.
                throw ex;
            }

        }
        /// <summary>
        /// For each code in a fixed list, pairs an .ano file with an .rsa file from a fixed folder
        /// and runs only the filtering stage. It writes one line of counts per pair to a result
        /// file and to the console.
        /// </summary>
        public void TestRecupererEchantillon()
        {
            // Declared outside the try so the finally block can close it. It stays null if the
            // StreamWriter constructor throws, which is why the close is guarded.
            StreamWriter sw = null;
            try
            {

                int echPrincipal = Convert.ToInt32(ConfigurationManager.AppSettings["DANPRINCIPAL"]);
                int echReserve = Convert.ToInt32(ConfigurationManager.AppSettings["DANRESERVE"]);

                // The append argument is false, so each run overwrites the result file.
                sw = new StreamWriter("P:\\API\\pole pmsi\\LOTAS\\2018\\MCO\\DAN\\resultat2.txt", false, Encoding.Default);




                // Each code from the semicolon-separated list drives one directory search. The
                // codes are used as written, so they must match the start of the file names
                // exactly.
                foreach (string fini in "010007300;010008407;010780054;010780062;010780195;010780203;020000063;020000253;020000261;020000287;020000360;020004404;020010047;030780092;030780100;030780118;030780548;030781116;030785430;040780215;040780470;040788879;050000090;050000116;050002948;060000528;060021417;060780442;060780491;060780517;060780590;060780665;060780699;060780715;060780723;060780756;060780897;060780947;060780954;060780988;060781200;060785011;060785219;060791761;060791811;060794013;060800166;070000096;070002878;070005566;070780168;070780358;070780374;070780408;070780424;080000037;080000615;080001969;080010465;080010473;090780107;090781774;090781816;100000017;100000082;100000124;100000157;100002351;100006279;110780061;110780137;110780228;110780483;110780772;120004528;120004619;120780044;120780069;120780085;130001647;130001928;130008253;130037922;130041767;130041916;130042096;130043664;130044753;130780521;130781289;130781370;130781446;130781479;130781867;130782071;130782147;130782162;130782634;130782675;130783236;130783293;130783327;130783665;130783723;130783962;130784051;130784234;130784713;130784903;130785389;130785512;130785652;130785678;130786361;130786445;130786742;130789274;130789316;130804297;130810740;140000035;140000092;140000100;140000118;140000159;140000290;140000639;140002452;140016759;140017237;140018730;140026279;140026709;150780088;150780096;150780732;160000170;160000279;160000451;160000493;160006037;160013207;160014411;170023279;170780050;170780167;170780175;170780191;170780225;170780563;170780613;170780621;170780647;170780662;180000028;180000051;180000069;180000358;180004145;190000042;190000059;190000075;190000224;190000257;200000145;200100139;200100154;200200079;200200392;210011847;210012142;210012175;210012670;210780110;210780136;210780417;210780581;210780706;210780789;210780979;220000020;220000046;220000079;220000103;220000111;220000152;220005045;220005599;220022800;230780041;230780058;230780157;240000059;240000117;240000190;240000208;240000216;240000448;250000015;250000270;250000452;250011848;260000021;260000047;260000054;260000104;260000260;260003017;260006267;260016910;270000060;270000086;270000102;270000326;270000862;270023724;280000183;280000449;280000589;280500075;280504267;280505777;290000017;290000041;290000074;290000140;290000207;290000215;290000728;290000785;290004142;290019777;290020700;290021542;290023431;2A0000014;2B0000020;300002508;300017498;300780038;300780046;300780053;300780137;300780152;300781465;300788502;310026083;310780101;310780150;310780259;310780283;310780309;310780366;310780382;310780671;310781000;310781067;310781406;310781505;310781695;310782016;310782347;320780067;320780117;330000332;330000340;330000662;330027509;330780040;330780081;330780115;330780206;330780255;330780263;330780271;330780479;330780487;330780495;330780503;330780511;330780529;330780537;330781196;330781204;330781220;330781253;330781303;330781402;330782582;340009885;340011295;340015502;340015965;340022979;340780055;340780139;340780147;340780154;340780477;340780493;340780535;340780634;340780642;340780667;340780675;340780717;340780725;340780741;350000022;350000030;350000048;350000055;350000121;350000139;350000196;350002192;350002812;350005146;350005179;360000046;360000053;360000129;370000051;370000085;370000093;370000481;370000564;370000606;370000614;370007569;370013286;380012658;380013037;380020123;380780031;380780049;380780056;380780080;380780197;380780288;380781435;380784751;380785956;380786442;390780146;390780161;390780559;390780575;390780609;400011177;400780193;400780342;400780359;400782769;410000087;410000103;410000202;410004998;420002495;420010050;420010241;420011413;420013831;420780033;420780504;420780652;420782310;420782591;420784878;430000018;430000034;430000109;440000057;440000289;440000313;440000404;440000412;440000487;440000511;440000651;440001113;440002020;440024982;440029338;440029379;440033819;440041580;440048700;440050433;440053643;450000088;450000096;450000104;450000112;450000237;450000245;450000294;450010079;450012968;460780083;460780091;460780208;460780216;470000027;470000324;470001660;470016049;470016171;480780097;490000031;490000155;490000262;490000676;490002037;490007929;490014909;490015906;490528452;490540440;500000013;500000054;500000112;500000146;500000203;500000401;500002357;510000029;510000037;510000060;510000078;510000185;510000193;510000227;510000243;510000516;510012040;520780032;520780057;520780073;520780156;520780180;520780214;530000025;530000074;530000371;530031962;540000049;540000080;540000361;540000445;540000452;540000478;540000486;540000767;540001096;540002078;540003019;540013224;550000020;550000178;550003354;560000044;560002511;560002933;560005746;560007510;560008799;560014748;560023210;570000083;570000158;570000216;570000356;570000364;570000455;570000596;570000646;570001057;570001099;570003079;570005165;570015099;570025254;570026252;580780039;580780096;580780138;590000188;590001749;590006896;590008041;590052056;590780060;590780193;590780227;590780250;590780268;590780284;590780342;590780383;590781415;590781571;590781605;590781621;590781662;590781803;590781902;590781951;590782165;590782215;590782298;590782421;590782439;590782546;590782553;590782637;590782652;590783239;590788964;590790655;590797353;590813176;590813382;590813507;590815056;590816310;590817458;600008643;600010862;600100168;600100176;600100184;600100648;600100713;600100721;600100754;600101984;600110175;610006421;610780074;610780082;610780090;610780165;610780199;610790594;620000026;620003376;620006049;620025346;620100057;620100099;620100487;620100651;620100685;620100735;620100750;620101311;620101337;620101360;620101501;620103432;620103440;620105940;620106088;620116046;630000479;630780211;630780369;630780989;630780997;630781003;630781011;630781029;630781839;630783108;640016580;640017638;640018206;640780268;640780417;640780490;640780748;640780813;640780821;640780938;640780946;640780987;640781225;640781290;640787156;650002579;650780158;650780174;650780679;650783160;660006305;660780180;660780628;660780669;660780776;660780784;660790387;670000025;670013325;670013341;670017755;670018068;670780063;670780170;670780188;670780212;670780337;670780345;670780378;670780386;670780543;670797539;670798636;680000320;680000494;680000973;680001005;680001195;680020088;680020336;690000427;690022959;690023239;690023411;690029186;690042080;690780036;690780044;690780093;690780150;690780200;690780226;690780259;690780358;690780366;690780382;690780390;690780416;690780648;690780655;690780663;690781836;690782222;690782271;690782834;690783154;690783220;690784137;690784152;690784178;690793468;690805361;690807367;690807599;700004591;700780174;710006859;710780263;710780644;710780917;710780958;710781410;710781451;710781824;710976705;710978347;720000025;720000199;720000231;720006022;720016724;720017748;730000015;730002839;730004298;730780103;730780459;730780525;740001839;740014345;740780416;740780424;740780440;740781133;740790258;740790381;750000523;750000549;750006728;750100042;750100075;750100091;750100109;750100125;750100166;750100208;750100232;750100273;750110025;750140014;750150013;750150104;750160012;750300014;750300071;750300089;750300097;750300121;750300139;750300154;750300360;750300410;750300493;750300550;750300592;750300667;750300741;750300766;750300774;750300840;750300857;750300881;750300915;750300931;750301137;750301145;750301160;750790164;750803447;750803454;760021329;760024042;760025312;760027292;760780023;760780197;760780205;760780239;760780247;760780262;760780510;760780619;760780668;760780726;760780734;760780742;760780783;760780791;760780825;760921809;770021145;770021152;770110054;770110070;770150019;770300010;770300135;770300143;770300192;770300275;770300283;770790707;770813400;780000436;780001236;780002697;780018727;780110011;780110052;780110078;780150066;780300075;780300125;780300208;780300323;780300364;780300406;780300414;780300422;780300455;790000012;790006654;790009948;800000028;800000044;800000069;800000093;800002503;800009466;800009920;800013179;800015729;800018491;810000224;810000331;810000380;810000455;810101170;810101444;820000016;820000040;820000057;820000065;820004950;830100103;830100251;830100319;830100327;830100368;830100392;830100418;830100434;830100459;830100475;830100517;830100525;830100533;830100558;830100566;830100574;830100590;830100616;830200523;840000012;840000046;840000087;840000285;840000327;840000350;840000400;840000467;840004659;840006597;840013312;840013445;840017172;840019053;850000019;850000035;850000084;850000118;850000126;850000134;850009010;860010321;860013382;860014208;860780311;860780568;870000015;870000023;870000031;870000288;870000411;880007059;880007299;880780077;880780093;880788591;890000037;890000169;890000409;890000433;890002389;890970569;900000035;900000365;910002773;910019447;910110014;910110055;910110063;910150010;910150028;910300011;910300029;910300144;910300177;910300219;910300300;910300359;910803543;910805357;920000460;920000643;920000650;920000684;920009909;920026374;920100013;920100021;920100039;920100047;920100054;920110020;920120011;920300043;920300183;920300191;920300365;920300415;920300597;920300712;920300753;920300761;920300787;920300837;920300936;930021480;930100037;930100045;930110036;930110051;930110069;930150032;930300025;930300066;930300082;930300116;930300264;930300298;930300553;930300587;930300595;930300629;930300645;940000649;940000664;940006679;940016819;940100027;940100043;940100068;940110018;940110042;940120017;940300031;940300163;940300270;940300379;940300445;940300494;940300551;940300569;940813033;950001370;950013870;950032714;950110015;950110049;950110080;950300095;950300202;950300244;950300277;950300350;950807982;970100012;970100020;970100178;970100186;970100228;970202313;970202321;970211207;970300265;970302022;970302055;970302121;970403606;970404844;970408589;970421038;970462024;970462073;970462081;970462107;970466751;980500003".Split(';'))
                {
                    // The pattern code + "*" lists files whose names begin with the code, in
                    // whatever order the file system returns them.
                    var files = Directory.GetFiles(@"Y:\lotas\datain\mco", fini + "*");
                    // The two flags record whether an .rsa and an .ano path have been chosen for
                    // the current pair. They start false for each code and are reset after each
                    // processed pair.
                    bool fichierRSACree = false;
                    bool fichierANOCree = false;
                    foreach (string fichier in files)
                    {

                        // Only the first .ano seen since the last completed pair is taken; later
                        // ones are skipped until an .rsa completes the pair. EndsWith is
                        // case-sensitive, so ".ANO" does not match.
                        if (!fichierANOCree && fichier.EndsWith(".ano"))
                        {
                            // Writes into the shared application settings, which the reads below
                            // and RecupererEchantillon both use.
                            Settings.Default.fichierANO = fichier;
                            fichierANOCree = true;
                        }
                        // Same rule as for .ano: the first .rsa since the last completed pair
                        // wins.
                        if (!fichierRSACree && fichier.EndsWith(".rsa"))
                        {
                            Settings.Default.fichierRSA = fichier;
                            fichierRSACree = true;
                        }
                        // The pair is processed in the same loop pass that completes it. The
                        // non-short-circuit & gives the same result as && for two bools.
                        if (fichierRSACree & fichierANOCree)
                        {
                            // Reads the paths just stored in Settings.Default, so the file pair
                            // chosen above is the one processed.
                            Rsa225[] rsa225s = File.ReadAllLines(Settings.Default.fichierRSA, Encoding.Default).Select(lignersa => Rsa225.ParseLigneRSA(lignersa)).OfType<Rsa225>().ToArray();
                            // Keeps only ANO lines whose CodeRetour is "000000000", as in
                            // RecupererEchantillon.
                            Ano[] anos = File.ReadAllLines(Settings.Default.fichierANO, Encoding.Default).Select(o => Ano.ParseLigneANO(o)).OfType<Ano>().Where(ano => ano.CodeRetour == "000000000").ToArray();
   
                            // Inner join on IndexRSA that keeps the RSA side, with the same
                            // duplicate behaviour as in RecupererEchantillon.
                            var joinedRsaAno = rsa225s
                                    .Join(
                                        anos,
                                        r => r.IndexRSA,
                                        a => a.IndexRSA,
                                        (r, a) => r
                                    );
                            // Same eligibility conditions as in RecupererEchantillon, SejourAnesth
                            // included.
                            var rsaselligibles =
                                joinedRsaAno.Where(r => r.AnneeSortie == 2017 && r.MoisSortie >= 6 && r.MoisSortie <= 11
                                                        && !r.GhmGenrsa.StartsWith("28") && !r.GhmGenrsa.StartsWith("90") && r.TypeSejour != "A"
                                                        && r.TypeSejour != "B" && r.SejourAnesth);


                            // Same conditions without SejourAnesth.
                            var rsas = joinedRsaAno.Where(r => r.AnneeSortie == 2017 && r.MoisSortie >= 6 && r.MoisSortie <= 11
                                                   && !r.GhmGenrsa.StartsWith("28") && !r.GhmGenrsa.StartsWith("90") && r.TypeSejour != "A"
                                                   && r.TypeSejour != "B");
                            
                            TotalDossier = rsas.Count();
                            // Here TotalDossierElligible counts the eligible records directly,
                            // without the ASO and TRA joins that RecupererEchantillon applies.
                            TotalDossierElligible = rsaselligibles.ToList().Count;

                            // fichier is whichever file completed the pair, either the .ano or the
                            // .rsa.
                            FileInfo pha = new FileInfo(fichier);

                            // Writes the code, TotalDossier and TotalDossierElligible. For
                            // example, a pair with 1200 filtered and 340 eligible records gives
                            // "<code>;1200;340". Substring(0, 9) takes the leading nine characters
                            // of the name, which begins with the search code.
                            sw.WriteLine(pha.Name.Substring(0, 9).ToString() + ";" + TotalDossier.ToString() + ";" + TotalDossierElligible.ToString());
                            Console.WriteLine(pha.Name.Substring(0, 9).ToString() + ";" + TotalDossier.ToString() + ";" + TotalDossierElligible.ToString());
                            // Resetting both flags lets a further .ano/.rsa pair for the same code
                            // be picked up among the remaining files.
                            fichierANOCree = false;
                            fichierRSACree = false;
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // Here the StackFrame names TestRecupererEchantillon. The finally block still
                // closes the writer after this rethrow.
                new LotasException(ex.Message, ex.StackTrace, ex, (new System.Diagnostics.StackFrame()).GetMethod().Name);
                throw ex;
            }
            finally
            {
                // Close flushes the lines still buffered in the writer, on every path.
                if (sw != null) sw.Close();
            }

        }
    }
}
