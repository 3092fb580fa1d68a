using System;
using System.Text;

namespace Quatevia.Pmsi.Pivoine.DGF.Metier.Formats
{
    /// <summary>
    /// 
    /// </summary>
    public class ANO
	{
        #region Les propriétés
        /// <summary>
		/// Numéro finess de l'établissement émetteur (statistique)
		/// </summary>
		public string sFINESSJur;
		/// <summary>
		/// Numéro finess de l'établissement émetteur (géographique)
		/// </summary>
		public string sFINESSGeo;
		/// <summary>
		/// Format de la structure ANO créée à l'issue du chaînage
		/// </summary>
		public string sFormatANO;
        /// <summary>
        /// Format des variables hospitalisation produit par l'applicatif de l'ES
        /// </summary>
        public string sFormatVIDHOSP;
        /// <summary>
        /// Mois et année de la date d'entrée dans le séjour
        /// </summary>
		public string sMoisAnneeEntSej;
		/// <summary>
		/// Byte de retour du chaînage
		/// </summary>
		public string sCodeRetChainage;
		/// <summary>
		/// Cohérence entre la date de naissance vitale et celle provenant du PMSI
		/// </summary>
		public string sCodeRetChainageCoherenceDateNaissance;
		/// <summary>
		/// Cohérence entre le sexe vital et celui provenant du PMSI
		/// </summary>
		public string sCodeRetChainageCoherenceSexe;
		/// <summary>
		/// Numéro d'anonymat pour le séjour
		/// </summary>
		public string sNumANO;
		/// <summary>
		/// Numéro de délai
		/// </summary>
		public string sNumDelai;
		/// <summary>
		/// Numéro de séquence du séjour
		/// </summary>
		public string sNumSeqSej;
		/// <summary>
		/// Date d'entrée dans le séjour
		/// </summary>
		public string sDateEnt;
		/// <summary>
		/// Date de sortie du séjour
		/// </summary>
		public string sDateSor;
		/// <summary>
		/// Ensemble des variables STC (diagnostics etc., sauf la date de naissance envoyée par l'ES)
		/// </summary>
		public string sVariablesSTC;
        /// <summary>
        /// Index 507
        /// Long = 8
        /// </summary>
        public string sIah;
		/// <summary>
		/// Numéro de délai de l'hospitalisation en psychiatrie
		/// </summary>
		public string sNumDelaiHospit;
        /// <summary>
        /// Rang de naissance
        /// </summary>
        public string RgNaissance;
        /// <summary>
        /// Rang du bénéficiaire
        /// </summary>
        public string RgBeneficiaire;
        
        #endregion

        /// <summary>
		/// Format de l'enregistrement du fichier ANO
		/// </summary>
		/// <returns></returns>
		public string EcritANO()
        {
            // Builds one fixed-width ANO line. PadLeft never truncates, so a value longer than its
            // width moves every later column.
            StringBuilder sb = null;

            try
            {
                sb = new StringBuilder();

                sb.Append(sFINESSJur.PadLeft(9, ' '));
                sb.Append(sFINESSGeo.PadLeft(9, ' '));
                sb.Append(sFormatANO.PadLeft(3, ' '));
                sb.Append(sFormatVIDHOSP.PadLeft(3, ' '));
                // This field and the next few are appended without padding, so each one must
                // already have its exact width.
                sb.Append(sMoisAnneeEntSej);
                sb.Append(sCodeRetChainage.PadLeft(7, ' '));
                sb.Append(sCodeRetChainageCoherenceDateNaissance);
                sb.Append(sCodeRetChainageCoherenceSexe);
                sb.Append(sNumANO.PadLeft(17, ' '));
                sb.Append(sNumDelai);
                // The sequence number is zero-filled to six characters, for example "42" becomes
                // "000042".
                sb.Append(sNumSeqSej.PadLeft(6, '0'));
                sb.Append(sDateEnt.PadLeft(8, ' '));
                sb.Append(sDateSor.PadLeft(8, ' '));
                // sVariablesSTC must hold at least 188 characters, since the last slice ends at
                // 157 + 31. A shorter value throws ArgumentOutOfRangeException, which is not
                // caught here.
                sb.Append(sVariablesSTC.Substring(0, 17));
                // Positions 17 to 19 of the STC block are replaced by three blanks.
                sb.Append(string.Empty.PadLeft(3));
                sb.Append(sVariablesSTC.Substring(20, 78));
                // Twenty-nine blanks go in place of STC positions 98 to 127, and sIah (eight
                // characters) follows them.
                sb.Append(string.Empty.PadLeft(29));
                sb.Append(sIah);
                sb.Append(sVariablesSTC.Substring(128, 10));
                // Positions 138 to 146 and 148 to 156 of the STC block are not written.
                // sNumDelaiHospit takes nine characters, padded on the right.
                sb.Append(sVariablesSTC.Substring(147, 1));
                sb.Append(sNumDelaiHospit.PadRight(9, ' '));
                sb.Append(sVariablesSTC.Substring(157, 31));

                return sb.ToString();
            }
            finally
            {
                sb = null;
            }
        }

        /// <summary>
		/// Format de l'enregistrement du fichier ANO
		/// </summary>
		/// <returns></returns>
		public string EcritANO2014()
        {
            // This is the same layout as EcritANO, for a 165-character STC block. Each later slice
            // starts three positions earlier, and the tail holds 11 characters instead of 31.
            StringBuilder sb = null;

            try
            {
                sb = new StringBuilder();

                sb.Append(sFINESSJur.PadLeft(9, ' '));
                sb.Append(sFINESSGeo.PadLeft(9, ' '));
                sb.Append(sFormatANO.PadLeft(3, ' '));
                sb.Append(sFormatVIDHOSP.PadLeft(3, ' '));
                sb.Append(sMoisAnneeEntSej);
                sb.Append(sCodeRetChainage.PadLeft(7, ' '));
                sb.Append(sCodeRetChainageCoherenceDateNaissance);
                sb.Append(sCodeRetChainageCoherenceSexe);
                sb.Append(sNumANO.PadLeft(17, ' '));
                sb.Append(sNumDelai);
                sb.Append(sNumSeqSej.PadLeft(6, '0'));
                sb.Append(sDateEnt.PadLeft(8, ' '));
                sb.Append(sDateSor.PadLeft(8, ' '));
                sb.Append(sVariablesSTC.Substring(0, 17));
                sb.Append(string.Empty.PadLeft(3));
                sb.Append(sVariablesSTC.Substring(20, 75));
                sb.Append(string.Empty.PadLeft(29));
                sb.Append(sIah);
                // From here on the offsets are those of EcritANO minus three, because the middle
                // slice is 75 characters long instead of 78.
                sb.Append(sVariablesSTC.Substring(125, 10));
                sb.Append(sVariablesSTC.Substring(144, 1));
                sb.Append(sNumDelaiHospit.PadRight(9, ' '));
                // 154 + 11 = 165, which matches the STC length read by ANO_HOSP.ParseV009.
                sb.Append(sVariablesSTC.Substring(154, 11));

                return sb.ToString();
            }
            finally
            {
                sb = null;
            }
        }
        /// <summary>
		/// Constructeur par défaut
		/// </summary>
		public ANO()
		{
			this.sFINESSJur = string.Empty;
			this.sFINESSGeo = string.Empty;
			this.sFormatANO = string.Empty;
			this.sFormatVIDHOSP = string.Empty;
			this.sMoisAnneeEntSej = string.Empty;
			this.sCodeRetChainage = string.Empty;
			this.sCodeRetChainageCoherenceDateNaissance = string.Empty;
			this.sCodeRetChainageCoherenceSexe = string.Empty;
			this.sNumANO = string.Empty;
			this.sNumDelai = string.Empty;
			this.sNumSeqSej = string.Empty;
			this.sDateEnt = string.Empty;
			this.sDateSor = string.Empty;
			this.sVariablesSTC = string.Empty;
            // sIah defaults to eight blanks so that its column keeps its width when it is never
            // set. The other fields start empty and rely on padding, or have no width at all.
            this.sIah = string.Empty.PadLeft(8);
			this.sNumDelaiHospit = string.Empty;
            this.RgNaissance = string.Empty;
            this.RgBeneficiaire = string.Empty;
		}
    }
    /// <summary>
    /// Format 004 = 005
    /// </summary>
    public class ANO_FMT4 : ANO
    {
        /// <summary>
        /// Each subclass only hides this static value with its own; nothing shown here selects a
        /// class by it.
        /// </summary>
        public static string sFmtANODef = "002";
    }
    /// <summary>
    /// format 005 = 006
    /// </summary>
    public class ANO_FMT5 : ANO
    {
        public static string sFmtANODef = "003";
    }
    /// <summary>
    /// 
    /// </summary>
    public class ANO_V008 : ANO
    {
        public static string sFmtANODef = "004";
    }
    /// <summary>
    /// 
    /// </summary>
    public class ANO_V009 : ANO
    {
        public static string sFmtANODef = "005";
    }
    /// <summary>
    /// 
    /// </summary>
    public class ANO_V010 : ANO
    {
        public static string sFmtANODef = "006";
    }
}
