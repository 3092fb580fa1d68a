/*
 * Runs the format checks on every RAA in Moteur.ColListRAA and records an ERRRAA in
 * Moteur.ColListErrRAA for each failing check. All checks run, so one RAA can collect several
 * errors. A type "2" failure sets ErreurRAA on the record, and that flag is never cleared here.
 */
using System;
using Quatevia.Pmsi.PivoineOQN.Metier.Formats;
using Quatevia.PIVOINE.SERVICE;

namespace Quatevia.Pmsi.PivoineOQN.Metier
{
    /// <summary>
    /// The format checks of each field of the RAA kept by the preliminary checks.
    /// </summary>
    public class CtlFormatRAA
    {
        /// <summary>Natures of act: entretien, groupe, accompagnement, réunion, transport, démarche.</summary>
        private const string Natures = "EGARTD";

        /// <summary>
        /// Records an ERRRAA for each fault; a blocking one marks its RAA.
        /// </summary>
        public static void VerifFormat()
        {
            foreach (fmtRAA raa in Moteur.ColListRAA)
            {
                // The lambda captures the current raa, so it is rebuilt for each record.
                Action<bool, string, string, string, string> verifier = (ok, code, libelle, valeur, type) =>
                {
                    if (ok)
                        return;
                    Moteur.ColListErrRAA.Add(new ERRRAA(raa, code, libelle, valeur, type));
                    if (type == "2")
                        raa.ErreurRAA = true;
                };
                verifier(raa.Ipp.Trim().Length > 0, "F001", "IPP non renseigné", raa.Ipp, "2");
                verifier(Utils.CtlDatePsy(raa.DatNaiss), "F002", "Date de naissance incorrecte", raa.DatNaiss, "2");
                verifier(raa.Sexe == "1" || raa.Sexe == "2", "F003", "Sexe incorrect", raa.Sexe, "2");
                verifier(CtlFormatRPS.CodePostal.IsMatch(raa.CodePostal), "F004", "Code postal incorrect", raa.CodePostal, "1");
                verifier(CtlFormatRPS.Nombre.IsMatch(raa.FormeActivite), "F005", "Forme d'activité incorrecte", raa.FormeActivite, "2");
                // LireDate returns the default date when the text is not ddMMyyyy, so the default
                // date means the date is unreadable.
                verifier(fmtRPS.LireDate(raa.DatActe) != default(DateTime), "F014", "Date de l'acte incorrecte", raa.DatActe, "2");
                // The whole field must be one nature letter: "E" passes, while "X", "EG" or " E"
                // fail.
                verifier(raa.NatureActe.Trim().Length == 1 && Natures.Contains(raa.NatureActe), "F015", "Nature de l'acte incorrecte", raa.NatureActe, "2");
                // Category and number are checked as one joined string, so a fault in either gives
                // a single F016.
                verifier(CtlFormatRPS.Nombre.IsMatch(raa.CategorieIntervenant + raa.NbIntervenants), "F016", "Catégorie ou nombre d'intervenants incorrect",
                    raa.CategorieIntervenant + raa.NbIntervenants, "1");
            }
        }
    }
}
