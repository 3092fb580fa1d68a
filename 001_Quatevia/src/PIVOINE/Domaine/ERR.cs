/*
 * Holds an integer NoBs and a string ErrCod as plain read-write properties with no checks. They
 * stay at 0 and null until set.
 */
namespace Quatevia.PIVOINE.Domaine
{
    /// <summary>
    /// 
    /// </summary>
    public class ERR
    {
        private int mintNoBs;
        private string msErrCod;

        #region Les proprietes
        /// <summary>
        /// 
        /// </summary>
        public int NoBs
        {
            get { return mintNoBs; }
            set { mintNoBs = value; }
        }
        /// <summary>
        /// 
        /// </summary>
        public string ErrCod
        {
            get { return msErrCod; }
            set { msErrCod = value; }
        }
        #endregion
    }
}
