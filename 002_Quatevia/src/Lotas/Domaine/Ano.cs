using System;
using System.Globalization;

namespace Quatevia.Lotas.Domaine
{
    /// <summary>
    /// One line of the .ano file: the anonymous patient number and the dates of a stay.
    /// Layout: 1-20 NumSejour, 21-37 NumPatient, 38-45 DateEntreeSejour (ddMMyyyy),
    /// 46-53 DateSortieSejour (ddMMyyyy), 54-57 DureeSejour, 58-66 CodeRetour.
    /// </summary>
    public class Ano
    {
        public string NumSejour { get; set; }
        public string NumPatient { get; set; }
        public DateTime DateEntreeSejour { get; set; }
        public DateTime DateSortieSejour { get; set; }
        public int DureeSejour { get; set; }
        /// <summary>Nine characters, "000000000" when the chaining went well.</summary>
        public string CodeRetour { get; set; }

        /// <summary>
        /// Returns null for a line that is too short or whose dates or duration cannot be read.
        /// </summary>
        public static Ano Parse(string line)
        {
            DateTime entree, sortie;
            int duree;
            if (line == null || line.Length < 66
                || !DateTime.TryParseExact(line.Substring(37, 8), "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out entree)
                || !DateTime.TryParseExact(line.Substring(45, 8), "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out sortie)
                || !int.TryParse(line.Substring(53, 4), out duree))
                return null;
            return new Ano
            {
                NumSejour = line.Substring(0, 20).Trim(),
                NumPatient = line.Substring(20, 17).Trim(),
                DateEntreeSejour = entree,
                DateSortieSejour = sortie,
                DureeSejour = duree,
                CodeRetour = line.Substring(57, 9)
            };
        }
    }
}
