using System;

namespace Quatevia.PIVOINE.COMMON
{
    /// <summary>
    /// An error of a processing step of PIVOINE, with the name of the step it comes from. The
    /// error is written to the processing trace when it is built.
    /// </summary>
    public class PivoineException : Exception
    {
        public string Origine { get; private set; }

        public PivoineException(string message, Exception inner, string origine)
            : base(message, inner)
        {
            Origine = origine;
            PivoineManager.trace("Erreur [" + origine + "] " + message);
        }
    }
}
