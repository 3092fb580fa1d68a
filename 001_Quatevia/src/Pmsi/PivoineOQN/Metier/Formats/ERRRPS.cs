using System.Collections;

namespace Quatevia.Pmsi.PivoineOQN.Metier.Formats
{
    /// <summary>
    /// One error on an RPS, written by ToString in the columns of the error log: category, file
    /// type, code, label, type, wrong value, line, UM, IPP, birth date, sex, then the stay number,
    /// entry date, and the start and end dates of the sequence.
    /// </summary>
    public class ERRRPS
    {
        public const string TypFic = "RPS";
        private string categorie = "Variable";
        public string TypeErreur;
        public fmtRPS ObjetErreur { get; set; }
        public string ErrCod { get; set; }
        public string LibelleErr { get; set; }
        public string ValeurErr { get; set; }

        /// <summary>
        /// The type code is "1" (non-blocking), "2" (blocking) or "3" (not chained).
        /// </summary>
        public ERRRPS(fmtRPS rps, string code, string libelle, string valeur, string type)
        {
            ObjetErreur = rps;
            ErrCod = code;
            LibelleErr = libelle;
            ValeurErr = valeur;
            TypeErreur = LibelleType(type);
        }

        /// <summary>
        /// The label of a type code, as ErrANO_HOSP gives it; an unknown code throws.
        /// </summary>
        internal static string LibelleType(string type)
        {
            Hashtable libellesTypeErreur = new Hashtable();
            libellesTypeErreur["1"] = "Non Bloquant";
            libellesTypeErreur["2"] = "Bloquant";
            libellesTypeErreur["3"] = "Non Chainé";
            return libellesTypeErreur[type].ToString();
        }

        public ERRRPS(fmtRPS rps, string code, string libelle, string valeur, string type, string categorie)
            : this(rps, code, libelle, valeur, type)
        {
            this.categorie = categorie;
        }

        public ERRRPS(string categorie, fmtRPS rps, string code, string libelle, string valeur, string type)
            : this(rps, code, libelle, valeur, type, categorie)
        {
        }

        public override string ToString()
        {
            char cSep = ';';
            return categorie + cSep + TypFic + cSep + ErrCod + cSep + LibelleErr + cSep + TypeErreur + cSep + ValeurErr + cSep
                + ObjetErreur.NumLigne + cSep + ObjetErreur.UM + cSep + ObjetErreur.Ipp + cSep + ObjetErreur.DatNaiss + cSep + ObjetErreur.Sexe + cSep
                + ObjetErreur.NoSej + cSep + ObjetErreur.DatEntSej + cSep + ObjetErreur.DatDebSeq + cSep + ObjetErreur.DatFinSeq + cSep;
        }
    }
}
