/*
 * Holds directory paths in static fields shared by the whole program; nothing here sets them, so
 * each stays null until other code assigns it.
 */
namespace Quatevia.Pmsi.Pivoine.DGF.Metier
{
	public class Rep
	{
		public static string Demarrage;
		
		public static string Travail;
		
		public static string Wks;
		
		public static string WksTmp;
		
		public static string WksSauvIn;
		
		public static string WksSauvOut;
		
		public static string Log;
		
		public static string Ref;
		
		public static string Sys;
		
		public static string Bd;
		
		public static string Export;
		
		public static string Sauvegarde;
		
		public Rep()
		{
		}
	}
}
