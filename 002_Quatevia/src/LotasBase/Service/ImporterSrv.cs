using System;
using System.IO;
using System.Linq;
using Quatevia.LotasBase.Domaine;

namespace Quatevia.LotasBase.Service
{
    /// <summary>
    /// Finds the validated e-PMSI archives of a facility in a folder.
    /// </summary>
    public class ImporterSrv
    {
        public string RepTrav { get; set; }

        /// <summary>
        /// Looks in dossier for the most recent pair finess.annee.periode.&lt;timestamp&gt;.out.zip
        /// and .in.zip, and returns their common prefix ending with the dot. Returns an empty
        /// string when there is none, and a text starting with "Erreur:" when the search cannot
        /// be made.
        /// </summary>
        public string RecupereFichierValiderEPmsi(string finess, int annee, int periode, Statut statut, string champ, string dossier)
        {
            try
            {
                if (String.IsNullOrEmpty(dossier) || !Directory.Exists(dossier))
                    return "Erreur: le dossier des archives " + dossier + " est introuvable (période " + periode + "). ";

                string racine = finess + "." + annee + "." + periode + ".";
                var prefixes = from f in Directory.GetFiles(dossier, racine + "*.out.zip")
                               let prefixe = f.Substring(0, f.Length - "out.zip".Length)
                               where Path.GetFileName(prefixe).Count(c => c == '.') == 4 && File.Exists(prefixe + "in.zip")
                               orderby Path.GetFileName(prefixe) descending
                               select prefixe;
                return prefixes.FirstOrDefault() ?? string.Empty;
            }
            catch (Exception ex)
            {
                return "Erreur: " + ex.Message + " (période " + periode + "). ";
            }
        }
    }
}
