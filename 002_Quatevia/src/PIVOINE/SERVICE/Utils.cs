/*
 * Static helpers for the processing settings kept in an INI file, plus two checks on patient data.
 * Each Lire method opens the INI file under RepTrav and the REP_SYS setting and reads one key of
 * the TRAITEMENTS section. The Save methods write keys of that same section. The remaining methods
 * turn a list index into a quarter, validate an eight-character date and derive a six-character
 * code from an IPP and a date.
 */
using System;
using System.Runtime.CompilerServices;
using System.Configuration;
using System.Text.RegularExpressions;

namespace Quatevia.PIVOINE.SERVICE
{
	public class Utils
	{
		/// <summary>
		/// Base directory prefixed to every INI path. It is shared static state and must be set
		/// before any Lire or Save call; a null value is concatenated as empty.
		/// </summary>
		public static string RepTrav;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void CalcNoTrimestre(out int noTrimestre, int selectindexcbx)
		{
			try
			{
				int rem;
				// Remainder of (index + 1) by 5: index 0 gives 1, 3 gives 4, 4 gives 0 and 5 gives
				// 1 again.
				Math.DivRem(selectindexcbx + 1, 5, out rem);
				noTrimestre = rem;
			}
			catch
			{
				noTrimestre = 0;
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string LireFINESS_GEO()
		{
			IniFile inific;
			inific = new IniFile(RepTrav + ConfigurationSettings.AppSettings["REP_SYS"] + "pivoine.ini");
			// Padding to 9 and then cutting to 9 always yields exactly nine characters: 12345
			// gains four trailing spaces, and a longer value is truncated.
			return inific.IniReadValue(StringConstantes.TRAITEMENTS, "FINESS_GEO").PadRight(9).Substring(0, 9);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string LireFINESS_EJ()
		{
			IniFile inific;
			inific = new IniFile(RepTrav + ConfigurationSettings.AppSettings["REP_SYS"] + "pivoine.ini");
			return inific.IniReadValue(StringConstantes.TRAITEMENTS, "FINESS_EJ").PadRight(9).Substring(0, 9);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string LireANNEE()
		{
			IniFile inific;
			inific = new IniFile(RepTrav + ConfigurationSettings.AppSettings["REP_SYS"] + "pivoine.ini");
			return inific.IniReadValue(StringConstantes.TRAITEMENTS, StringConstantes.ANNEE);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string LireTRIMESTRE()
		{
			IniFile inific;
			inific = new IniFile(RepTrav + ConfigurationSettings.AppSettings["REP_SYS"] + "pivoine.ini");
			return inific.IniReadValue(StringConstantes.TRAITEMENTS, StringConstantes.TRIMESTRE);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string LireFINESS()
		{
			IniFile inific;
			inific = new IniFile(RepTrav + ConfigurationSettings.AppSettings["REP_SYS"] + "pivoine.ini");
			return inific.IniReadValue(StringConstantes.TRAITEMENTS, StringConstantes.FINESS);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string LireRPS()
		{
			IniFile inific;
			inific = new IniFile(RepTrav + ConfigurationSettings.AppSettings["REP_SYS"] + "pivoine.ini");
			return inific.IniReadValue(StringConstantes.TRAITEMENTS, "RPS");
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string LireANOHOSP()
		{
			IniFile inific;
			inific = new IniFile(RepTrav + ConfigurationSettings.AppSettings["REP_SYS"] + "pivoine.ini");
			return inific.IniReadValue(StringConstantes.TRAITEMENTS, "ANOH");
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string LireHOSPPMSI()
		{
			IniFile inific;
			inific = new IniFile(RepTrav + ConfigurationSettings.AppSettings["REP_SYS"] + "pivoine.ini");
			return inific.IniReadValue(StringConstantes.TRAITEMENTS, "HOSPP");
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string LireRPA()
		{
			IniFile inific;
			inific = new IniFile(RepTrav + ConfigurationSettings.AppSettings["REP_SYS"] + "pivoine.ini");
			return inific.IniReadValue(StringConstantes.TRAITEMENTS, "RPA");
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string LireMODEUTIL()
		{
			IniFile inific;
			inific = new IniFile(RepTrav + ConfigurationSettings.AppSettings["REP_SYS"] + "pivoine.ini");
			return inific.IniReadValue(StringConstantes.TRAITEMENTS, "Utilisation");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SaveParams(int noTrimestre, int Annee)
		{
			IniFile inific;
			// The writers use the FICHIER_INI setting while the readers use the fixed name
			// pivoine.ini, so written values are read back only when FICHIER_INI names that file.
			inific = new IniFile(RepTrav + ConfigurationSettings.AppSettings["REP_SYS"] + ConfigurationSettings.AppSettings["FICHIER_INI"]);
			inific.IniWriteValue(
				StringConstantes.TRAITEMENTS, 
				StringConstantes.TRIMESTRE,
				noTrimestre.ToString()); 
			inific.IniWriteValue(
				StringConstantes.TRAITEMENTS,
				StringConstantes.ANNEE,
				Annee.ToString()); 
			inific.IniWriteValue(
				StringConstantes.TRAITEMENTS,
				StringConstantes.MOIS,
				StringConstantes.MOIS_BLANC);			
			// FINESS is copied from FINESS_EJ as read at this point, nine characters wide.
			inific.IniWriteValue(
				StringConstantes.TRAITEMENTS,
				StringConstantes.FINESS,
				LireFINESS_EJ());
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SaveParamsRPS(string fic)
		{
			IniFile inific;
			inific = new IniFile(RepTrav + ConfigurationSettings.AppSettings["REP_SYS"] + ConfigurationSettings.AppSettings["FICHIER_INI"]);
			inific.IniWriteValue(
				StringConstantes.TRAITEMENTS, 
				"RPS",
				fic); 
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SaveParamsRPA(string fic)
		{
			IniFile inific;
			inific = new IniFile(RepTrav + ConfigurationSettings.AppSettings["REP_SYS"] + ConfigurationSettings.AppSettings["FICHIER_INI"]);
			inific.IniWriteValue(
				StringConstantes.TRAITEMENTS, 
				"RPA",
				fic); 
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SaveParamsANOHOSP(string fic)
		{
			IniFile inific;
			inific = new IniFile(RepTrav + ConfigurationSettings.AppSettings["REP_SYS"] + ConfigurationSettings.AppSettings["FICHIER_INI"]);
			inific.IniWriteValue(
				StringConstantes.TRAITEMENTS, 
				"ANOH",
				fic); 
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SaveParamsHOSPPMSI(string fic)
		{
			IniFile inific;
			inific = new IniFile(RepTrav + ConfigurationSettings.AppSettings["REP_SYS"] + ConfigurationSettings.AppSettings["FICHIER_INI"]);
			inific.IniWriteValue(
				StringConstantes.TRAITEMENTS, 
				"HOSPP",
				fic); 
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SaveParamsMODUTIL(string fic)
		{
			IniFile inific;
			inific = new IniFile(RepTrav + ConfigurationSettings.AppSettings["REP_SYS"] + ConfigurationSettings.AppSettings["FICHIER_INI"]);
			inific.IniWriteValue(
				StringConstantes.TRAITEMENTS,
				"Utilisation",
				fic); 
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CtlDatePsy(string DateToControl)
		{
			try
			{
				// The first eight characters are read as ddMMyyyy and rebuilt as dd/MM/yyyy, for
				// example 15031985 becomes 15/03/1985, then parsed with the current culture. An
				// input shorter than 8 throws in Substring and falls through to the catch.
				DateTime.Parse(DateToControl.Substring(0,2) + "/" +
					DateToControl.Substring(2,2) + "/" +
					DateToControl.Substring(4,4));
				// A string that parses but is longer than eight characters, such as 150319851, is
				// rejected.
				return DateToControl.Length == 8;
			}
			catch
			{
				// When parsing fails, only two blank forms pass: four spaces followed by four
				// digits, or 0101 followed by four spaces.
				string pattern = @"^([ ]{4}\d{4}|0101[ ]{4})$";
				return Regex.IsMatch(DateToControl, pattern);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string calcidsej(string IPP, DateTime DateRef)
		{
			try
			{
				// A default DateTime counts as no date and yields six spaces.
				if (DateRef!=new DateTime())
				{
					DateTime dateref = new DateTime(DateRef.Year,DateRef.Month ,DateRef.Day);
					if (dateref.Year < 1940)
						return "XXXXX2";
					else
					{
						int ValAscii = 0;
						// The first 17 characters of IPP are summed by character code. A shorter
						// IPP throws, and the catch returns XXXXX1.
						for (int i = 0; i< 17 ; i++) ValAscii+=IPP[i];

						int Jour = ValAscii % 27 + 1;
						int Mois = ValAscii % 11 + 1;
						int Es = 1940 + ValAscii % 11;
						// The sum picks a day from 1 to 27, a month from 1 to 11 and a year from
						// 1940 to 1950. Month and year share the modulus 11, so the year is always
						// 1939 plus the month. A sum of 1000 gives 2 November 1950.
						DateTime DateTeste = new DateTime(Es, Mois, Jour);
						TimeSpan NombreDeJour = dateref.Subtract(DateTeste);

						// Duration makes the gap positive whichever date is earlier, and the time
						// part is dropped, so the count is whole. It is zero-padded to five digits
						// and a 0 is appended: a 10-day gap gives 000100. Gaps of 100000 days or
						// more give a longer result.
						string ress = NombreDeJour.Duration().TotalDays.ToString().PadLeft(5,'0');
						ress = ress + "0";
						return ress;
					}
				}
				else
					return string.Empty.PadLeft(6);
			}
			catch
			{
				return "XXXXX1";
			}
		}
	}
}
