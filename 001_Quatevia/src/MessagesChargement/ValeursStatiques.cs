namespace Quatevia.MessagesChargement
{
    /// <summary>
    /// Messages of the file loading steps.
    /// </summary>
    public static class ValeursStatiques
    {
        public const string ERREUR_CONVERT_FICHIER = "Le fichier n'a pas pu être converti au format ANSI : vérifiez qu'il existe et qu'il est lisible.";
    }
}
