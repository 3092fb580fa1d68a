/*
 * Gathers work files into a single export archive. For each extension in a fixed list, the first
 * matching file in Rep.WksSauvOut is queued on a new Exportation. The file Cst.Fichiers.sgndatim
 * under Rep.Wks is added last, and GenereExport then builds the archive. Errors while listing or
 * queuing files are shown in a message box and returned as false.
 */
using System;
using System.IO;
using Quatevia.Pmsi.Pivoine.DGF.Metier.Utilite;
using Quatevia.PIVOINE.SERVICE;
using System.Windows.Forms;

namespace Quatevia.Pmsi.Pivoine.DGF.Metier.Export
{
    /// <summary>
    /// 
    /// </summary>
    public class GenererZip
    {
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public static bool CreaZipEpop3()
        {
            string[] apsFiles;
            Exportation fileExportation = new Exportation();

            string[] aFilter;
            aFilter = new string[] { "*.srpsa", "*.rpsa", "*.ctls", "*.ano", "*.r3a", "*.ctla", "*.sta" };
            //Parcours des fichiers de travail 
            try
            {
                foreach (string sFilter in aFilter)
                {
                    apsFiles = Directory.GetFiles(Rep.WksSauvOut, sFilter);
                    if (apsFiles.Length != 0)
                    {
                        // Only one file per extension is taken and patterns with no match are
                        // skipped. When several files match, the pick follows Directory.GetFiles
                        // order, which is not guaranteed.
                        fileExportation.AjoutExport(apsFiles[0]);
                    }
                }

                string sFileVer = Rep.Wks + Cst.Fichiers.sgndatim;
                fileExportation.AjoutExport(sFileVer);
                // GenereExport catches its own errors, shows its own message and returns false.
                return fileExportation.GenereExport();
            }
            catch (Exception e)
            {
                string sMsg = "Le fichier d'export n'a pas pu être généré, une erreur s'est produite : ";
                sMsg = sMsg + Environment.NewLine + Environment.NewLine + e.Message;
                MessageBox.Show(sMsg, "PIVOINE - Problème de création du zip d'export",
                    MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
        }
    }
}
