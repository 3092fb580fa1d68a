namespace Quatevia.Pmsi.PivoineOQN.Metier.Formats
{
    /// <summary>
    /// One error on an RAA, written by ToString in the columns of the error log: category, file
    /// type, code, label, type, wrong value, line, UM, IPP, birth date, sex, then the date of the
    /// act, its nature, its place and the number of acts.
    /// </summary>
    public class ERRRAA
    {
        public const string TypFic = "RAA";
        private string categorie = "Variable";
        public string TypeErreur;
        public fmtRAA ObjetErreur { get; set; }
        public string ErrCod { get; set; }
        public string LibelleErr { get; set; }
        public string ValeurErr { get; set; }

        /// <summary>
        /// The type code is "1" (non-blocking), "2" (blocking) or "3" (not chained).
        /// </summary>
        public ERRRAA(fmtRAA raa, string code, string libelle, string valeur, string type)
        {
            ObjetErreur = raa;
            ErrCod = code;
            LibelleErr = libelle;
            ValeurErr = valeur;
            TypeErreur = ERRRPS.LibelleType(type);
        }

        public ERRRAA(fmtRAA raa, string code, string libelle, string valeur, string type, string categorie)
            : this(raa, code, libelle, valeur, type)
        {
            this.categorie = categorie;
        }

        public override string ToString()
        {
            char cSep = ';';
            return categorie + cSep + TypFic + cSep + ErrCod + cSep + LibelleErr + cSep + TypeErreur + cSep + ValeurErr + cSep
                + ObjetErreur.NumLigne + cSep + ObjetErreur.UM + cSep + ObjetErreur.Ipp + cSep + ObjetErreur.DatNaiss + cSep + ObjetErreur.Sexe + cSep
                + ObjetErreur.DatActe + cSep + ObjetErreur.NatureActe + cSep + ObjetErreur.LieuActe + cSep + ObjetErreur.NbActes + cSep;
        }
    }
}
