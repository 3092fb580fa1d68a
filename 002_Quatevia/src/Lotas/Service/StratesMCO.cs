/*
 * Splits a set of Rsa225 stays into three strata by their ActiviteMco value ("M", "C" or "O") and
 * draws a stratified sample from them. The constructor fills the strata, records each stratum's
 * share of the input and keeps the strata ordered by decreasing size. GetEchantillon takes from
 * each stratum a count proportional to its share, then fills the rounding remainder starting with
 * the largest stratum. Each draw goes through GetTasFor, which removes the picked stays from their
 * stratum, so stays returned by one call are no longer there for later calls on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quatevia.Lotas.Domaine;
using QUATEVIA.UtilsLoTas;

namespace Quatevia.Lotas.Service
{
    class StratesMCO
    {
        /// <summary>
        /// Counts the stays still left in the strata, so it shrinks as draws remove them.
        /// </summary>
        public int Nb_elem
        {
            get { return _lof_M.Count + _lof_C.Count + _lof_O.Count; }
        }

        private double _part_M;
        public double Part_M
        {
            get { return _part_M; }
            set { _part_M = value; }
        }
        private double _part_C;
        public double Part_C
        {
            get { return _part_C; }
            set { _part_C = value; }
        }
        private double _part_O;
        public double Part_O
        {
            get { return _part_O; }
            set { _part_O = value; }
        }
        /// <summary>
        /// Shares are computed once, at construction, and later draws leave them unchanged. Stays
        /// whose ActiviteMco is none of the three letters count in nb_tot but fall in no stratum,
        /// so the shares can sum to less than 1. Example: 10 stays with 5 M, 3 C and 2 O give 0.5,
        /// 0.3 and 0.2.
        /// </summary>
        private void set_part(int nb_tot)
        {
            this.Part_M = (double)_lof_M.Count() / (double)nb_tot;
            this.Part_C = (double)_lof_C.Count() / (double)nb_tot;
            this.Part_O = (double)_lof_O.Count() / (double)nb_tot;
        }

        //
        // Liste des dossiers de la strate pour chaque type d'activité ( Medecine, Chirurgie, Obstétrique
        //
        private List<Rsa225> _lof_M = new List<Rsa225>();
        private List<Rsa225> _lof_C = new List<Rsa225>();
        private List<Rsa225> _lof_O = new List<Rsa225>();

        //
        // Liste des dossiers pour chaque type d'activité ordonnée de la plus grande à la plus petite
        //
        private List<List<Rsa225>> _ord_lof = new List<List<Rsa225>>();

        /// <summary>
        /// With an empty input the three lists and _ord_lof stay empty and every share stays 0.
        /// _ord_lof holds the same list objects as _lof_M, _lof_C and _lof_O, so a removal through
        /// one is seen through the other.
        /// </summary>
        public StratesMCO(IEnumerable<Rsa225> lof)
        {
            if (lof.Count() > 0)
            {
                List<List<Rsa225>> ljlof = new List<List<Rsa225>>();
                _lof_M = lof.Where(o => o.ActiviteMco == "M").ToList();
                _lof_C = lof.Where(o => o.ActiviteMco == "C").ToList();
                _lof_O = lof.Where(o => o.ActiviteMco == "O").ToList();
                ljlof.Add(_lof_M);
                ljlof.Add(_lof_C);
                ljlof.Add(_lof_O);
                // liste ordonnée par ordre décroissant de la taille de chaque strate qui est liste de dossier Rsa
                _ord_lof = ljlof.OrderByDescending(o => o.Count()).ToList(); ;

                set_part(lof.Count());
            }
        }

        /// <summary>
        /// Worked example with shares 0.5, 0.3 and 0.2 over 10 stays and TailleEchan 4: nb_m =
        /// floor(2.0) = 2, nb_c = floor(1.2) = 1, nb_o = floor(0.8) = 0, so nb_r = 1 and that stay
        /// comes from the M stratum, the largest at construction.
        /// </summary>
        public List<Rsa225> GetEchantillon(int TailleEchan)
        {
            List<Rsa225> echantillon = new List<Rsa225>();
            // When the request covers everything that is left, the whole content is returned and
            // every stratum is emptied.
            if (TailleEchan >= Nb_elem)
            {
                echantillon.AddRange(_lof_M); _lof_M.Clear();
                echantillon.AddRange(_lof_C); _lof_C.Clear();
                echantillon.AddRange(_lof_O); _lof_O.Clear();
            }
            else
            {
                int nb_m = (int)Math.Floor(TailleEchan * this.Part_M);
                if (nb_m > 0) { echantillon.AddRange(GetTasFor(_lof_M, nb_m)); }
                int nb_c = (int)Math.Floor(TailleEchan * this.Part_C);
                if (nb_c > 0) { echantillon.AddRange(GetTasFor(_lof_C, nb_c)); }
                int nb_o = (int)Math.Floor(TailleEchan * this.Part_O);
                if (nb_o > 0) { echantillon.AddRange(GetTasFor(_lof_O, nb_o)); }

                // Flooring loses up to one stay per stratum. The remainder is taken in the size
                // order fixed at construction, and only the count each call actually returned is
                // subtracted, so a stratum that yields fewer stays passes the rest to the next
                // one.
                int nb_r = TailleEchan - (nb_m + nb_c + nb_o);
                if (nb_r > 0)
                {
                    List<Rsa225> la = GetTasFor(_ord_lof[0], nb_r);
                    echantillon.AddRange(la);
                    nb_r -= la.Count;
                    if (nb_r > 0)
                    {
                        List<Rsa225> lb = GetTasFor(_ord_lof[1], nb_r);
                        echantillon.AddRange(lb);
                        nb_r -= lb.Count;
                        if (nb_r > 0)
                        {
                            echantillon.AddRange(GetTasFor(_ord_lof[2], nb_r));
                        }
                    }
                }
            }
            return echantillon;
        }
        /// <summary>
        /// UtilsLoTas.TAS receives the wanted count and the stratum size, and its results are used
        /// as indexes into lof. The picked stays are then removed from lof, which is the caller's
        /// stratum list.
        /// </summary>
        private List<Rsa225> GetTasFor(List<Rsa225> lof, int taille_echan)
        {
            List<Rsa225> ltas = new List<Rsa225>();
            List<int> lnof_tas = UtilsLoTas.TAS(taille_echan, lof.Count).ToList();
            // When as many indexes come back as the stratum holds, the whole stratum is taken and
            // emptied, so that a later draw cannot pick its stays again.
            if (lnof_tas.Count == lof.Count)
            {
                ltas.AddRange(lof);
                lof.Clear();
            }
            else
            {
                // Every index is resolved before any removal, so the removals cannot shift the
                // positions still being read.
                ltas.AddRange(lnof_tas.Select(i => lof[i]).ToList());
                foreach (Rsa225 o in ltas)
                {
                    lof.Remove(o);
                }
            }
            return ltas;
        }

        /// <summary>
        /// Shows the shares fixed at construction, not the current stratum sizes.
        /// </summary>
        public override string ToString()
        {
            return string.Format("M = {0} - C = {1} - O = {2}", this.Part_M, this.Part_C, this.Part_O);
        }
    }
}
