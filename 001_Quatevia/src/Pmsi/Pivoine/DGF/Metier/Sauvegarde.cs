/*
 * Copies the results that exist into Rep.WksSauvOut, named root name plus extension. It signs
 * those copies with ControlIntegrite.CalculVersion and writes the signature file. It then packs
 * the input files, the copies and the signature through OSauvegarde. Any exception becomes an
 * error box and a false return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Quatevia.Pmsi.PivoineOQN.Metier;
using Quatevia.PIVOINE.SERVICE;
using UtilPOP;

namespace Quatevia.Pmsi.Pivoine.DGF.Metier
{
    /// <summary>
    /// Saves the results of a run: they are copied into Rep.WksSauvOut under the extensions that
    /// the export packs, signed, and backed up with the input files into Rep.Sauvegarde.
    /// </summary>
    public class Sauvegarde
    {
        public static bool SauvegardeFichiersTraitement()
        {
            try
            {
                string racine = MoteurPublic.ChaineRacineNomTraitement;
                // The output folder is emptied first, so files from an earlier run are neither
                // signed nor packed.
                Utilite.Util.SupprimeFichiers(Rep.WksSauvOut);

                // Results of the run, each under the extension that GenererZip looks for.
                var resultats = new Dictionary<string, string>
                {
                    { FicAppli.Export.ficRPSA, ".rpsa" },
                    { FicAppli.Export.ficSTA, ".sta" },
                    { Rep.Wks + "chainage.ano.txt", ".ano" },
                    { FicAppli.Export.ficR3A, ".r3a" }
                };
                List<string> sauves = new List<string>();
                foreach (var resultat in resultats)
                {
                    // A result that does not exist is skipped, so both the signature and the
                    // backup cover only the files present.
                    if (!File.Exists(resultat.Key))
                        continue;
                    string cible = Rep.WksSauvOut + racine + resultat.Value;
                    File.Copy(resultat.Key, cible, true);
                    sauves.Add(cible);
                }

                // The signature is computed over the copies in the order they were made, and it is
                // kept in MoteurPublic.
                MoteurPublic.ChaineSignatureDatim = ControlIntegrite.CalculVersion(sauves.ToArray());
                string fichierSignature = Rep.Wks + Cst.Fichiers.sgndatim;
                File.WriteAllText(fichierSignature, MoteurPublic.ChaineSignatureDatim);

                OSauvegarde sauvegarde = new OSauvegarde();
                sauvegarde.MajParam(Rep.Sauvegarde, racine);
                // Input files that are blank or missing are skipped, so a run without RPA still
                // backs up the others.
                foreach (string entree in new[] { MoteurPublic.FichierRPS, MoteurPublic.FichierRPA, MoteurPublic.FichierAnoHosp, MoteurPublic.FichierHospPmsi })
                {
                    if (!string.IsNullOrEmpty(entree) && File.Exists(entree))
                        sauvegarde.AjoutZipIn(entree);
                }
                foreach (string sortie in sauves)
                    sauvegarde.AjoutZipOut(sortie, false);
                // The signature file is added last and is the only output added with true.
                sauvegarde.AjoutZipOut(fichierSignature, true);
                sauvegarde.CreaSauvegarde();
                sauvegarde.Dispose();
                return true;
            }
            catch (Exception e)
            {
                // Every exception, including a failed copy, ends here with the end-of-processing
                // alert and its message.
                MessageBox.Show(Cst.Msg.Alertes.finTraitement + Environment.NewLine + e.Message, "PIVOINE - Sauvegarde", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
    }
}
