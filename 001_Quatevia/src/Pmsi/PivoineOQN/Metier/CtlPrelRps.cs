/*
 * Validates the RPS file, turns each refused line into a blocking RPS error and each kept line
 * into an RPS with its associated diagnoses, then sets the read counters in Moteur.
 * Preliminaires.Executer drives both steps: its rejet callback fills Moteur.ColListErrRPS during
 * the scan, and its Retenues are turned into records afterwards.
 */
using System.Linq;
using Quatevia.Pmsi.PivoineOQN.Metier.Formats;
using Quatevia.PIVOINE.SERVICE;

namespace Quatevia.Pmsi.PivoineOQN.Metier
{
    /// <summary>
    /// The preliminary checks of the RPS file.
    /// </summary>
    public class CtlPrelRps
    {
        /// <summary>
        /// Zero-based offset of the two-digit diagnosis count, which ends the 150-character fixed
        /// part (148 + 2).
        /// </summary>
        public const int PosNbDiag = 148;
        public const int TailleNbDiag = 2;
        public const int TailleFixe = 150;

        /// <summary>
        /// The six checks are tried in order, and the first failure decides the code. B006 has no
        /// counterpart among the RAA checks.
        /// </summary>
        internal static readonly Preliminaires.Controle[] Controles =
        {
            new Preliminaires.Controle { Verif = (p, l, t) => p.verifLongeur(l, t), Code = "B001", Libelle = "Longueur de ligne incorrecte" },
            new Preliminaires.Controle { Verif = (p, l, t) => p.verifCarUtil(l, t), Code = "B002", Libelle = "Caractère non autorisé" },
            new Preliminaires.Controle { Verif = (p, l, t) => p.verifFormatRPS(l, t), Code = "B003", Libelle = "Format de RPS incorrect (P05 attendu)" },
            new Preliminaires.Controle { Verif = (p, l, t) => p.verifFINESS(l, t), Code = "B004", Libelle = "N° FINESS différent de celui de l'établissement" },
            new Preliminaires.Controle { Verif = (p, l, t) => p.verifHorsPeriodeRPS(l, t), Code = "B005", Libelle = "Date de fin de séquence hors période" },
            new Preliminaires.Controle { Verif = (p, l, t) => p.verifNumSejVide(l, t), Code = "B006", Libelle = "N° de séjour non renseigné" }
        };

        /// <summary>
        /// Checks Moteur.FicRPS, records one blocking error per refused line, reads the kept RPS
        /// into Moteur.ColListRPS and fills the read counters. False when no line is kept.
        /// </summary>
        public static bool TtPrelRPS()
        {
            Preliminaires preli = new Preliminaires();
            preli.Executer(Moteur.FicRPS, "rps", TraitementPreli.TypeControle.RPS, PosNbDiag, TailleNbDiag, TailleFixe, Controles,
                (numLigne, ligne, code, libelle) =>
                {
                    // The line number goes in front and the line is padded to 150 characters so
                    // fmtRPS can cut it. Fields past a short line's end come out empty.
                    fmtRPS rps = new fmtRPS(Preliminaires.LigneFixe(numLigne, ligne, TailleFixe), numLigne);
                    rps.ErreurRPS = true;
                    Moteur.ColListErrRPS.Add(new ERRRPS(rps, code, libelle, ligne.Trim(), "2", "Préliminaire"));
                });

            foreach (var retenue in preli.Retenues)
            {
                fmtRPS rps = new fmtRPS(retenue.Item2, retenue.Item1);
                retenue.Item3.ForEach(rps.AjouterDas);
                Moteur.ColListRPS.Add(rps);
            }
            Moteur.EntierNbRPSLus = preli.NbLus;
            // Stays and patients are counted over kept RPS only, after trimming, so a stay spread
            // over several sequences counts once.
            Moteur.EntierNbSejoursLus = Moteur.ColListRPS.Select(r => r.NoSej.Trim()).Distinct().Count();
            Moteur.EntierNbIPPLus = Moteur.ColListRPS.Select(r => r.Ipp.Trim()).Distinct().Count();
            return Moteur.ColListRPS.Count > 0;
        }
    }
}
