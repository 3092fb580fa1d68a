using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Quatevia.PIVOINE.SERVICE
{
    /// <summary>
    /// A plain INI file: [section] lines and key=value lines. Sections and keys are found
    /// whatever their case.
    /// </summary>
    public class IniFile
    {
        private readonly string _chemin;

        public IniFile(string chemin)
        {
            _chemin = chemin;
        }

        private List<string> Lignes()
        {
            try
            {
                return new List<string>(File.ReadAllLines(_chemin, Encoding.Default));
            }
            catch (Exception e) when (e is FileNotFoundException || e is DirectoryNotFoundException)
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Finds the key in the section: the index of its line, or -1; fin is the index after the
        /// section's last line (-1 when the section is missing).
        /// </summary>
        private static int Chercher(List<string> lignes, string section, string cle, out int fin)
        {
            fin = -1;
            bool dansSection = false;
            for (int i = 0; i < lignes.Count; i++)
            {
                string ligne = lignes[i].Trim();
                if (ligne.StartsWith("[") && ligne.EndsWith("]"))
                {
                    dansSection = string.Equals(ligne.Substring(1, ligne.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    if (dansSection)
                        fin = i + 1;
                    continue;
                }
                if (!dansSection)
                    continue;
                if (ligne.Length > 0)
                    fin = i + 1;
                int egal = ligne.IndexOf('=');
                if (egal > 0 && string.Equals(ligne.Substring(0, egal).Trim(), cle, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// The value of the key in the section, or an empty string.
        /// </summary>
        public string IniReadValue(string section, string cle)
        {
            List<string> lignes = Lignes();
            int fin;
            int i = Chercher(lignes, section, cle, out fin);
            return i < 0 ? string.Empty : lignes[i].Substring(lignes[i].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Writes the key in the section, adding the section or the key when they are missing.
        /// </summary>
        public void IniWriteValue(string section, string cle, string valeur)
        {
            List<string> lignes = Lignes();
            int fin;
            int i = Chercher(lignes, section, cle, out fin);
            string ligne = cle + "=" + valeur;
            if (i >= 0)
                lignes[i] = ligne;
            else if (fin >= 0)
                lignes.Insert(fin, ligne);
            else
            {
                lignes.Add("[" + section + "]");
                lignes.Add(ligne);
            }
            File.WriteAllLines(_chemin, lignes.ToArray(), Encoding.Default);
        }
    }
}
