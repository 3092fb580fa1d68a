/*
 * Describes a fixed-width record layout as two ordered lists of Fmt entries, each pairing a width
 * with a field name and an optional flag. The constructor first assigns a width to each public int
 * field, then copies those widths into the lists in record order. LstFormatRPS holds the fixed
 * part and LstFormatRPSVar the repeated part, which starts with the line number. Callers read the
 * lists; the int fields only seed them.
 */
namespace Quatevia.PIVOINE.Domaine
{
    using Quatevia.Pmsi.Pivoine.DGF.Metier.Formats;
    using System.Collections.Generic;

    /// <summary>
    /// The width fields and the two lists are kept in step only inside the constructor; nothing
    /// else in the class links them afterwards.
    /// </summary>
    public class FormatRPS
    {
        /// <summary>
        /// Fixed part: 32 entries whose widths sum to 158. For example, 8 for NumeroLigne plus 9
        /// and 9 for the two Finess numbers cover the first 26.
        /// </summary>
        private List<Fmt> formatRPS;
        /// <summary>
        /// Repeated part: 3 entries (NumeroLigne 8, NumeroOrdre 2, Das 8), 18 in total per
        /// occurrence.
        /// </summary>
        private List<Fmt> formatRPSVar;
        /// <summary>
        /// Each public int holds a field width, not a field value. Writing one after construction
        /// does not change the Fmt already built from it, because Fmt received a copy of the int.
        /// </summary>
        public int IndicateurAccompagnementTherapeutique;
        public int CodePostalResidence;
        public int DateDebutSequence;
        public int DateEntreeSejour;
        public int DateFinSequence;
        public int DateNaissancePatient;
        public int Das;
        public int DateSortieSejour;
        public int DPMotifPecPrincipal;
        public int FormeActivite;
        public int Ipp;
        public int ModeEntreeProvenanceSejour;
        public int ModeLegalSoins;
        public int ModeSortieDestinationSejour;
        public int IndicateurSequence;
        public int NombreDemiJourneePresence;
        public int NombreDiagnosticFacteurAssocie;
        public int NombreJourIsolementTherapeutique;
        public int NumeroSecteurDispositifIntersectoriel;
        public int NombreJourPresence;
        public int NumeroFinessGeographique;
        public int NumeroFinessJuridique;
        public int NumeroFormat;
        public int NumeroLigne;
        public int NumeroOrdre;
        public int NumeroSejour;
        public int NumeroUniteMedical;
        public int ScoreDependanceAlimentation;
        public int ScoreDependanceCommunication;
        public int ScoreDependanceComportement;
        public int ScoreDependanceContinence;
        public int ScoreDependanceDeplacement;
        public int ScoreDependanceHabillage;
        public int SexePatient;

        /// <summary>
        /// Returns the live list, not a copy, so a caller that adds or removes entries changes the
        /// layout seen by every other reader of this instance.
        /// </summary>
        public List<Fmt> LstFormatRPS
        {
            get
            {
                return this.formatRPS;
            }
        }

        /// <summary>
        /// Same live-list behaviour as LstFormatRPS, for the repeated part.
        /// </summary>
        public List<Fmt> LstFormatRPSVar
        {
            get
            {
                return this.formatRPSVar;
            }
        }

        public FormatRPS()
        {
            // The lists exist before any Add call. Each width must be assigned before its Add,
            // since each Fmt captures the value current at that moment.
            this.formatRPS = new List<Fmt>();
            this.formatRPSVar = new List<Fmt>();
            this.NumeroLigne = 8;
            this.NumeroFinessJuridique = 9;
            this.NumeroFinessGeographique = 9;
            this.NumeroFormat = 3;
            this.Ipp = 20;
            this.DateNaissancePatient = 8;
            this.SexePatient = 1;
            this.CodePostalResidence = 5;
            this.FormeActivite = 2;
            this.NumeroSejour = 20;
            this.DateEntreeSejour = 8;
            this.ModeEntreeProvenanceSejour = 2;
            this.DateSortieSejour = 8;
            this.ModeSortieDestinationSejour = 2;
            this.NumeroUniteMedical = 4;
            this.NumeroSecteurDispositifIntersectoriel = 5;
            this.ModeLegalSoins = 1;
            this.IndicateurSequence = 1;
            this.DateDebutSequence = 8;
            this.DateFinSequence = 8;
            this.NombreJourPresence = 3;
            this.NombreDemiJourneePresence = 3;
            this.NombreJourIsolementTherapeutique = 3;
            this.ScoreDependanceHabillage = 1;
            this.ScoreDependanceDeplacement = 1;
            this.ScoreDependanceAlimentation = 1;
            this.ScoreDependanceContinence = 1;
            this.ScoreDependanceComportement = 1;
            this.ScoreDependanceCommunication = 1;
            this.IndicateurAccompagnementTherapeutique = 1;
            this.DPMotifPecPrincipal = 8;
            this.NombreDiagnosticFacteurAssocie = 2;
            this.NumeroOrdre = 2;
            this.Das = 8;
            // Entry order is the record order and differs from the field declarations:
            // NumeroFinessGeographique comes before NumeroFinessJuridique, and both take 9.
            this.formatRPS.Add(new Fmt(this.NumeroLigne, "NumeroLigne", true));
            this.formatRPS.Add(new Fmt(this.NumeroFinessGeographique, "NumeroFinessGeographique", true));
            this.formatRPS.Add(new Fmt(this.NumeroFinessJuridique, "NumeroFinessJuridique", true));
            // NumeroFormat is the only entry passed false for Optionnel; every other entry in both
            // lists passes true.
            this.formatRPS.Add(new Fmt(this.NumeroFormat, "NumeroFormat", false));
            this.formatRPS.Add(new Fmt(this.Ipp, "Ipp", true));
            this.formatRPS.Add(new Fmt(this.DateNaissancePatient, "DateNaissancePatient", true));
            this.formatRPS.Add(new Fmt(this.SexePatient, "SexePatient", true));
            this.formatRPS.Add(new Fmt(this.CodePostalResidence, "CodePostalResidence", true));
            this.formatRPS.Add(new Fmt(this.FormeActivite, "FormeActivite", true));
            this.formatRPS.Add(new Fmt(this.NumeroSejour, "NumeroSejour", true));
            this.formatRPS.Add(new Fmt(this.DateEntreeSejour, "DateEntreeSejour", true));
            this.formatRPS.Add(new Fmt(this.ModeEntreeProvenanceSejour, "ModeEntreeProvenanceSejour", true));
            this.formatRPS.Add(new Fmt(this.DateSortieSejour, "DateSortieSejour", true));
            this.formatRPS.Add(new Fmt(this.ModeSortieDestinationSejour, "ModeSortieDestinationSejour", true));
            this.formatRPS.Add(new Fmt(this.NumeroUniteMedical, "NumeroUniteMedical", true));
            this.formatRPS.Add(new Fmt(this.NumeroSecteurDispositifIntersectoriel, "NumeroSecteurDispositifIntersectoriel", true));
            this.formatRPS.Add(new Fmt(this.ModeLegalSoins, "ModeLegalSoins", true));
            this.formatRPS.Add(new Fmt(this.IndicateurSequence, "IndicateurSequence", true));
            this.formatRPS.Add(new Fmt(this.DateDebutSequence, "DateDebutSequence", true));
            this.formatRPS.Add(new Fmt(this.DateFinSequence, "DateFinSequence", true));
            this.formatRPS.Add(new Fmt(this.NombreJourPresence, "NombreJourPresence", true));
            this.formatRPS.Add(new Fmt(this.NombreDemiJourneePresence, "NombreDemiJourneePresence", true));
            this.formatRPS.Add(new Fmt(this.NombreJourIsolementTherapeutique, "NombreJourIsolementTherapeutique", true));
            this.formatRPS.Add(new Fmt(this.ScoreDependanceHabillage, "ScoreDependanceHabillage", true));
            this.formatRPS.Add(new Fmt(this.ScoreDependanceDeplacement, "ScoreDependanceDeplacement", true));
            this.formatRPS.Add(new Fmt(this.ScoreDependanceAlimentation, "ScoreDependanceAlimentation", true));
            this.formatRPS.Add(new Fmt(this.ScoreDependanceContinence, "ScoreDependanceContinence", true));
            this.formatRPS.Add(new Fmt(this.ScoreDependanceComportement, "ScoreDependanceComportement", true));
            this.formatRPS.Add(new Fmt(this.ScoreDependanceCommunication, "ScoreDependanceCommunication", true));
            this.formatRPS.Add(new Fmt(this.IndicateurAccompagnementTherapeutique, "IndicateurAccompagnementTherapeutique", true));
            this.formatRPS.Add(new Fmt(this.DPMotifPecPrincipal, "DPMotifPecPrincipal", true));
            // NombreDiagnosticFacteurAssocie is the last entry of the fixed part.
            this.formatRPS.Add(new Fmt(this.NombreDiagnosticFacteurAssocie, "NombreDiagnosticFacteurAssocie", true));
            // NumeroLigne is listed again with the same width 8, so the repeated part starts with
            // the same leading field as the fixed part.
            this.formatRPSVar.Add(new Fmt(this.NumeroLigne, "NumeroLigne", true));
            this.formatRPSVar.Add(new Fmt(this.NumeroOrdre, "NumeroOrdre", true));
            this.formatRPSVar.Add(new Fmt(this.Das, "Das", true));
        }
    }
}
