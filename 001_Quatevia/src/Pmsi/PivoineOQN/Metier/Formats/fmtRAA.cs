/*
 * Holds one RAA as text fields cut from a DecoupRIM fixed line, with its acts added from the
 * matching variable lines. The constructor reads the fixed part through fmtRPS.Decouper and
 * LstFormatRAA. AjouterActe is then called once per variable line and fills Actes in order. No
 * field is parsed or checked here.
 */
using System;
using System.Collections.Generic;
using Quatevia.Pmsi.Pivoine.DGF.Metier.Formats;

namespace Quatevia.Pmsi.PivoineOQN.Metier.Formats
{
    /// <summary>
    /// One RAA (an ambulatory act of the RPA file, format P07: 91 fixed characters, the number of
    /// acts at column 91, then 8 characters per act).
    /// </summary>
    public class fmtRAA
    {
        /// <summary>
        /// The fixed part as DecoupRIM writes it: 8-digit line number, then the 91 characters.
        /// </summary>
        public static readonly List<Fmt> LstFormatRAA = new List<Fmt>
        {
            new Fmt(8, "NumeroLigne", true),
            new Fmt(9, "NumeroFinessGeographique", true),
            new Fmt(9, "NumeroFinessJuridique", true),
            new Fmt(3, "NumeroFormat", false),
            new Fmt(20, "Ipp", true),
            new Fmt(8, "DateNaissancePatient", true),
            new Fmt(1, "SexePatient", true),
            new Fmt(5, "CodePostalResidence", true),
            new Fmt(4, "NumeroUniteMedical", true),
            new Fmt(5, "NumeroSecteurDispositifIntersectoriel", true),
            new Fmt(2, "FormeActivite", true),
            new Fmt(1, "NatureActe", true),
            new Fmt(8, "DateActe", true),
            new Fmt(3, "LieuActe", true),
            new Fmt(2, "CategorieIntervenant", true),
            new Fmt(2, "NombreIntervenants", true),
            new Fmt(8, "Reserve", true),
            new Fmt(1, "NombreActes", true)
        };

        /// <summary>The variable part: 8-digit line number, 1-digit order, 8-character act.</summary>
        public static readonly List<Fmt> LstFormatRAAVar = new List<Fmt>
        {
            new Fmt(8, "NumeroLigne", true),
            new Fmt(1, "NumeroOrdre", true),
            new Fmt(8, "Acte", true)
        };

        /// <summary>
        /// Line of the RAA in the given file, taken from the parameter. The 8-digit number at the
        /// head of ligneFixe is cut but not kept.
        /// </summary>
        public int NumLigne;
        public string FinessGeo;
        public string FinessJur;
        public string NumFormat;
        public string Ipp;
        public string DatNaiss;
        public string Sexe;
        public string CodePostal;
        public string UM;
        public string Secteur;
        public string FormeActivite;
        public string NatureActe;
        public string DatActe;
        public string LieuActe;
        public string CategorieIntervenant;
        public string NbIntervenants;
        /// <summary>
        /// The count is kept as one character of text and is not compared with Actes.Count here.
        /// </summary>
        public string NbActes;
        public List<string> Actes = new List<string>();
        /// <summary>True once a blocking error was recorded on this RAA.</summary>
        public bool ErreurRAA;

        /// <summary>
        /// ligneFixe must start with the 8-character line number, because the offsets count it. A
        /// short line empties the fields past its end: with 50 characters, Ipp (offsets 29 to 48)
        /// is whole, DatNaiss gets one character and every later field is empty.
        /// </summary>
        public fmtRAA(string ligneFixe, int numLigne)
        {
            Dictionary<string, string> champs = fmtRPS.Decouper(ligneFixe, LstFormatRAA);
            NumLigne = numLigne;
            FinessGeo = champs["NumeroFinessGeographique"];
            FinessJur = champs["NumeroFinessJuridique"];
            NumFormat = champs["NumeroFormat"];
            Ipp = champs["Ipp"];
            DatNaiss = champs["DateNaissancePatient"];
            Sexe = champs["SexePatient"];
            CodePostal = champs["CodePostalResidence"];
            UM = champs["NumeroUniteMedical"];
            Secteur = champs["NumeroSecteurDispositifIntersectoriel"];
            FormeActivite = champs["FormeActivite"];
            NatureActe = champs["NatureActe"];
            DatActe = champs["DateActe"];
            LieuActe = champs["LieuActe"];
            CategorieIntervenant = champs["CategorieIntervenant"];
            NbIntervenants = champs["NombreIntervenants"];
            // The 8-character Reserve field just before the count is cut but not stored.
            NbActes = champs["NombreActes"];
        }

        /// <summary>
        /// ligneVariable holds 8 characters of line number and one of order, so the act is read
        /// from offset 9. A line of 9 characters or fewer adds an empty act.
        /// </summary>
        public void AjouterActe(string ligneVariable)
        {
            Actes.Add(fmtRPS.Decouper(ligneVariable, LstFormatRAAVar)["Acte"]);
        }
    }
}
