namespace Quatevia.Pmsi.Pivoine.DGF.Metier.Formats
{
    /// <summary>
    /// One line of the HOSP-PMSI file: the administrative stay number (columns 1-20) and the
    /// stay number of the RPS (columns 21-40), both read trimmed.
    /// </summary>
    public class HOSP_PMSI
    {
        public int NbObs { get; set; }

        public string NumIdentAdminSejour { get; set; }

        public string NumSejour { get; set; }

        /// <summary>
        /// Reads what the line holds; a field the line is too short for stays null.
        /// </summary>
        public HOSP_PMSI(string sLigne, int nbObs)
        {
            NbObs = nbObs;
            if (sLigne == null)
                return;
            if (sLigne.Length > 0)
                NumIdentAdminSejour = sLigne.Substring(0, System.Math.Min(20, sLigne.Length)).Trim();
            if (sLigne.Length > 20)
                NumSejour = sLigne.Substring(20, System.Math.Min(20, sLigne.Length - 20)).Trim();
        }

        public static HOSP_PMSI Parse(string sLigne, int nbObs)
        {
            return new HOSP_PMSI(sLigne, nbObs);
        }
    }
}
