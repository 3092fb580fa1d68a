/*
 * Plain holder pairing an error code with an observation count; both properties read and write
 * their backing fields directly, with no checks, so ErrCod stays null until set.
 */
namespace Quatevia.PIVOINE.Domaine
{
    public class VARERR
    {
        private int observationCount;
        private string errCod;

        public int ObservationCount
        {
            get
            {
                return this.observationCount;
            }
            set
            {
                this.observationCount = value;
            }
        }

        public string ErrCod
        {
            get
            {
                return this.errCod;
            }
            set
            {
                this.errCod = value;
            }
        }
    }
}
