/*
 * For each RAA not flagged ErreurRAA, writes one fixed-order line to ficR3A, replacing that file.
 * The IPP is replaced by CryptIPP's value, the birth date by the age at the act date, and the
 * postal code by CodeGeo's code. The act date is reduced to its month and year.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Quatevia.Pmsi.PivoineOQN.Metier.Formats;
using Quatevia.PIVOINE.SERVICE;

namespace Quatevia.Pmsi.PivoineOQN.Metier
{
    /// <summary>
    /// Writes the anonymised RAA (R3A) of the RAA without blocking error. The layout of the R3A
    /// line is in the README.
    /// </summary>
    public class AnonymisationRAA
    {
        public static void Anonymiser()
        {
            CryptIPP crypt = new CryptIPP();
            CodeGeo codeGeo = new CodeGeo();
            int nbRAA = 0;
            using (StreamWriter sw = new StreamWriter(FicAppli.Export.ficR3A, false, Encoding.Default))
            {
                foreach (fmtRAA raa in Moteur.ColListRAA.Where(r => !r.ErreurRAA))
                {
                    // The act date is read once and serves both the age and the MMyyyy field.
                    DateTime acte = fmtRPS.LireDate(raa.DatActe);
                    StringBuilder sb = new StringBuilder();
                    sb.Append(raa.FinessGeo).Append(raa.FinessJur).Append(raa.NumFormat);
                    sb.Append(crypt.GetIPPCrypt(raa.Ipp.Trim()));
                    sb.Append(Anonymes.Age(raa.DatNaiss, acte));
                    sb.Append(raa.Sexe);
                    sb.Append(codeGeo.CodePost2CodeGeo(raa.CodePostal, FicAppli.Ref.ficCodeGeo));
                    sb.Append(raa.UM).Append(raa.Secteur).Append(raa.FormeActivite).Append(raa.NatureActe);
                    sb.Append(acte.ToString("MMyyyy"));
                    sb.Append(raa.LieuActe).Append(raa.CategorieIntervenant).Append(raa.NbIntervenants).Append(raa.NbActes);
                    // The act entries are appended at the end in list order.
                    raa.Actes.ForEach(a => sb.Append(a));
                    sw.WriteLine(sb.ToString());
                    nbRAA++;
                }
            }
            // The count of lines written is what Traiter's summary reports as RAA exported.
            Moteur.EntierNbRAA = nbRAA;
        }
    }
}
