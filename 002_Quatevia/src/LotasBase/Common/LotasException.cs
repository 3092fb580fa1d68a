using System;

namespace Quatevia.LotasBase.Common
{
    /// <summary>
    /// An error of LoTas. Callers build it without throwing it to record the error, so the
    /// constructor writes it to the trace.
    /// </summary>
    public class LotasException : Exception
    {
        public string Methode { get; private set; }

        public LotasException(string message, string stackTrace, Exception inner, string method)
            : base(message, inner)
        {
            Methode = method;
            LogManager.trace("Erreur dans " + method + " : " + message + Environment.NewLine + stackTrace);
        }
    }
}
