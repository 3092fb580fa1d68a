/*
 * Writes the two outputs of a processing run: a semicolon-separated CSV log that gathers four
 * lists of error records, and an HTML report of counts. Callers set the file paths, the date and
 * time strings and the four error lists before calling. Each list getter throws while its list is
 * unassigned, so EcritFichierCsv fails unless all four have been set, even to null, which the
 * setters turn into an empty list. EcritRapport takes its counts from static members of Moteur and
 * MoteurPublic, not from the lists held here, and writes a section for an input file only when
 * that file's path is not blank.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Quatevia.Pmsi.Pivoine.DGF.Metier;
using Quatevia.Pmsi.Pivoine.DGF.Metier.Formats;
using Quatevia.Pmsi.PivoineOQN.Metier;
using Quatevia.Pmsi.PivoineOQN.Metier.Formats;

namespace Quatevia.PIVOINE
{
	public class NewExport2013_DAF
	{
		/// <summary>
		/// Stays null until lstRPS is assigned, which is what makes the getter throw.
		/// </summary>
		private List<ERRRPS> errRps;
		
		private List<ERRRAA> errRaa;
		
		private List<ErrANO_HOSP> errAnoHosp;
		
		private List<ErrHOSP_PMSI> errHospPmsi;
		
		/// <summary>
		/// Target of EcritFichierCsv; any existing file at this path is overwritten.
		/// </summary>
		public string sFicLogErr;
		
		/// <summary>
		/// Target of EcritRapport; any existing file at this path is overwritten.
		/// </summary>
		public string sFicRapport;
		
		/// <summary>
		/// Header row with 15 column names; the data rows come from each error record's ToString.
		/// </summary>
		private string enteteCsv;
		
		/// <summary>
		/// Shown in the report and used to decide whether the RPS sections are written; an empty or
		/// whitespace-only value counts as no file.
		/// </summary>
		public string sFicRpsEnt;
		
		public string sFicRaaEnt;
		
		public string sFicAnoHospEnt;
		
		public string sFicHospPmsiEnt;
		
		/// <summary>
		/// Printed into the report exactly as given; nothing here formats or checks it.
		/// </summary>
		public string DateTt;
		
		public string HeureDebut;
		
		public string HeureFin;
		
		public string Periode;
		
		public string Annee;
		
		/// <summary>
		/// Assigning null stores an empty list, so a category with no errors can be set to null and
		/// still pass the getter check.
		/// </summary>
		public List<ERRRPS> lstRPS
		{
			get {
				if(errRps == null)
				{
					throw new Exception("Liste erreur RPS non attribuée");
				}
				return errRps;
			}
			set {
				if(value != null)
				{
					errRps = value;
				}
				else
				{
					errRps = new List<ERRRPS>();
				}
			}
		}
		
		/// <summary>
		/// Works the same way as lstRPS, for RAA errors.
		/// </summary>
		public List<ERRRAA> lstRAA
		{
			get {
				if(errRaa == null)
				{
					throw new Exception("Liste erreur RAA non attribuée");
				}
				return errRaa;
			}
			set {
				if(value != null)
				{
					errRaa = value;
				}
				else
				{
					errRaa = new List<ERRRAA>();
				}
			}
		}
		
		/// <summary>
		/// Works the same way as lstRPS, for ANO-HOSP errors.
		/// </summary>
		public List<ErrANO_HOSP> LstAH
		{
			get {
				if(errAnoHosp == null)
				{
					throw new Exception("Liste erreur ANO-HSOP non attribuée");
				}
				return errAnoHosp;
			}
			set {
				if(value != null)
				{
					errAnoHosp = value;
				}
				else
				{
					errAnoHosp = new List<ErrANO_HOSP>();
				}
			}
		}
		
		/// <summary>
		/// Works the same way as lstRPS, for HOSP-PMSI errors.
		/// </summary>
		public List<ErrHOSP_PMSI> LstHP
		{
			get {
				if(errHospPmsi == null)
				{
					throw new Exception("Liste erreur HOSP-PMSI non attribuée");
				}
				return errHospPmsi;
			}
			set {
				if(value != null)
				{
					errHospPmsi = value;
				}
				else
				{
					errHospPmsi = new List<ErrHOSP_PMSI>();
				}
			}
		}
		
		/// <summary>
		/// Every string starts empty rather than null, so the Trim calls in EcritRapport succeed;
		/// with no input paths set, the report has no file sections.
		/// </summary>
		public NewExport2013_DAF()
		{
			sFicLogErr = string.Empty;
			sFicRapport = string.Empty;
			enteteCsv = string.Empty;
			sFicRpsEnt = string.Empty;
			sFicRaaEnt = string.Empty;
			sFicAnoHospEnt = string.Empty;
			sFicHospPmsiEnt = string.Empty;
			DateTt = string.Empty;
			HeureDebut = string.Empty;
			HeureFin = string.Empty;
			Periode = string.Empty;
			Annee = string.Empty;
			enteteCsv = "Categorie;Type Fichier;Code erreur;Libelle;Type erreur; Valeur erronee;No ligne;UM;IPP;Date Naissance;Sexe;Id1;Id2;Id3;Id4";
		}
		
		/// <summary>
		/// Writes the header, then one line per record, in the order RPS, RAA, ANO-HOSP, HOSP-PMSI;
		/// the file is created or truncated using the platform's default encoding.
		/// </summary>
		public void EcritFichierCsv()
		{
			StreamWriter streamWriter = null;
			try
			{
				streamWriter = new StreamWriter(sFicLogErr, false, Encoding.Default);
				streamWriter.WriteLine(enteteCsv);
				// If a list was never assigned, its getter throws here; the catch below wraps that
				// exception, and the lines already written stay in the file.
				foreach(ERRRPS erreurRps in lstRPS)
				{
					streamWriter.WriteLine(erreurRps.ToString());
				}
				foreach(ERRRAA erreurRaa in lstRAA)
				{
					streamWriter.WriteLine(erreurRaa.ToString());
				}
				foreach(ErrANO_HOSP erreurAnoHosp in LstAH)
				{
					streamWriter.WriteLine(erreurAnoHosp.ToString());
				}
				foreach(ErrHOSP_PMSI erreurHospPmsi in LstHP)
				{
					streamWriter.WriteLine(erreurHospPmsi.ToString());
				}
			}
			catch(Exception ex)
			{
				// The original exception is passed on as the inner one, with its type and stack
				// trace.
				throw new Exception("FichierCSV" + Environment.NewLine + ex.Message, ex);
			}
			finally
			{
				// The writer is null when the constructor itself failed; otherwise closing it
				// here, on success or on error, flushes what was written.
				if(streamWriter != null)
				{
					streamWriter.Close();
				}
				streamWriter = null;
			}
		}
		
		/// <summary>
		/// Writes the header block, the list of input files, then one statistics block per input
		/// file whose path is not blank, in the order RPS, RAA, ANO-HOSP, HOSP-PMSI.
		/// </summary>
		public void EcritRapport()
		{
			StreamWriter streamWriter = null;
			try
			{
				streamWriter = new StreamWriter(sFicRapport, false, Encoding.Default);
				streamWriter.WriteLine("<HTML>");
				streamWriter.WriteLine("<BODY>");
				streamWriter.WriteLine("------------------------------------------------");
				// The version shown is that of the running Windows Forms application.
				streamWriter.WriteLine(this.Titre2("RAPPORT DE TRAITEMENT PIVOINE " + System.Windows.Forms.Application.ProductVersion));
				streamWriter.WriteLine(this.Titre3("Traitement effectué le " + DateTt));
				streamWriter.WriteLine(this.Titre4("Début  : " + HeureDebut));
				streamWriter.WriteLine(this.Titre4("Fin    : " + HeureFin));
				streamWriter.WriteLine(this.Titre3("Période traitée: " + Periode + " " + Annee));
				streamWriter.WriteLine("</br>");
				streamWriter.WriteLine(this.Titre3("Fichiers d'entrée utilisés:"));
				streamWriter.WriteLine(this.DebutListe());
				if(sFicRpsEnt.Trim() != string.Empty)
				{
					streamWriter.WriteLine(this.ElementListe("Fichier RPS : " + sFicRpsEnt));
				}
				if(sFicRaaEnt.Trim() != string.Empty)
				{
					streamWriter.WriteLine(this.ElementListe("Fichier RAA : " + sFicRaaEnt));
				}
				if(sFicAnoHospEnt.Trim() != string.Empty)
				{
					streamWriter.WriteLine(this.ElementListe("Fichier ANO-HOSP : " + sFicAnoHospEnt));
				}
				if(sFicHospPmsiEnt.Trim() != string.Empty)
				{
					streamWriter.WriteLine(this.ElementListe("Fichier HOSP-PMSI : " + sFicHospPmsiEnt));
				}
				streamWriter.WriteLine(this.FinListe());
				streamWriter.WriteLine("</br>");
				streamWriter.WriteLine("------------------------------------------------");
				streamWriter.WriteLine("</br>");
				if(sFicRpsEnt.Trim() != string.Empty)
				{
					streamWriter.WriteLine(this.Titre3("FICHIER RPS"));
					streamWriter.WriteLine(this.DebutListe());
					// The count read includes blank lines, while ColListRPS.Count counts processed
					// records, so the two can differ.
					streamWriter.WriteLine(this.ElementListe("Nombre de RPS lus (dont lignes vides):    " + Moteur.EntierNbRPSLus));
					streamWriter.WriteLine(this.ElementListe("Nombre de RPS traités :                   " + Moteur.ColListRPS.Count));
					streamWriter.WriteLine(this.ElementListe("Nombre de séjours traités :               " + Moteur.EntierNbSejoursLus));
					streamWriter.WriteLine(this.ElementListe("Nombre de IPP traités :                   " + Moteur.EntierNbIPPLus));
					streamWriter.WriteLine(this.FinListe());
					streamWriter.WriteLine(this.DebutListe());
					streamWriter.WriteLine(this.ElementListe("Nombre de RPSA exportés :     " + Moteur.EntierNbRPS));
					streamWriter.WriteLine(this.ElementListe("Nombre de séjours exportés :  " + Moteur.EntierNbSejours));
					streamWriter.WriteLine(this.FinListe());
					streamWriter.WriteLine(this.Souligne(this.Titre4("Erreurs pendant le traitement")));
					streamWriter.WriteLine(this.DebutListe());
					// The first number counts error entries with TypeErreur "Bloquant"; the
					// second, the number of RPS affected, comes from a separate counter in
					// MoteurPublic.
					streamWriter.WriteLine(this.ElementListe(string.Format("Nombre d'erreurs bloquantes :       {0} ( {1} RPS impacté(s))", Moteur.ColListErrRPS.FindAll((ERRRPS o) => o.TypeErreur == "Bloquant").Count, MoteurPublic.NbErrRpsBlq)));
					// For RPS, "Non Chainé" entries are counted with the non-blocking errors.
					streamWriter.WriteLine(this.ElementListe(string.Format("Nombre d'erreurs non bloquantes :   {0} ( {1} RPS impacté(s))", Moteur.ColListErrRPS.FindAll((ERRRPS o) => o.TypeErreur == "Non Bloquant" || o.TypeErreur == "Non Chainé").Count, MoteurPublic.NbErrRpsNonBlq)));
					streamWriter.WriteLine(this.FinListe());
				}
				if(sFicRaaEnt.Trim() != string.Empty)
				{
					streamWriter.WriteLine(this.Titre3("FICHIER RAA"));
					streamWriter.WriteLine(this.DebutListe());
					streamWriter.WriteLine(this.ElementListe("Nombre de RAA lus (dont lignes vides):   " + Moteur.EntierNbRAALus));
					streamWriter.WriteLine(this.ElementListe("Nombre de RAA traités :                  " + Moteur.ColListRAA.Count));
					streamWriter.WriteLine(this.ElementListe("Nombre de IPP traités :                  " + Moteur.EntierNbIPPRAALus));
					streamWriter.WriteLine(this.FinListe());
					streamWriter.WriteLine(this.DebutListe());
					streamWriter.WriteLine(this.ElementListe("Nombre de R3A exportés :     " + Moteur.EntierNbRAA));
					streamWriter.WriteLine(this.FinListe());
					streamWriter.WriteLine(this.Souligne(this.Titre4("Erreurs pendant le traitement")));
					streamWriter.WriteLine(this.DebutListe());
					streamWriter.WriteLine(this.ElementListe(string.Format("Nombre d'erreurs bloquantes :       {0} ( {1} RAA impacté(s))", Moteur.ColListErrRAA.FindAll((ERRRAA o) => o.TypeErreur == "Bloquant").Count, MoteurPublic.NbErrRaaBlq)));
					// Unlike the RPS line, only "Non Bloquant" is matched here.
					streamWriter.WriteLine(this.ElementListe(string.Format("Nombre d'erreurs non bloquantes :   {0} ( {1} RAA impacté(s))", Moteur.ColListErrRAA.FindAll((ERRRAA o) => o.TypeErreur == "Non Bloquant").Count, MoteurPublic.NbErrRaaNonBlq)));
					streamWriter.WriteLine(this.FinListe());
				}
				if(sFicAnoHospEnt.Trim() != string.Empty)
				{
					streamWriter.WriteLine(this.Titre3("FICHIER ANO-HOSP"));
					streamWriter.WriteLine(this.DebutListe());
					streamWriter.WriteLine(this.ElementListe("Nombre de ANO-HOSP lus (dont lignes vides) :       " + MoteurPublic.EntierNbAnoHospLus));
					// ANO-HOSP figures come from MoteurPublic rather than Moteur.
					streamWriter.WriteLine(this.ElementListe("Nombre de ANO-HOSP traités :                       " + MoteurPublic.LstAHCurr.Count));
					streamWriter.WriteLine(this.ElementListe("Nombre de patients traités :                       " + MoteurPublic.EntierNbPatientsTt));
					streamWriter.WriteLine(this.FinListe());
					streamWriter.WriteLine(this.DebutListe());
					streamWriter.WriteLine(this.ElementListe("Nombre de ANO exportés :                   " + MoteurPublic.EntierNbAnoExp));
					streamWriter.WriteLine(this.ElementListe(string.Format("Nombre de patients chaînés exportés :      {0} (dont {1} générés sans erreurs)", MoteurPublic.EntierNbNumAnoDistinctssXX, MoteurPublic.EntierNbPatientsTt_TsCROK)));
					// The percentage is chained stays divided by Moteur.EntierNbSejours, the stays
					// exported from RPS, times 100, with one decimal: 45 out of 60 gives "75.0".
					// The division is done on doubles, so zero stays produces a non-numeric text
					// instead of an exception.
					streamWriter.WriteLine(this.ElementListe(string.Format("Nombre de séjours chaînés exportés:        {0} (dont {1} avec patients générés sans erreurs) ({2}%)", MoteurPublic.EntierAnoChaines, MoteurPublic.EntierNbSejAvPatientsTt_TsCROK, (Convert.ToDouble(MoteurPublic.EntierAnoChaines) / Convert.ToDouble(Moteur.EntierNbSejours) * 100.0).ToString("F1"))));
					streamWriter.WriteLine(this.FinListe());
					streamWriter.WriteLine(this.Souligne(this.Titre4("Erreurs pendant le traitement")));
					streamWriter.WriteLine(this.DebutListe());
					// The matching is exact and case-sensitive; any other TypeErreur value falls
					// into neither count.
					streamWriter.WriteLine(this.ElementListe("Nombre d'erreurs bloquantes:               " + MoteurPublic.LstErrAHCurr.FindAll((ErrANO_HOSP o) => o.TypeErreur == "Bloquant").Count));
					streamWriter.WriteLine(this.ElementListe("Nombre d'erreurs non bloquantes :          " + MoteurPublic.LstErrAHCurr.FindAll((ErrANO_HOSP o) => o.TypeErreur == "Non Bloquant" || o.TypeErreur == "Non Chainé").Count));
					streamWriter.WriteLine(this.FinListe());
				}
				if(sFicHospPmsiEnt.Trim() != string.Empty)
				{
					streamWriter.WriteLine(this.Titre3("FICHIER HOSP-PMSI"));
					streamWriter.WriteLine(this.DebutListe());
					streamWriter.WriteLine(this.ElementListe("Nombre de HOSP-PMSI lus (dont lignes vides) :         " + MoteurPublic.EntierNbHospPmsiLus));
					streamWriter.WriteLine(this.ElementListe("Nombre de HOSP-PMSI traités :                         " + MoteurPublic.EntierNbHospPmsiTt));
					streamWriter.WriteLine(this.FinListe());
					streamWriter.WriteLine(this.Souligne(this.Titre4("Erreurs pendant le traitement")));
					streamWriter.WriteLine(this.DebutListe());
					streamWriter.WriteLine(this.ElementListe("Nombre d'erreurs bloquantes:                 " + MoteurPublic.LstErrHPCurr.FindAll((ErrHOSP_PMSI o) => o.TypeErreur == "Bloquant").Count));
					streamWriter.WriteLine(this.ElementListe("Nombre d'erreurs non bloquantes :            " + MoteurPublic.LstErrHPCurr.FindAll((ErrHOSP_PMSI o) => o.TypeErreur == "Non Bloquant" || o.TypeErreur == "Non Chainé").Count));
					streamWriter.WriteLine(this.FinListe());
				}
				// The closing tags are written only when no exception occurred; otherwise the
				// partial file is kept and closed in finally.
				streamWriter.WriteLine("</BODY>");
				streamWriter.WriteLine("</HTML>");
			}
			catch(Exception ex)
			{
				// As for the CSV, the original exception is passed on as the inner one.
				throw new Exception("Fichier RAPPORT" + Environment.NewLine + ex.Message, ex);
			}
			finally
			{
				if(streamWriter != null)
				{
					streamWriter.Close();
				}
				streamWriter = null;
			}
		}
		
		/// <summary>
		/// The helpers below concatenate the text without escaping, so characters such as &lt; or
		/// &amp; in paths go into the HTML unchanged.
		/// </summary>
		private string Souligne(string texte)
		{
			return "<u>" + texte + "</u>";
		}
		
		private string Titre2(string texte)
		{
			return "<h2>" + texte + "</h2>";
		}
		
		private string Titre3(string texte)
		{
			return "<h3>" + texte + "</h3>";
		}
		
		private string Titre4(string texte)
		{
			return "<h4>" + texte + "</h4>";
		}
		
		/// <summary>
		/// DebutListe and FinListe must be written in pairs to keep the lists balanced.
		/// </summary>
		private string DebutListe()
		{
			return "<ul>";
		}
		
		private string FinListe()
		{
			return "</ul>";
		}
		
		private string ElementListe(string texte)
		{
			return "<li>" + texte + "</li>";
		}
	}
}
