/*
 * Validates the RPA file, turns each refused line into a blocking RAA error and each kept line
 * into an RAA with its acts, then sets the read counters in Moteur. Preliminaires.Executer runs
 * the checks and the split, and its rejet callback fills Moteur.ColListErrRAA during the scan. Its
 * Retenues are turned into records afterwards. Moteur's file, year, quarter and facility must be
 * set before TtPrelRAA runs.
 */
using System.Linq;
using Quatevia.Pmsi.PivoineOQN.Metier.Formats;
using Quatevia.PIVOINE.SERVICE;

namespace Quatevia.Pmsi.PivoineOQN.Metier
{
    /// <summary>
    /// The preliminary checks of the RPA file (format P07).
    /// </summary>
    public class CtlPrelRAA
    {
        /// <summary>
        /// Zero-based offset of the act count in the fixed part: the 16 fields before it take 90
        /// characters, so the count is the 91st and last character.
        /// </summary>
        public const int PosNbActes = 90;
        public const int TailleNbActes = 1;
        public const int TailleFixe = 91;

        /// <summary>
        /// Order matters, because the first check that fails gives the refused line its code. A
        /// line that passes all five checks gets B007.
        /// </summary>
        internal static readonly Preliminaires.Controle[] Controles =
        {
            new Preliminaires.Controle { Verif = (p, l, t) => p.verifLongeur(l, t), Code = "B001", Libelle = "Longueur de ligne incorrecte" },
            new Preliminaires.Controle { Verif = (p, l, t) => p.verifCarUtil(l, t), Code = "B002", Libelle = "Caractère non autorisé" },
            new Preliminaires.Controle { Verif = (p, l, t) => p.verifFormatRPA(l, t), Code = "B003", Libelle = "Format de RPA incorrect (P07 attendu)" },
            new Preliminaires.Controle { Verif = (p, l, t) => p.verifFINESS(l, t), Code = "B004", Libelle = "N° FINESS différent de celui de l'établissement" },
            new Preliminaires.Controle { Verif = (p, l, t) => p.verifHorsPeriodeRPA(l, t), Code = "B005", Libelle = "Date de l'acte hors période" }
        };

        /// <summary>
        /// Checks Moteur.FicRAA, records one blocking error per refused line, reads the kept RAA
        /// into Moteur.ColListRAA and fills the read counters. False when no line is kept.
        /// </summary>
        public static bool TtPrelRAA()
        {
            Preliminaires preli = new Preliminaires();
            preli.Executer(Moteur.FicRAA, "rpa", TraitementPreli.TypeControle.RPA, PosNbActes, TailleNbActes, TailleFixe, Controles,
                (numLigne, ligne, code, libelle) =>
                {
                    fmtRAA raa = new fmtRAA(Preliminaires.LigneFixe(numLigne, ligne, TailleFixe), numLigne);
                    raa.ErreurRAA = true;
                    Moteur.ColListErrRAA.Add(new ERRRAA(raa, code, libelle, ligne.Trim(), "2", "Préliminaire"));
                });

            foreach (var retenue in preli.Retenues)
            {
                fmtRAA raa = new fmtRAA(retenue.Item2, retenue.Item1);
                retenue.Item3.ForEach(raa.AjouterActe);
                Moteur.ColListRAA.Add(raa);
            }
            // NbLus counts every line of the file, including refused and empty ones.
            Moteur.EntierNbRAALus = preli.NbLus;
            // IPPs are trimmed and only kept RAA count, so IPPs that differ only by trailing
            // spaces count once.
            Moteur.EntierNbIPPRAALus = Moteur.ColListRAA.Select(r => r.Ipp.Trim()).Distinct().Count();
            return Moteur.ColListRAA.Count > 0;
        }
    }
}
