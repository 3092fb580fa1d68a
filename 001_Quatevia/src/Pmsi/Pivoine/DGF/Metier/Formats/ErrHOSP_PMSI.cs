/*
 * Builds one semicolon-separated error line for the HOSP-PMSI file from a HOSP_PMSI object and an
 * error code, label, value and severity. The constructors map severity "1", "2" or "3" to a label
 * through a per-instance Hashtable. ToString reads the object's count and two stay identifiers, so
 * ObjetErreur must be set first.
 */
namespace Quatevia.Pmsi.Pivoine.DGF.Metier.Formats
{
    using System.Collections;

    public class ErrHOSP_PMSI
    {
        public const string TypFic = "HOSP-PMSI";
        private string categorie;
        private Hashtable libellesTypeErreur;
        public string TypeErreur;
        private HOSP_PMSI objet;
        private string errCod;
        private string libelleErr;
        private string valeurErr;

        public HOSP_PMSI ObjetErreur
        {
            set { objet = value; }
            get { return objet; }
        }

        public string ErrCod
        {
            set { errCod = value; }
            get { return errCod; }
        }

        public string LibelleErr
        {
            set { libelleErr = value; }
            get { return libelleErr; }
        }

        public string ValeurErr
        {
            set { valeurErr = value; }
            get { return valeurErr; }
        }

        /// <summary>
        /// Leaves libellesTypeErreur and TypeErreur null; the caller must set the public
        /// properties, including ObjetErreur, before calling ToString.
        /// </summary>
        public ErrHOSP_PMSI() { categorie = "Variable"; }

        /// <summary>
        /// _TypeErreur must be one of the three keys; any other key returns null, and ToString on
        /// it throws NullReferenceException. Null identifiers are kept and print as empty columns.
        /// </summary>
        public ErrHOSP_PMSI(HOSP_PMSI objetErreur, string Coderreur, string Libelle, string Valeur, string _TypeErreur)
        {
            categorie = "Variable";
            libellesTypeErreur = new Hashtable();
            libellesTypeErreur["1"] = "Non Bloquant";
            libellesTypeErreur["2"] = "Bloquant";
            libellesTypeErreur["3"] = "Non Chainé";
            ObjetErreur = objetErreur;
            ErrCod = Coderreur; LibelleErr = Libelle; ValeurErr = Valeur;
            TypeErreur = libellesTypeErreur[_TypeErreur].ToString();
        }

        /// <summary>
        /// Severity is fixed to "Bloquant", and only NumIdentAdminSejour and NumSejour get the
        /// "N/A" placeholder, written into the passed object itself.
        /// </summary>
        public ErrHOSP_PMSI(HOSP_PMSI objetErreur, string Coderreur, string Libelle, string Valeur)
        {
            categorie = "Variable";
            libellesTypeErreur = new Hashtable();
            libellesTypeErreur["1"] = "Non Bloquant";
            libellesTypeErreur["2"] = "Bloquant";
            libellesTypeErreur["3"] = "Non Chainé";

            ErrCod = Coderreur; LibelleErr = Libelle; ValeurErr = Valeur;
            TypeErreur = libellesTypeErreur["2"].ToString();

            ObjetErreur = objetErreur;
            if (ObjetErreur.NumIdentAdminSejour == null)
                ObjetErreur.NumIdentAdminSejour = "N/A";
            if (ObjetErreur.NumSejour == null)
                ObjetErreur.NumSejour = "N/A";
        }

        /// <summary>
        /// Columns line up with the ANO-HOSP error line: the stay identifiers take the two columns
        /// that the ANO-HOSP line leaves "N/A", and the patient fields are "N/A" here.
        /// </summary>
        public override string ToString()
        {
            string sLigneErreur = string.Empty;
            char cSep = ';';
            sLigneErreur = sLigneErreur + categorie + cSep;
            sLigneErreur += TypFic + cSep;
            sLigneErreur = sLigneErreur + ErrCod + cSep;
            sLigneErreur = sLigneErreur + LibelleErr + cSep;
            sLigneErreur = sLigneErreur + TypeErreur + cSep;
            sLigneErreur = sLigneErreur + ValeurErr + cSep;
            sLigneErreur = sLigneErreur + ObjetErreur.NbObs + cSep;
            sLigneErreur = sLigneErreur + ObjetErreur.NumIdentAdminSejour + cSep;
            sLigneErreur = sLigneErreur + ObjetErreur.NumSejour + cSep;
            sLigneErreur += "N/A" + cSep;
            sLigneErreur += "N/A" + cSep;
            sLigneErreur += "N/A" + cSep;
            sLigneErreur += "N/A" + cSep;
            // The last column is always empty: a bare separator closes the line, which gives
            // fourteen separators in all, the same count as the ANO-HOSP line.
            sLigneErreur += cSep;

            return sLigneErreur;
        } // public override string ToString() {
    } // public class ErrHOSP_PMSI {
}
