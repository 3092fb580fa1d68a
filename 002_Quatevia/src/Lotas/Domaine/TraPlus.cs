namespace Quatevia.Lotas.Domaine
{
    /// <summary>
    /// A stay of the .tra file with the lowest and highest sequence / sub-sequence it holds.
    /// </summary>
    public class TraPlus
    {
        public string NoSejour { get; set; }
        public string NoSejourAdministratif { get; set; }
        public int SequenceSoussequenceMin { get; set; }
        public int SequenceSoussequenceMax { get; set; }
    }
}
