namespace Quatevia.Pmsi.PivoineOQN.Metier.Formats
{
    /// <summary>
    /// The sequence number given to a stay by the anonymisation, with the stay's first RPS.
    /// </summary>
    public class TRA
    {
        /// <summary>A number as text, one per stay.</summary>
        public string NoSequence { get; set; }

        public fmtRPS RPSCorrespondance { get; set; }
    }
}
