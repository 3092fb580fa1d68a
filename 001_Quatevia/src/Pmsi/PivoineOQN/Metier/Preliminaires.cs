using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Quatevia.Pmsi.Pivoine.DGF.Metier;
using Quatevia.PIVOINE.SERVICE;

namespace Quatevia.Pmsi.PivoineOQN.Metier
{
    /// <summary>
    /// Runs the preliminary checks of TraitementPreli on a file and splits the kept lines with
    /// DecoupRIM. Each rejected line is handed back with the code of the check that refused it.
    /// </summary>
    internal class Preliminaires
    {
        /// <summary>A check of TraitementPreli, with its error code and label.</summary>
        internal class Controle
        {
            public Func<TraitementPreli, string, TraitementPreli.TypeControle, bool> Verif;
            public string Code;
            public string Libelle;
        }

        public const string CodeIncoherence = "B007";

        /// <summary>Number of lines of the file, empty ones included.</summary>
        public int NbLus;

        /// <summary>
        /// The kept lines split by DecoupRIM: for each one its line in the given file, its fixed
        /// part and its variable parts.
        /// </summary>
        public List<Tuple<int, string, List<string>>> Retenues = new List<Tuple<int, string, List<string>>>();

        /// <summary>
        /// Checks the file. rejet receives the line number, the line, the code and the label of
        /// each line refused. The checks run as TraitementPreli runs them: first failure wins.
        /// </summary>
        public void Executer(string fichier, string nom, TraitementPreli.TypeControle type, int posNbDiag, int tailleNbDiag, int tailleFixe,
            Controle[] controles, Action<int, string, string, string> rejet)
        {
            TraitementPreli preli = Nouveau(posNbDiag, tailleNbDiag, tailleFixe);
            preli.FileToProcess = fichier;
            preli.ResultFile = Rep.WksTmp + nom + ".preli.txt";
            preli.ErrorFile = Rep.WksTmp + nom + ".preli.err.txt";
            if (type == TraitementPreli.TypeControle.RPS)
                preli.ControlePreliminaires_RPS();
            else
                preli.ControlePreliminaires_RPA();

            string[] lignes = File.ReadAllLines(fichier, Encoding.Default);
            string[] gardees = File.ReadAllLines(preli.ResultFile, Encoding.Default);
            TraitementPreli verif = Nouveau(posNbDiag, tailleNbDiag, tailleFixe);
            List<int> numeros = new List<int>();
            NbLus = lignes.Length;
            for (int i = 0; i < lignes.Length; i++)
            {
                // The kept lines come back in file order, so a line is kept when it is the next
                // one of the result file.
                if (numeros.Count < gardees.Length && lignes[i] == gardees[numeros.Count])
                {
                    numeros.Add(i + 1);
                    continue;
                }
                if (lignes[i].Length == 0)
                    continue;
                Controle refus = Array.Find(controles, c => !c.Verif(verif, lignes[i], type));
                if (refus != null)
                    rejet(i + 1, lignes[i], refus.Code, refus.Libelle);
                else
                    rejet(i + 1, lignes[i], CodeIncoherence, "N° de séjour portant des informations différentes d'un RPS à l'autre");
            }

            DecoupRIM decoupe = new DecoupRIM();
            decoupe.FileToProcess = preli.ResultFile;
            decoupe.OutputDir = Rep.WksTmp;
            string suffixe = type == TraitementPreli.TypeControle.RPS ? "rps" : "rpa";
            if (type == TraitementPreli.TypeControle.RPS)
                decoupe.DecoupRPS();
            else
                decoupe.DecoupRPA();

            Dictionary<string, List<string>> variables = new Dictionary<string, List<string>>();
            foreach (string ligne in File.ReadAllLines(decoupe.OutputDir + "\\var_" + suffixe + ".tmp.txt", Encoding.Default))
            {
                string cle = ligne.Substring(0, 8);
                if (!variables.ContainsKey(cle))
                    variables[cle] = new List<string>();
                variables[cle].Add(ligne);
            }
            foreach (string ligne in File.ReadAllLines(decoupe.OutputDir + "\\fix_" + suffixe + ".tmp.txt", Encoding.Default))
            {
                string cle = ligne.Substring(0, 8);
                List<string> parties;
                Retenues.Add(Tuple.Create(numeros[Convert.ToInt32(cle) - 1], ligne, variables.TryGetValue(cle, out parties) ? parties : new List<string>()));
            }
        }

        private static TraitementPreli Nouveau(int posNbDiag, int tailleNbDiag, int tailleFixe)
        {
            TraitementPreli preli = new TraitementPreli();
            preli.Annee = Moteur.ChaineAnnee;
            preli.Trimestre = Moteur.EntierTrimestre.ToString();
            preli.FINESS = Moteur.ChaineNoFiness;
            preli.Statut = Moteur.ChaineStatut;
            preli.PosNbDiag = posNbDiag;
            preli.TailleNbDiag = tailleNbDiag;
            preli.TailleFixe = tailleFixe;
            return preli;
        }

        /// <summary>
        /// The raw line padded to the fixed part, with an 8-digit line number in front, so that a
        /// refused line can be read as a record for its error.
        /// </summary>
        public static string LigneFixe(int numLigne, string ligne, int tailleFixe)
        {
            return numLigne.ToString().PadLeft(8, '0') + ligne.PadRight(tailleFixe);
        }
    }
}
