/*
 * Splits a set of TraAno records into two strata by their OBSTE flag and draws samples from them
 * without replacement. Each constructor fixes the share of each stratum, either from the actual
 * counts or from a given obstetric share. GetEchantillon uses those shares to size each draw and
 * fills any rounding gap from the larger stratum first. Every drawn record is removed from its
 * stratum list, so later calls on the same instance draw only from what is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quatevia.Lotas.Domaine;
using QUATEVIA.UtilsLoTas;

namespace Quatevia.Lotas.Service
{
    class StratesHAD
    {
        #region membres
        /// <summary>
        /// The strata of this instance; an empty input leaves them empty.
        /// </summary>
        private List<TraAno> _lof_Obste = new List<TraAno>();
        private List<TraAno> _lof_Autre = new List<TraAno>();
        /// <summary>
        /// Holds the same two list objects as _lof_Obste and _lof_Autre, ordered by their sizes at
        /// construction; removals show up here too, but the order is never recomputed as the sizes
        /// change.
        /// </summary>
        private List<List<TraAno>> _ord_lof = new List<List<TraAno>>();
        #endregion

        private double _part_Obste;
        private double _part_Autre;

        #region Propriétés

        /// <summary>
        /// Counts only the records not yet drawn, since GetEchantillon removes what it returns.
        /// </summary>
        public int Nb_elem
        {
            get
            {
                return _lof_Obste.Count + _lof_Autre.Count;
            }
        }
        public double Part_Obste
        {
            get
            {
                return _part_Obste;
            }
            set
            {
                _part_Obste = value;
            }
        }
        public double Part_Autre
        {
            get
            {
                return _part_Autre;
            }
            set
            {
                _part_Autre = value;
            }
        }

        #endregion

        #region Methodes perso
        /// <summary>
        /// nb_tot is the full input count, which the constructor passes only when it is above zero;
        /// OBSTE is a bool, so every record falls into exactly one stratum and the two shares add
        /// up to 1, up to rounding.
        /// </summary>
        private void set_part(int nb_tot)
        {

            Part_Obste = ((double)_lof_Obste.Count() / (double)nb_tot);
            Part_Autre = ((double)_lof_Autre.Count() / (double)nb_tot);

        }
        /// <summary>
        /// Uses the given obstetric share whatever the actual counts are; for p_obs 0.4 the shares
        /// become 0.4 and 0.6.
        /// </summary>
        private void set_part_bis(double p_obs)
        {
            Part_Obste = p_obs;
            Part_Autre = 1 - p_obs;
        }
        /// <summary>
        /// An empty input skips all setup and leaves both shares at 0 and _ord_lof empty.
        /// </summary>
        public StratesHAD(IEnumerable<TraAno> lof)
        {
            if (lof.Count() > 0)
            {
                List<List<TraAno>> lof_outils = new List<List<TraAno>>();

                _lof_Obste = lof.Where(o => o.OBSTE).ToList();
                _lof_Autre = lof.Where(o => o.OBSTE == false).ToList();

                lof_outils.Add(_lof_Obste);
                lof_outils.Add(_lof_Autre);
                // The sort is stable, so with equal counts the obstetric list stays first.
                _ord_lof = lof_outils.OrderByDescending(o => o.Count()).ToList();

                set_part(lof.Count());
            }
        }

        public StratesHAD(IEnumerable<TraAno> lof, double p_obs)
        {
            if (lof.Count() > 0)
            {
                List<List<TraAno>> lof_outils = new List<List<TraAno>>();

                _lof_Obste = lof.Where(o => o.OBSTE).ToList();
                _lof_Autre = lof.Where(o => o.OBSTE == false).ToList();

                lof_outils.Add(_lof_Obste);
                lof_outils.Add(_lof_Autre);
                _ord_lof = lof_outils.OrderByDescending(o => o.Count()).ToList();

                set_part_bis(p_obs);
            }
        }
        public List<TraAno> GetEchantillon(int TailleEchan)
        {
            List<TraAno> lofFacture = new List<TraAno>();

            // A size at or above the remaining count returns every record and empties both strata.
            if (TailleEchan >= this.Nb_elem)
            {
                lofFacture.AddRange(_lof_Obste);
                _lof_Obste.Clear();
                lofFacture.AddRange(_lof_Autre);
                _lof_Autre.Clear();
            }
            else
            {
                // With 10 obstetric and 30 other records and shares of 0.25 and 0.75, a size of 7
                // gives floor(1.75) = 1 here, floor(5.25) = 5 below, and a remainder of 1 taken
                // from the larger stratum, the 30 other records.
                int nbObste = (int)Math.Floor(TailleEchan * Part_Obste);
                if (nbObste > 0)
                {
                    lofFacture.AddRange(GetTasFor(_lof_Obste, nbObste));
                    // Resets the count to what was actually added, so any shortfall from GetTasFor
                    // is carried into reste.
                    nbObste = lofFacture.Count;
                }

                int nbAutre = (int)Math.Floor(TailleEchan * Part_Autre);
                if (nbAutre > 0)
                {
                    lofFacture.AddRange(GetTasFor(_lof_Autre, nbAutre));
                    nbAutre = lofFacture.Count - nbObste;
                }
                int reste = TailleEchan - (nbObste + nbAutre);

                if (reste > 0)
                {
                    // _ord_lof[0] is the stratum that was larger at construction; whatever it
                    // cannot supply is asked of the other one.
                    var lofReste1 = GetTasFor(_ord_lof[0], reste);
                    lofFacture.AddRange(lofReste1);
                    reste -= lofReste1.Count;

                    if (reste > 0)
                    {
                        var lofReste2 = GetTasFor(_ord_lof[1], reste);
                        lofFacture.AddRange(lofReste2);
                    }
                }
            }

            return lofFacture;
        }

        /// <summary>
        /// Maps the positions from UtilsLoTas.TAS onto records and only then removes them from lof,
        /// so the positions still refer to the unshifted list.
        /// </summary>
        private List<TraAno> GetTasFor(List<TraAno> lof, int taille_echan)
        {
            List<TraAno> lof_retour = new List<TraAno>();

            List<int> ligne_tas = UtilsLoTas.TAS(taille_echan, lof.Count).ToList();

            lof_retour.AddRange(ligne_tas.Select(i => lof[i]));
            foreach (var item in lof_retour)
            {
                lof.Remove(item);
            }
            return lof_retour;
        }
        #endregion
        public override string ToString()
        {
            return string.Format("Obstetrique = {0} - Autre = {1}", Part_Obste, Part_Autre);
        }
    }

}
