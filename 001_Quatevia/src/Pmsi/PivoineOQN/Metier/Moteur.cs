using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Quatevia.Pmsi.PivoineOQN.Metier.Formats;
using Quatevia.PIVOINE.SERVICE;

namespace Quatevia.Pmsi.PivoineOQN.Metier
{
    /// <summary>
    /// The state of the quality-control engine for one run: the files, the facility, the period,
    /// the records read, their errors and the counters of the report.
    /// </summary>
    public static class Moteur
    {
        public static string FicRPS;
        public static string FicRAA;
        public static string ChaineNoFiness;
        public static string ChaineNoFinessJur;
        public static string ChaineStatut;
        public static string ChaineAnnee;
        /// <summary>Quarter of the period, 0 for the whole year.</summary>
        public static int EntierTrimestre;

        public static List<fmtRPS> ColListRPS = new List<fmtRPS>();
        public static List<ERRRPS> ColListErrRPS = new List<ERRRPS>();
        public static List<fmtRAA> ColListRAA = new List<fmtRAA>();
        public static List<ERRRAA> ColListErrRAA = new List<ERRRAA>();
        public static List<TRA> ColListTRA = new List<TRA>();

        public static int EntierNbRPSLus;
        public static int EntierNbSejoursLus;
        public static int EntierNbIPPLus;
        public static int EntierNbRPS;
        public static int EntierNbSejours;
        public static int EntierNbRAALus;
        public static int EntierNbIPPRAALus;
        public static int EntierNbRAA;

        /// <summary>
        /// Keeps the RPS and RPA files, takes the year and the quarter from the two boxes of the
        /// window, and empties the lists and counters of a previous run.
        /// </summary>
        public static void InitialiserControleQualite(string rps, string raa, string anoHosp, string hospPmsi, string f5, string f6, ComboBox cbxAnnee, ComboBox cbxPeriode)
        {
            FicRPS = rps;
            FicRAA = raa;
            ChaineAnnee = cbxAnnee.Text;
            Utils.CalcNoTrimestre(out EntierTrimestre, cbxPeriode.SelectedIndex);
            ColListRPS.Clear();
            ColListErrRPS.Clear();
            ColListRAA.Clear();
            ColListErrRAA.Clear();
            ColListTRA.Clear();
            EntierNbRPSLus = EntierNbSejoursLus = EntierNbIPPLus = EntierNbRPS = EntierNbSejours = 0;
            EntierNbRAALus = EntierNbIPPRAALus = EntierNbRAA = 0;
        }
    }
}
