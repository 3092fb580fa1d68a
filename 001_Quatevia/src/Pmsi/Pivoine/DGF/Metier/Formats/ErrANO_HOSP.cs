/*
 * Builds one semicolon-separated error line for the ANO-HOSP file from an ANO_HOSP object plus an
 * error code, label, value and severity. The constructors turn a severity code "1", "2" or "3"
 * into its label through a Hashtable and store the rest. ToString then joins fourteen columns,
 * each followed by ';'. ObjetErreur must be set before ToString, which reads its fields.
 */
namespace Quatevia.Pmsi.Pivoine.DGF.Metier.Formats
{
    using System.Collections;

    public class ErrANO_HOSP
    {
        public const string TypFic = "ANO-HOSP";
        private string categorie;
        /// <summary>
        /// Created per instance only by the constructors that take arguments; the parameterless
        /// constructor leaves it null, and TypeErreur too.
        /// </summary>
        private Hashtable libellesTypeErreur;
        public string TypeErreur;
        private ANO_HOSP objet;
        private string errCod;
        private string libelleErr;
        private string valeurErr;

        public ANO_HOSP ObjetErreur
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

        public ErrANO_HOSP() { categorie = "Variable"; }
        /// <summary>
        /// _TypeErreur must be "1", "2" or "3": any other key returns null from the Hashtable, and
        /// the ToString call on it throws NullReferenceException. Null fields of the object are
        /// left as they are and print as empty columns.
        /// </summary>
        public ErrANO_HOSP(ANO_HOSP objetErreur, string Coderreur, string Libelle, string Valeur, string _TypeErreur)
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
        /// Same as the five-argument constructor, except that _Categorie overwrites the "Variable"
        /// default and becomes the first column; a null category prints as an empty column.
        /// </summary>
        public ErrANO_HOSP(ANO_HOSP objetErreur, string Coderreur, string Libelle, string Valeur, string _TypeErreur, string _Categorie)
        {
            categorie = "Variable";
            libellesTypeErreur = new Hashtable();
            libellesTypeErreur["1"] = "Non Bloquant";
            libellesTypeErreur["2"] = "Bloquant";
            libellesTypeErreur["3"] = "Non Chainé";
            ObjetErreur = objetErreur;
            ErrCod = Coderreur; LibelleErr = Libelle; ValeurErr = Valeur;
            TypeErreur = libellesTypeErreur[_TypeErreur].ToString();
            categorie = _Categorie;
        }

        /// <summary>
        /// Severity is always "Bloquant" here. Null fields of the passed object are replaced with
        /// "N/A" in the object itself, so later readers of that object see the placeholder too.
        /// </summary>
        public ErrANO_HOSP(ANO_HOSP objetErreur, string Coderreur, string Libelle, string Valeur)
        {
            categorie = "Variable";
            libellesTypeErreur = new Hashtable();
            libellesTypeErreur["1"] = "Non Bloquant";
            libellesTypeErreur["2"] = "Bloquant";
            libellesTypeErreur["3"] = "Non Chainé";

            ErrCod = Coderreur; LibelleErr = Libelle; ValeurErr = Valeur;
            TypeErreur = libellesTypeErreur["2"].ToString();

            ObjetErreur = objetErreur;
            if (ObjetErreur.sID == null)
                ObjetErreur.sID = "N/A";
            if (ObjetErreur.sNumANO == null)
                ObjetErreur.sNumANO = "N/A";
            if (ObjetErreur.DateNaissance == null)
                ObjetErreur.DateNaissance = "N/A";
            if (ObjetErreur.Sexe == null)
                ObjetErreur.Sexe = "N/A";
            if (ObjetErreur.sVariablesSTC == null)
                ObjetErreur.sVariablesSTC = "N/A";
        }

        public override string ToString()
        {
            string sLigneErreur = string.Empty;
            char cSep = ';';
            // Example for the four-argument constructor with code "E1", label "L", value "V" and
            // all five object fields null:
            // "Variable;ANO-HOSP;E1;L;Bloquant;V;<NbObs>;N/A;N/A;N/A;N/A;N/A;N/A;N/A;". Null
            // strings concatenate as empty text.
            sLigneErreur = sLigneErreur + categorie + cSep;
            sLigneErreur += TypFic + cSep;
            sLigneErreur = sLigneErreur + ErrCod + cSep;
            sLigneErreur = sLigneErreur + LibelleErr + cSep;
            sLigneErreur = sLigneErreur + TypeErreur + cSep;
            sLigneErreur = sLigneErreur + ValeurErr + cSep;
            sLigneErreur = sLigneErreur + ObjetErreur.NbObs + cSep;
            // Columns 8 and 9 are always the literal "N/A" in this line.
            sLigneErreur += "N/A" + cSep;
            sLigneErreur += "N/A" + cSep;
            sLigneErreur = sLigneErreur + ObjetErreur.DateNaissance + cSep;
            sLigneErreur = sLigneErreur + ObjetErreur.Sexe + cSep;
            sLigneErreur = sLigneErreur + ObjetErreur.sID + cSep;
            sLigneErreur = sLigneErreur + ObjetErreur.sNumANO + cSep;
            sLigneErreur = sLigneErreur + ObjetErreur.sVariablesSTC + cSep;

            return sLigneErreur;
        } // public override string ToString() {
    } // public class ErrANO_HOSP {
}
