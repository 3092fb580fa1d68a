using System;

namespace Quatevia.Lotas.Domaine
{
    /// <summary>
    /// One line of the .tra file: links the anonymous stay number to the administrative stay
    /// number for one sequence / sub-sequence of an HAD stay.
    /// Layout: 1-20 NoSejour, 21-40 NoSejourAdministratif, 41-44 SequenceSoussequence (4 digits).
    /// </summary>
    public class Tra
    {
        public string NoSejour { get; set; }
        public string NoSejourAdministratif { get; set; }
        public int SequenceSoussequence { get; set; }

        /// <summary>
        /// Returns null for a line that is too short or whose sequence is not a number.
        /// </summary>
        public static Tra Parse(string line)
        {
            int seq;
            if (line == null || line.Length < 44 || !int.TryParse(line.Substring(40, 4), out seq))
                return null;
            return new Tra
            {
                NoSejour = line.Substring(0, 20).Trim(),
                NoSejourAdministratif = line.Substring(20, 20).Trim(),
                SequenceSoussequence = seq
            };
        }
    }
}
