using System;

namespace Quatevia.Lotas.Domaine
{
    /// <summary>
    /// One line of the .rapss file: one sequence / sub-sequence of an HAD stay.
    /// Layout: 1-9 FINESS géographique, 10-29 NumSejour, 30-33 SequenceSoussequence,
    /// 34-36 IndiceKarnofsky, 37 ModeEntree, 38 Provenance, 39 Sexe, 40 TypeLieuDomicile,
    /// 41-43 Age, 44 ModeSortie, 45 Destination, 46-49 GHPC, 50-51 ModePriseChargePrincipal,
    /// 52-53 ModePriseChargeAssocie, 54-56 DelaiSequenceEntree.
    /// </summary>
    public class Rapss
    {
        public string NumSejour { get; set; }
        public int SequenceSoussequence { get; set; }
        public string IndiceKarnofsky { get; set; }
        public string ModeEntree { get; set; }
        public string Provenance { get; set; }
        public string Sexe { get; set; }
        public string TypeLieuDomicile { get; set; }
        public int Age { get; set; }
        public string ModeSortie { get; set; }
        public string Destination { get; set; }
        public string GHPC { get; set; }
        public string ModePriseChargePrincipal { get; set; }
        public string ModePriseChargeAssocie { get; set; }
        public int DelaiSequenceEntree { get; set; }

        /// <summary>
        /// Returns null for a line of another facility, a line that is too short, or one whose
        /// numbers cannot be read.
        /// </summary>
        public static Rapss Parse(string finessGeo, string line)
        {
            int seq, age, delai;
            if (line == null || line.Length < 56 || line.Substring(0, 9) != finessGeo
                || !int.TryParse(line.Substring(29, 4), out seq)
                || !int.TryParse(line.Substring(40, 3), out age)
                || !int.TryParse(line.Substring(53, 3), out delai))
                return null;
            return new Rapss
            {
                NumSejour = line.Substring(9, 20).Trim(),
                SequenceSoussequence = seq,
                IndiceKarnofsky = line.Substring(33, 3),
                ModeEntree = line.Substring(36, 1),
                Provenance = line.Substring(37, 1),
                Sexe = line.Substring(38, 1),
                TypeLieuDomicile = line.Substring(39, 1),
                Age = age,
                ModeSortie = line.Substring(43, 1),
                Destination = line.Substring(44, 1),
                GHPC = line.Substring(45, 4),
                ModePriseChargePrincipal = line.Substring(49, 2),
                ModePriseChargeAssocie = line.Substring(51, 2),
                DelaiSequenceEntree = delai
            };
        }
    }
}
