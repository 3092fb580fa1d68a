/*
 * Stamps sampled TraAno records before they are handed back: each one gets the next value of the
 * shared NTas counter, and a TypeTas of "p" when bEchantillonprinc is true and "r" otherwise. NTas
 * is never reset between calls, so successive lists are numbered in one running sequence.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Quatevia.Lotas.Domaine;
using QUATEVIA.UtilsLoTas;
using System.Collections.Generic;
using Quatevia.LotasBase.Common;

namespace Quatevia.Lotas.Service
{
    public class ThemeService
    {
        public string TypeListe { get; set; }
        public DateTime DateDebut { get; set; }
        public DateTime DateFin { get; set; }

        public int NTas { get; set; }

        public int Totaldossier { get; set; }

        public int Totaldossierelligible { get; set; }

        protected List<TraAno> listEchantillonReserve = new List<TraAno>();
        protected List<TraAno> listEchantillonPrincipale = new List<TraAno>();

        /// <summary>
        /// TypeListe has to be set first, because RecupererInfoComplementaire reads it for each
        /// record.
        /// </summary>
        protected void RecupererInfosEchantillon(int nombreEchantillon, List<TraAno> listEchantillon, ref List<TraAno> listEchantillonRetour, Boolean bEchantillonprinc)
        {
            try
            {
                if (bEchantillonprinc) TypeListe = "p"; else TypeListe = "r";

                TraAno RSSAleatoire;
                foreach (TraAno eltList in listEchantillon)
                {
                    // A foreach variable cannot be passed by ref, which is why it is copied into a
                    // local first.
                    RSSAleatoire = eltList;
                    NTas = NTas + 1;
                    RSSAleatoire.NTas = NTas;
                    RecupererInfoComplementaire(ref RSSAleatoire);
                    listEchantillonRetour.Add(RSSAleatoire);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
        private void RecupererInfoComplementaire(ref TraAno RSSAleatoire) 
        {
            try
            {    
                RSSAleatoire.TypeTas = this.TypeListe;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
