using System;

namespace Quatevia.Lotas.Domaine
{
    /// <summary>
    /// A stay joined from the .tra, .ano and .rapss files, with its strata flags and, once drawn,
    /// its draw number and sample type ("p" principal, "r" reserve).
    /// </summary>
    public class TraAno
    {
        public int NTas { get; set; }
        public string TypeTas { get; set; }
        public string NoSejour { get; set; }
        public string NoSejourAdministratif { get; set; }
        public int SequenceSoussequenceMin { get; set; }
        public int SequenceSoussequenceMax { get; set; }
        public DateTime DateEntreeSejour { get; set; }
        public DateTime DateSortieSejour { get; set; }
        public int DureeSejour { get; set; }
        public string NoPatient { get; set; }
        public string CodeRetour { get; set; }
        public string IndiceKarnofsky { get; set; }
        public int Age { get; set; }
        public string Sexe { get; set; }
        public string ModeEntree { get; set; }
        public string Provenance { get; set; }
        public string ModeSortie { get; set; }
        public string Destination { get; set; }
        public string GHPC { get; set; }
        public bool OBSTE { get; set; }
        public bool SP { get; set; }
        public bool EHPA { get; set; }
    }
}
