/*
 * Holds one field of a record layout: its width (Taille), its name (Nom) and whether it is
 * optional. All three are plain read-write properties, set by the single constructor.
 */
namespace Quatevia.Pmsi.Pivoine.DGF.Metier.Formats
{
    public class Fmt
    {
        private int taille;
        private string nom;
        /// <summary>
        /// The false initializer never survives construction, because the only constructor assigns
        /// Optionnel.
        /// </summary>
        private bool optionnel = false;

        public Fmt(int taille, string nom, bool optionnel)
        {
            this.Taille = taille;
            this.Nom = nom;
            this.Optionnel = optionnel;
        }

        public bool Optionnel
        {
            get
            {
                return this.optionnel;
            }
            set
            {
                this.optionnel = value;
            }
        }

        public int Taille
        {
            get
            {
                return this.taille;
            }
            set
            {
                this.taille = value;
            }
        }

        public string Nom
        {
            get
            {
                return this.nom;
            }
            set
            {
                this.nom = value;
            }
        }
    }
}
