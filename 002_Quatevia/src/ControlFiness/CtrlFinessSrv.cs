using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Quatevia.ControlFiness
{
    /// <summary>
    /// The columns of the FINESS referential that a search can be made on.
    /// </summary>
    public enum NomColonne
    {
        FINESS_GEO
    }

    /// <summary>
    /// One row of the FINESS referential.
    /// </summary>
    public class LigneFiness
    {
        public string FinessGeo { get; set; }
        public string Finesspmsi { get; set; }
        public string IdRes { get; set; }
        /// <summary>"O" when the facility has an HAD activity.</summary>
        public string Had { get; set; }
    }

    /// <summary>
    /// The FINESS referential: a text file with a header line, then one facility a line,
    /// finess_geo;finess_pmsi;id_res;had.
    /// </summary>
    public class CtrlFinessSrv
    {
        private readonly List<LigneFiness> _lignes;

        public CtrlFinessSrv(string refFile)
        {
            _lignes = File.ReadAllLines(refFile, Encoding.Default).Skip(1)
                .Select(l => l.Split(';'))
                .Where(c => c.Length >= 4)
                .Select(c => new LigneFiness { FinessGeo = c[0].Trim(), Finesspmsi = c[1].Trim(), IdRes = c[2].Trim(), Had = c[3].Trim() })
                .ToList();
        }

        /// <summary>
        /// The rows whose column holds the value.
        /// </summary>
        public List<LigneFiness> RechListFinessParCol(NomColonne colonne, string valeur)
        {
            switch (colonne)
            {
                case NomColonne.FINESS_GEO:
                    return _lignes.Where(l => l.FinessGeo == valeur).ToList();
                default:
                    throw new ArgumentOutOfRangeException("colonne");
            }
        }
    }
}
