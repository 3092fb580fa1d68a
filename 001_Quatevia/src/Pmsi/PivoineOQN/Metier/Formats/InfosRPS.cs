namespace Quatevia.Pmsi.PivoineOQN.Metier.Formats
{
    /// <summary>
    /// A stay of the RPS joined to its patient of the ANO-HOSP file.
    /// </summary>
    public class InfosRPS
    {
        public string NumSejour { get; set; }
        public string Ipp { get; set; }
        public string NumAno { get; set; }
    }
}
