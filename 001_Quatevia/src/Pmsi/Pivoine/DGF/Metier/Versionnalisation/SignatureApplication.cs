/*
 * Computes version signatures over files in the startup directory given by Rep.Demarrage: one over
 * the application binaries and one over the FINESS reference file. Each method joins that
 * directory and a relative name with a backslash, passes the path array to
 * ControlIntegrite.CalculVersion and returns its string. If that step fails, each method shows a
 * message box and returns an empty string, so callers get an empty result rather than an
 * exception.
 */
using System;
using Quatevia.Pmsi.PivoineOQN.Metier;
using UtilPOP;
using System.Windows.Forms;
namespace Quatevia.Pmsi.Pivoine.DGF.Metier.Versionnalisation
{
	public class SignatureApplication
	{
		public static string CalcCtlVersion()
		{
		    // The array size must match the 23 entries filled below. If a file is added without
		    // raising the size, j runs past the end and the IndexOutOfRangeException is caught
		    // below, so the method shows the error box and returns empty.
		    string[] dllsToControle = new string[23];
			string demarrage = string.Empty;
			int j = 0;
            // Rep.Demarrage is read before the try, so an exception from it reaches the caller
            // instead of the message box.
            demarrage = Rep.Demarrage;
            try
			{
                dllsToControle[j++] = demarrage + "\\" + "Quatevia.Common.ePmsiInfo.dll";
                dllsToControle[j++] = demarrage + "\\" + "Quatevia.Commun.ParametrageRepertoire.dll";
                dllsToControle[j++] = demarrage + "\\" + "Quatevia.ePOP3.dll";
                dllsToControle[j++] = demarrage + "\\" + "Quatevia.ePOP3.Interface.Client.dll";
                dllsToControle[j++] = demarrage + "\\" + "Quatevia.Network.dll";
                dllsToControle[j++] = demarrage + "\\" + "Quatevia.Pmsi.Pivoine.Metier.dll";
                dllsToControle[j++] = demarrage + "\\" + "Quatevia.Pmsi.PivoineOQN.Metier.dll";
                dllsToControle[j++] = demarrage + "\\" + "Quatevia.Psy.PivoineBase.dll";
                dllsToControle[j++] = demarrage + "\\" + "Quatevia.Tools.dll";
                dllsToControle[j++] = demarrage + "\\" + "Quatevia.Windows.Forms.dll";
                dllsToControle[j++] = demarrage + "\\" + "atihutils.dll";
                dllsToControle[j++] = demarrage + "\\" + "QuateviaZipNetLib.dll";
                dllsToControle[j++] = demarrage + "\\" + "COMMON.dll";
                dllsToControle[j++] = demarrage + "\\" + "ControlFiness.dll";
                dllsToControle[j++] = demarrage + "\\" + "ControlIntegrite.dll";
                dllsToControle[j++] = demarrage + "\\" + "Cryptographie.dll";
                dllsToControle[j++] = demarrage + "\\" + "DataGridViewAutoFilter.dll";
                dllsToControle[j++] = demarrage + "\\" + "GestionArchivePOP.dll";
                dllsToControle[j++] = demarrage + "\\" + "log4net.dll";
                dllsToControle[j++] = demarrage + "\\" + "magiclib.dll";
                dllsToControle[j++] = demarrage + "\\" + "PIVOINE.exe";
                dllsToControle[j++] = demarrage + "\\" + "SERVICE.dll";
                dllsToControle[j++] = demarrage + "\\" + "ZipForge2003.dll";
                return ControlIntegrite.CalculVersion(dllsToControle);
			}
			catch (Exception e)
            {
				string message = "Un problème s'est produit lors du calcul de la signature de l'application. L'erreur est la suivante : ";
				// The exception text follows the fixed message after a blank line; the empty
				// return is the only failure signal the caller gets.
				message = message + System.Environment.NewLine + System.Environment.NewLine + e.Message;
				MessageBox.Show(message, "PIVOINE - Calcul de la signature de l'application", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return string.Empty;
			}
		}

        public static string CalcCtlFINESS_ref()
        {
            string[] dllsToControle = new string[1];
            int j = 0;
            string demarrage = Rep.Demarrage;
            // The path is built outside the try, so only failures inside CalculVersion are caught
            // here.
            dllsToControle[j++] = demarrage + "\\" + @"sys\ref\finess.ref";

            try
            {
                return ControlIntegrite.CalculVersion(dllsToControle);
            }
            catch
            {
                // The bare catch drops the exception detail, so the user sees only this fixed
                // notice before the empty return.
                MessageBox.Show("Signature référentiel FINESS erronée", "INFORMATION", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return string.Empty;
            }
            finally
            {
                dllsToControle = null;
            }
        }
	}
}
