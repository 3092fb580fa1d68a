using System;
using System.IO;
using System.Linq;
using System.Text;
using Quatevia.Pmsi.PivoineOQN.Metier.Formats;
using Quatevia.PIVOINE.SERVICE;

namespace Quatevia.Pmsi.PivoineOQN.Metier
{
    /// <summary>
    /// Writes the anonymised RPS (RPSA) of the RPS without blocking error, and numbers their
    /// stays. The layout of the RPSA line is in the README.
    /// </summary>
    public class AnonymisationRPS
    {
        public static void Anonymiser()
        {
            CryptIPP crypt = new CryptIPP();
            CodeGeo codeGeo = new CodeGeo();
            Moteur.ColListTRA.Clear();
            int nbRPS = 0;
            using (StreamWriter sw = new StreamWriter(FicAppli.Export.ficRPSA, false, Encoding.Default))
            {
                foreach (fmtRPS rps in Moteur.ColListRPS.Where(r => !r.ErreurRPS))
                {
                    TRA tra = Moteur.ColListTRA.Find(t => t.RPSCorrespondance.NoSej.Trim() == rps.NoSej.Trim());
                    if (tra == null)
                    {
                        tra = new TRA { NoSequence = (Moteur.ColListTRA.Count + 1).ToString(), RPSCorrespondance = rps };
                        Moteur.ColListTRA.Add(tra);
                    }
                    DateTime debut = fmtRPS.LireDate(rps.DatDebSeq), fin = fmtRPS.LireDate(rps.DatFinSeq);
                    StringBuilder sb = new StringBuilder();
                    sb.Append(rps.FinessGeo).Append(rps.FinessJur).Append(rps.NumFormat);
                    sb.Append(crypt.GetIPPCrypt(rps.Ipp.Trim()));
                    sb.Append(Anonymes.Age(rps.DatNaiss, rps.dtEntSej));
                    sb.Append(rps.Sexe);
                    sb.Append(codeGeo.CodePost2CodeGeo(rps.CodePostal, FicAppli.Ref.ficCodeGeo));
                    sb.Append(rps.FormeActivite);
                    sb.Append(rps.dtEntSej.ToString("MMyyyy"));
                    sb.Append(rps.ModeEntree).Append(rps.ModeSortie).Append(rps.ModeLegal);
                    sb.Append(tra.NoSequence.PadLeft(6, '0'));
                    sb.Append(rps.UM).Append(rps.Secteur).Append(rps.IndSequence).Append(rps.AccompagnementTherapeutique);
                    sb.Append(rps.NbJourPresence).Append(rps.NbDemiJournee).Append(rps.NbJourIsolement).Append(rps.Dependance);
                    sb.Append(((int)(debut - rps.dtEntSej).TotalDays).ToString().PadLeft(4, '0'));
                    sb.Append(((int)(fin - debut).TotalDays).ToString().PadLeft(4, '0'));
                    sb.Append(rps.DP).Append(rps.NbDiag);
                    sb.Append(debut.ToString("MMyyyy")).Append(fin.ToString("MMyyyy"));
                    rps.Das.ForEach(d => sb.Append(d));
                    sw.WriteLine(sb.ToString());
                    nbRPS++;
                }
            }
            Moteur.EntierNbRPS = nbRPS;
            Moteur.EntierNbSejours = Moteur.ColListTRA.Count;
        }
    }

    /// <summary>
    /// What the anonymised lines carry in place of the birth date.
    /// </summary>
    internal static class Anonymes
    {
        /// <summary>
        /// The age in whole years at the reference date, on 3 digits; "999" when the birth date
        /// cannot be read. A birth date known by its year only counts from that year.
        /// </summary>
        public static string Age(string datNaiss, DateTime dateRef)
        {
            DateTime naissance = fmtRPS.LireDate(datNaiss.Trim().Length == 4 ? "0101" + datNaiss.Trim() : datNaiss);
            if (naissance == default(DateTime) || dateRef < naissance)
                return "999";
            int age = dateRef.Year - naissance.Year;
            if (dateRef.Month < naissance.Month || (dateRef.Month == naissance.Month && dateRef.Day < naissance.Day))
                age--;
            return age.ToString().PadLeft(3, '0');
        }
    }
}
