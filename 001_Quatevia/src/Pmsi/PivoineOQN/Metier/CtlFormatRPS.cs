/*
 * Runs every RPS in Moteur.ColListRPS through a fixed series of checks. Each failed check adds an
 * ERRRPS. A failure of type "2" also sets ErreurRPS, which makes the anonymisation skip that RPS.
 */
using System;
using System.Text.RegularExpressions;
using Quatevia.Pmsi.PivoineOQN.Metier.Formats;
using Quatevia.PIVOINE.SERVICE;

namespace Quatevia.Pmsi.PivoineOQN.Metier
{
    /// <summary>
    /// The format checks of each field of the RPS kept by the preliminary checks.
    /// </summary>
    public class CtlFormatRPS
    {
        /// <summary>
        /// The pattern needs exactly five characters: two digits or 2A/2B, then three digits. For
        /// example, "75001" and "2A004" pass and "2C004" fails.
        /// </summary>
        internal static readonly Regex CodePostal = new Regex(@"^(\d{2}|2[AB])\d{3}$");
        /// <summary>
        /// Digits only, at least one, so an empty value fails.
        /// </summary>
        internal static readonly Regex Nombre = new Regex(@"^\d+$");

        /// <summary>
        /// Records an ERRRPS for each fault; a blocking one marks its RPS.
        /// </summary>
        public static void VerifFormat()
        {
            CustomFunction diagnostics = new CustomFunction();
            foreach (fmtRPS rps in Moteur.ColListRPS)
            {
                // The lambda is rebuilt for each RPS so that it records errors against that RPS.
                Action<bool, string, string, string, string> verifier = (ok, code, libelle, valeur, type) =>
                {
                    if (ok)
                        return;
                    Moteur.ColListErrRPS.Add(new ERRRPS(rps, code, libelle, valeur, type));
                    // ErreurRPS is only ever set here, never cleared; type "1" faults are recorded
                    // without blocking.
                    if (type == "2")
                        rps.ErreurRPS = true;
                };
                verifier(rps.Ipp.Trim().Length > 0, "F001", "IPP non renseigné", rps.Ipp, "2");
                verifier(Utils.CtlDatePsy(rps.DatNaiss), "F002", "Date de naissance incorrecte", rps.DatNaiss, "2");
                verifier(rps.Sexe == "1" || rps.Sexe == "2", "F003", "Sexe incorrect", rps.Sexe, "2");
                verifier(CodePostal.IsMatch(rps.CodePostal), "F004", "Code postal incorrect", rps.CodePostal, "1");
                verifier(Nombre.IsMatch(rps.FormeActivite), "F005", "Forme d'activité incorrecte", rps.FormeActivite, "2");
                // The raw entry date must pass CtlDatePsy, and the parsed dtEntSej must not be the
                // default value.
                verifier(Utils.CtlDatePsy(rps.DatEntSej) && rps.dtEntSej != default(DateTime), "F006", "Date d'entrée du séjour incorrecte", rps.DatEntSej, "2");
                // A blank exit date is accepted.
                verifier(rps.DatSor.Trim().Length == 0 || Utils.CtlDatePsy(rps.DatSor), "F007", "Date de sortie du séjour incorrecte", rps.DatSor, "2");
                DateTime debut = fmtRPS.LireDate(rps.DatDebSeq), fin = fmtRPS.LireDate(rps.DatFinSeq);
                verifier(debut != default(DateTime), "F008", "Date de début de séquence incorrecte", rps.DatDebSeq, "2");
                verifier(fin != default(DateTime), "F009", "Date de fin de séquence incorrecte", rps.DatFinSeq, "2");
                // An unreadable sequence date also tends to fail this comparison, so one fault can
                // record both F008 or F009 and F010.
                verifier(fin >= debut && debut >= rps.dtEntSej, "F010", "Dates de séquence incohérentes avec l'entrée du séjour", rps.DatDebSeq + " - " + rps.DatFinSeq, "2");
                // Appending "0" lets all three blank counts pass, while any non-digit fails. For
                // example, "12" + "" + "3" gives "1230", which passes, and "1a" fails.
                verifier(Nombre.IsMatch(rps.NbJourPresence.Trim() + rps.NbDemiJournee.Trim() + rps.NbJourIsolement.Trim() + "0"), "F011", "Nombre de jours ou de demi-journées incorrect",
                    rps.NbJourPresence + rps.NbDemiJournee + rps.NbJourIsolement, "1");
                // F012 fails on a blank value or one that ExistDiag does not find in ficDiag. Each
                // Das entry gets the same test under F013, but as non-blocking, and a blank entry
                // fails it.
                verifier(rps.DP.Trim().Length > 0 && diagnostics.ExistDiag(rps.DP.Trim(), FicAppli.Ref.ficDiag), "F012", "Diagnostic principal absent ou inconnu", rps.DP, "2");
                foreach (string das in rps.Das)
                    verifier(das.Trim().Length > 0 && diagnostics.ExistDiag(das.Trim(), FicAppli.Ref.ficDiag), "F013", "Diagnostic associé inconnu", das, "1");
            }
        }
    }
}
