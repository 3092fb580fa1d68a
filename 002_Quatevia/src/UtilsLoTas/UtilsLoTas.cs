using System;
using System.Collections.Generic;
using System.Globalization;

namespace QUATEVIA.UtilsLoTas
{
    /// <summary>
    /// Shared helpers of LoTas: the date format of its literals and the random draw of the samples.
    /// </summary>
    public static class UtilsLoTas
    {
        public const string DATE_FORMAT = "dd/MM/yyyy";

        public static readonly IFormatProvider DATE_PROVIDER = CultureInfo.InvariantCulture;

        private static readonly Random _aleatoire = new Random();

        /// <summary>
        /// Draws without replacement min(n, count) distinct indexes in [0, count), in draw order.
        /// TAS(count, count) gives a random reordering of a whole list.
        /// </summary>
        public static IEnumerable<int> TAS(int n, int count)
        {
            int[] indexes = new int[count];
            for (int i = 0; i < count; i++)
                indexes[i] = i;

            int taille = Math.Max(0, Math.Min(n, count));
            List<int> tirage = new List<int>(taille);
            lock (_aleatoire)
            {
                for (int i = 0; i < taille; i++)
                {
                    int j = _aleatoire.Next(i, count);
                    int tmp = indexes[i];
                    indexes[i] = indexes[j];
                    indexes[j] = tmp;
                    tirage.Add(indexes[i]);
                }
            }
            return tirage;
        }
    }
}
