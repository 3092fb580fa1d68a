using System;
using System.Collections.Generic;
using System.Globalization;
using Quatevia.PIVOINE.Domaine;
using Quatevia.Pmsi.Pivoine.DGF.Metier.Formats;

namespace Quatevia.Pmsi.PivoineOQN.Metier.Formats
{
    /// <summary>
    /// One RPS (a sequence of a psychiatric stay), read through the field widths of FormatRPS.
    /// </summary>
    public class fmtRPS
    {
        /// <summary>Line of the RPS in the file given by the user.</summary>
        public int NumLigne;
        public string FinessGeo;
        public string FinessJur;
        public string NumFormat;
        public string Ipp;
        public string DatNaiss;
        public string Sexe;
        public string CodePostal;
        public string FormeActivite;
        public string NoSej;
        public string DatEntSej;
        public string ModeEntree;
        public string DatSor;
        public string ModeSortie;
        public string UM;
        public string Secteur;
        public string ModeLegal;
        public string IndSequence;
        public string DatDebSeq;
        public string DatFinSeq;
        public string NbJourPresence;
        public string NbDemiJournee;
        public string NbJourIsolement;
        public string Dependance;
        public string AccompagnementTherapeutique;
        public string DP;
        public string NbDiag;
        public List<string> Das = new List<string>();
        /// <summary>The entry date as a date; the default date when it cannot be read.</summary>
        public DateTime dtEntSej;
        /// <summary>True once a blocking error was recorded on this RPS.</summary>
        public bool ErreurRPS;

        private static readonly string[] Dependances = { "ScoreDependanceHabillage", "ScoreDependanceDeplacement", "ScoreDependanceAlimentation", "ScoreDependanceContinence", "ScoreDependanceComportement", "ScoreDependanceCommunication" };

        public fmtRPS()
        {
        }

        /// <summary>
        /// Reads a fixed part as DecoupRIM writes it (8-digit line number, then the 150 fixed
        /// characters). A line too short for a field leaves that field empty.
        /// </summary>
        public fmtRPS(string ligneFixe, int numLigne)
        {
            FormatRPS format = new FormatRPS();
            Dictionary<string, string> champs = Decouper(ligneFixe, format.LstFormatRPS);
            NumLigne = numLigne;
            FinessGeo = champs["NumeroFinessGeographique"];
            FinessJur = champs["NumeroFinessJuridique"];
            NumFormat = champs["NumeroFormat"];
            Ipp = champs["Ipp"];
            DatNaiss = champs["DateNaissancePatient"];
            Sexe = champs["SexePatient"];
            CodePostal = champs["CodePostalResidence"];
            FormeActivite = champs["FormeActivite"];
            NoSej = champs["NumeroSejour"];
            DatEntSej = champs["DateEntreeSejour"];
            ModeEntree = champs["ModeEntreeProvenanceSejour"];
            DatSor = champs["DateSortieSejour"];
            ModeSortie = champs["ModeSortieDestinationSejour"];
            UM = champs["NumeroUniteMedical"];
            Secteur = champs["NumeroSecteurDispositifIntersectoriel"];
            ModeLegal = champs["ModeLegalSoins"];
            IndSequence = champs["IndicateurSequence"];
            DatDebSeq = champs["DateDebutSequence"];
            DatFinSeq = champs["DateFinSequence"];
            NbJourPresence = champs["NombreJourPresence"];
            NbDemiJournee = champs["NombreDemiJourneePresence"];
            NbJourIsolement = champs["NombreJourIsolementTherapeutique"];
            Dependance = string.Concat(Array.ConvertAll(Dependances, d => champs[d]));
            AccompagnementTherapeutique = champs["IndicateurAccompagnementTherapeutique"];
            DP = champs["DPMotifPecPrincipal"];
            NbDiag = champs["NombreDiagnosticFacteurAssocie"];
            dtEntSej = LireDate(DatEntSej);
        }

        /// <summary>
        /// Adds a diagnosis of the variable part (8-digit line number, 2-digit order, 8-character
        /// code).
        /// </summary>
        public void AjouterDas(string ligneVariable)
        {
            Dictionary<string, string> champs = Decouper(ligneVariable, new FormatRPS().LstFormatRPSVar);
            Das.Add(champs["Das"]);
        }

        /// <summary>
        /// Cuts a line into the fields of a format, in list order.
        /// </summary>
        public static Dictionary<string, string> Decouper(string ligne, List<Fmt> format)
        {
            Dictionary<string, string> champs = new Dictionary<string, string>();
            int position = 0;
            foreach (Fmt fmt in format)
            {
                champs[fmt.Nom] = position >= ligne.Length ? string.Empty : ligne.Substring(position, Math.Min(fmt.Taille, ligne.Length - position));
                position += fmt.Taille;
            }
            return champs;
        }

        /// <summary>A ddMMyyyy date, or the default date.</summary>
        public static DateTime LireDate(string date)
        {
            DateTime resultat;
            DateTime.TryParseExact(date, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out resultat);
            return resultat;
        }
    }
}
