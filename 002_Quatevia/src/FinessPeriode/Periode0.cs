using System;
using System.IO;
using System.Linq;

namespace Quatevia.FinessPeriode
{
    /// <summary>
    /// The facilities allowed to fall back on period 0, one FINESS a line in the file
    /// periode0.txt of the working folder, taken beside the program when it is relative.
    /// </summary>
    public class Periode0
    {
        public const string FICHIER = "periode0.txt";

        public bool AutorisationPeriode0(string finess, string repTravail)
        {
            string fichier = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, repTravail ?? string.Empty, FICHIER);
            return File.Exists(fichier) && File.ReadAllLines(fichier).Any(l => l.Trim() == finess);
        }
    }
}
