namespace Quatevia.PIVOINE.SERVICE
{
    /// <summary>
    /// Section and key names of pivoine.ini, as the Lire methods of Utils read them.
    /// </summary>
    public class StringConstantes
    {
        public const string TRAITEMENTS = "Traitements";
        public const string TRIMESTRE = "Trimestre";
        public const string ANNEE = "Annee";
        public const string MOIS = "Mois";
        public const string MOIS_BLANC = "";
        public const string FINESS = "FINESS";
    }
}
