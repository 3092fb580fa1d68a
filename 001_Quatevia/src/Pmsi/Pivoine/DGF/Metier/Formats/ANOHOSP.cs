/*
 * Holds one anonymised hospital-stay record read from a fixed-width line. Parse and ParseV009 cut
 * the line at fixed offsets into the properties and return null on any failure. Copy makes a
 * field-by-field duplicate. NbObs serves as the record's identity, since Equals compares nothing
 * else. ANO_PMSI adds its own Copy that returns the derived type, and the format subclasses only
 * carry static length constants.
 */
namespace Quatevia.Pmsi.Pivoine.DGF.Metier.Formats
{
    /// <summary>
    /// 
    /// </summary>
    public class ANO_HOSP
    {
        /// <summary>
        /// Observation number given by the caller of Parse or of the int constructor; it is the
        /// only value Equals compares.
        /// </summary>
        private int mintNbObs;
        private string msSignVersion;
        private string msCleIntegrite;
        private string msNumANO;
        private string msID;
        private string msCodeRetChainage;
		/// <summary>
		/// Raw block cut from the line; in Parse the date, sex and rank fields are taken from
		/// inside this same span, so they repeat part of it.
		/// </summary>
		private string msVariablesSTC;
		private string msFormatVH;
        private string msDateNaissance;
        private string msSexe;
        private string msDateHospitalisation;
        private string msRgBeneficiaire;
        private string msRgNaissance;
        #region Les propriétés
        /// <summary>
        /// 
        /// </summary>
		public int NbObs
		{
			get { return mintNbObs; }
			set { mintNbObs = value; }
		}
        /// <summary>
        /// 
        /// </summary>
		public string sSignVersion
		{
			get { return msSignVersion; }
			set { msSignVersion = value; }
		}
        /// <summary>
        /// 
        /// </summary>
		public string sCleIntegrite
		{
			get { return msCleIntegrite; }
			set { msCleIntegrite = value; }
		}
		/// <summary>
		/// Nouveau numéro d'anonymat attribué pour le séjour
		/// </summary>
		public string sNumANO
		{
			get { return msNumANO; }
			set { msNumANO = value; }
		}
		/// <summary>
		/// Identifiant de l'enregistrement d'origine dans le fichier des hospitalisations de l'ES
		/// </summary>
		public string sID
		{
			get { return msID; }
			set { msID = value; }
		}
		/// <summary>
        /// 
        /// </summary>
		public string sCodeRetChainage
		{
			get { return msCodeRetChainage; }
			set { msCodeRetChainage = value; }
		}
		/// <summary>
		/// Variables STC (sauf la date de naissance envoyée par l'ES)
		/// </summary>
		public string sVariablesSTC
		{
			get { return msVariablesSTC; }
			set { msVariablesSTC = value; }
		}
		/// <summary>
		/// Format des variables hospitalisation envoyé par l'ES
		/// </summary>
		public string sFormatVH
		{
			get { return msFormatVH; }
			set { msFormatVH = value; }
		}
		/// <summary>
        /// 
        /// </summary>
		public string DateNaissance
		{
			get { return msDateNaissance; }
			set { msDateNaissance = value; }
		}
		/// <summary>
        /// 
        /// </summary>
		public string Sexe
		{
			get { return msSexe; }
			set { msSexe = value; }
		}
        /// <summary>
        /// 
        /// </summary>
        public string DateHospitalisation
        {
            get { return msDateHospitalisation; }
            set { msDateHospitalisation = value; }
        }
		/// <summary>
        /// 
        /// </summary>
		public string RgBeneficiaire
		{
			get { return msRgBeneficiaire; }
			set { msRgBeneficiaire = value; }
		}
        /// <summary>
        /// 
        /// </summary>
		public string RgNaissance
		{
			get { return msRgNaissance; }
			set { msRgNaissance = value; }
		}
		
		//Indicateurs pour les longueurs.
		public bool bLongOK;

        #endregion

        /// <summary>
        /// 
        /// </summary>
		public ANO_HOSP()
		{
		}
        /// <summary>
        /// 
        /// </summary>
        /// <param name="_nobs"></param>
		public ANO_HOSP(int _nobs)
		{
			// The parameterless constructor leaves NbObs at 0 and every string null; this one sets
			// only NbObs.
			NbObs = _nobs;
		}
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sLigne"></param>
        /// <param name="_NbObs"></param>
        /// <returns></returns>
		public static ANO_HOSP Parse(string sLigne, int _NbObs)
		{
			ANO_HOSP obj = null;
			try
			{
				obj = new ANO_HOSP();


				obj.NbObs = _NbObs;
				// Characters 0 to 15 are skipped; the format code starts at offset 16, the 4-char
				// chaining return code at 19 and the 17-char anonymous number at 23.
				obj.sFormatVH = sLigne.Substring(16, 3);
				obj.sCodeRetChainage = sLigne.Substring(19, 4);
				obj.sNumANO = sLigne.Substring(23, 17);
				// The 20-char identifier is trimmed, so padding spaces are lost and an all-blank
				// field becomes an empty string.
				obj.sID = sLigne.Substring(40, 20).Trim();
				// The 188-char block spans offsets 60 to 247, so the line needs at least 248
				// characters; a shorter line makes Substring throw and Parse returns null.
				obj.sVariablesSTC = sLigne.Substring(60, 188);
				// The hospital date at 180 sits 120 characters into the block; birth date follows
				// at 198, sex at 206, birth rank at 217 and the 3-char beneficiary rank at 218 to
				// 220.
				obj.DateHospitalisation = sLigne.Substring(180, 8);
                obj.DateNaissance = sLigne.Substring(198, 8);
                obj.Sexe = sLigne.Substring(206, 1);
                obj.RgNaissance = sLigne.Substring(217, 1);
                obj.RgBeneficiaire = sLigne.Substring(218, 3);
			}
			catch
			{
				// Any exception, including one from a null line, is swallowed and turns into a
				// null result, so callers must check for null.
				obj = null;
			}

			return obj;
		}
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sLigne"></param>
        /// <param name="_NbObs"></param>
        /// <returns></returns>
		public static ANO_HOSP ParseV009(string sLigne, int _NbObs)
		{
			ANO_HOSP obj = null;
			try
			{
				obj = new ANO_HOSP();

				obj.NbObs = _NbObs;
				obj.sFormatVH = sLigne.Substring(16, 3);
				obj.sCodeRetChainage = sLigne.Substring(19, 4);
				obj.sNumANO = sLigne.Substring(23, 17);
				obj.sID = sLigne.Substring(40, 20).Trim();
				// Same layout as Parse up to offset 60, but the block is 165 characters, so the
				// line needs at least 225 characters.
				obj.sVariablesSTC = sLigne.Substring(60, 165);
				// Each later field sits 3 characters before its Parse counterpart: hospital date
				// at 177, birth date at 195, sex at 203, ranks at 214 and 215.
				obj.DateHospitalisation = sLigne.Substring(177, 8);
                obj.DateNaissance = sLigne.Substring(195, 8);
                obj.Sexe = sLigne.Substring(203, 1);
                obj.RgNaissance = sLigne.Substring(214, 1);
                obj.RgBeneficiaire = sLigne.Substring(215, 3);
			}
			catch
			{
				obj = null;
			}

			return obj;
		}
        /// <summary>
        /// 
        /// </summary>
        /// <param name="OProv"></param>
        /// <returns></returns>
		public static ANO_HOSP Copy(ANO_HOSP OProv)
		{
			try
			{
				ANO_HOSP _Result = new ANO_HOSP();

                // Every property and bLongOK is assigned to a new instance; string values are
                // shared references, which is harmless since strings are immutable.
                _Result.NbObs = OProv.NbObs;
                _Result.sFormatVH = OProv.sFormatVH;
                _Result.sSignVersion = OProv.sSignVersion;
                _Result.sCleIntegrite = OProv.sCleIntegrite;
                _Result.sCodeRetChainage = OProv.sCodeRetChainage;
                _Result.sNumANO = OProv.sNumANO;
                _Result.sID = OProv.sID;
                _Result.sVariablesSTC = OProv.sVariablesSTC;
                _Result.bLongOK = OProv.bLongOK;
                _Result.DateHospitalisation = OProv.DateHospitalisation;
				_Result.DateNaissance = OProv.DateNaissance;
				_Result.Sexe = OProv.Sexe;
                _Result.RgNaissance = OProv.RgNaissance;
                _Result.RgBeneficiaire = OProv.RgBeneficiaire;

				return _Result;
			}
			catch (System.Exception excThrown)
			{
				// A null OProv fails on the first read and surfaces here as a new Exception whose
				// message starts with the method name.
				throw new System.Exception("Copy ANO_HOSP" + System.Environment.NewLine + excThrown.Message, excThrown.InnerException);
			}
		}

        /// <summary>
        /// 
        /// </summary>
        /// <param name="OProv"></param>
        /// <returns></returns>
		public bool Equals(ANO_HOSP OProv)
		{
			try
			{

				// Only NbObs is compared, so two records with different content but the same
				// number count as equal. This overload does not replace object.Equals, which
				// collections still use.
				return (this.NbObs == OProv.NbObs);
			}
			catch (System.Exception excThrown)
			{
				throw new System.Exception("Equals ANO_HOSP" + System.Environment.NewLine + excThrown.Message, excThrown.InnerException);
			}
		}
    }

    /// <summary>
    /// 
    /// </summary>
    public class ANO_PMSI : ANO_HOSP
    {
        /// <summary>
        /// 
        /// </summary>
        public ANO_PMSI()
        {

        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="OProv"></param>
        /// <returns></returns>
        public static ANO_PMSI Copy(ANO_PMSI OProv)
        {
            try
            {
                // Being static with the same name, this hides ANO_HOSP.Copy; calling the base Copy
                // on an ANO_PMSI would return a plain ANO_HOSP.
                ANO_PMSI result = new ANO_PMSI();

                result.NbObs = OProv.NbObs;
                result.sSignVersion = OProv.sSignVersion;
                result.sCleIntegrite = OProv.sCleIntegrite;
                result.bLongOK = OProv.bLongOK;
                result.sCodeRetChainage = OProv.sCodeRetChainage;
                result.sNumANO = OProv.sNumANO;
                result.sFormatVH = OProv.sFormatVH;
                result.sID = OProv.sID;
                result.sVariablesSTC = OProv.sVariablesSTC;
                result.DateNaissance = OProv.DateNaissance;
                result.Sexe = OProv.Sexe;
                result.DateHospitalisation = OProv.DateHospitalisation;
                result.RgNaissance = OProv.RgNaissance;
                result.RgBeneficiaire = OProv.RgBeneficiaire;

                return result;
            }
            catch (System.Exception excThrown)
            {
                throw new System.Exception("Copy ANOPMSI" + System.Environment.NewLine + excThrown.Message, excThrown.InnerException);
            }
        }
    }

    /// <summary>
    /// Format FMT004-FMT005
    /// </summary>
    public class ANOPMSI_FMT4 : ANO_PMSI
    {
        /// <summary>
        /// Static and writable, so the values are shared by all instances and any assignment
        /// changes them for every caller; Parse and ParseV009 do not read them.
        /// </summary>
        public static int iLgsCodeRetVarSTC = 15;
        public static int iLgsVariablesSTC = 63;
    }

    /// <summary>
    /// Format FMT005-FMT006
    /// </summary>
    public class ANOPMSI_FMT5 : ANO_PMSI
    {
        public static int iLgsCodeRetVarSTC = 19;
        public static int iLgsVariablesSTC = 87;
    }

    /// <summary>
    /// Format FMT008-FMT009
    /// </summary>
    public class ANOPMSI_V008 : ANO_PMSI
    {
        /// <summary>
        /// Largest of the three sets: 21 for the return-code part and 114 for the variable block,
        /// against 15 and 63 for FMT4.
        /// </summary>
        public static int iLgsCodeRetVarSTC = 21;
        public static int iLgsVariablesSTC = 114;
    }
}
