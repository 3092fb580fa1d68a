/*
 * Maps rows, each a list of column values in a fixed order, onto RPS and VAR objects or onto plain
 * strings. The list-level methods walk the rows in order and hand each one to the matching
 * single-row mapper, so the output keeps the input order and one failing row stops the whole
 * batch. Every method catches any exception, builds a PivoineException from the message, the
 * exception and a method label, and then rethrows the caught exception.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using Quatevia.PIVOINE.Domaine;
using Quatevia.PIVOINE.COMMON;
using Quatevia.Pmsi.Pivoine.DGF.Metier.Formats;

namespace Quatevia.PIVOINE.SERVICE
{
	public class TransformType
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<RPS> TransformIListEnListRPS(List<List<object>> liste)

		{
			List<RPS> ret = new List<RPS>();
			try
			{
				// A null liste throws on Count and, like any failure in a row, goes through the
				// catch below.
				for (int i = 0; i < liste.Count; i++)
				{
					ret.Add(this.TransformListEnRPS(liste[i]));
				}
			}
			catch (Exception ex)
			{
				new PivoineException(ex.Message , ex, "TransformIListEnListRPS");
				throw ex;
			}
			return ret;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public RPS TransformListEnRPS(System.Collections.IList list)
		{
			// The row must hold at least 34 values, indexes 0 to 33 in the order below, or
			// indexing throws. Date and integer columns are converted only when they are not
			// DBNull, so a null there leaves the property at the value RPS starts with. Text
			// columns call ToString directly, which gives an empty string for DBNull but throws on
			// a plain null.
			RPS ret = new RPS();
			try
			{
				if (list[0] != System.DBNull.Value ) 
					ret.NoBs = Convert.ToInt32(list[0]);
				ret.FinessJur = list[1].ToString();
				ret.FinessGeo = list[2].ToString();
				ret.NoFormat  = list[3].ToString();
				ret.Ipp =list[4].ToString();
				if (list[5] != System.DBNull.Value ) 
					ret.DatNaiss = Convert.ToDateTime(list[5]);
				ret.Sexe=list[6].ToString();
				ret.CodPost=list[7].ToString();
				ret.FormAct=list[8].ToString();
				ret.NoSej=list[9].ToString();
				if (list[10] != System.DBNull.Value ) 
					ret.DatEntSej = Convert.ToDateTime(list[10]);
				ret.ModEnt=list[11].ToString();
				ret.Prov=list[12].ToString();
				if (list[13] != System.DBNull.Value ) 
					ret.DatSor = Convert.ToDateTime(list[13]);
				ret.ModSor=list[14].ToString();
				ret.Dest=list[15].ToString();
				ret.Noum=list[16].ToString();
				ret.NoSecteur=list[17].ToString();
				ret.ModLegSoins=list[18].ToString();
				ret.IndSoressai=list[19].ToString();
				if (list[20] != System.DBNull.Value ) 
					ret.DateDebSeq = Convert.ToDateTime(list[20]);
				if (list[21] != System.DBNull.Value ) 
					ret.DateFinSeq = Convert.ToDateTime(list[21]);
				if (list[22] != System.DBNull.Value ) 
					ret.NbJPres = Convert.ToInt32(list[22]);
				if (list[23] != System.DBNull.Value ) 
					ret.NbEmjPres = Convert.ToInt32(list[23]);
				if (list[24] != System.DBNull.Value ) 
					ret.NbjIsoThera = Convert.ToInt32(list[24]);
				ret.AvQhab =list[25].ToString();
				ret.AvQLoco=list[26].ToString();
				ret.AvQAlim=list[27].ToString();
				ret.AvQConti=list[28].ToString();
				ret.AvQComport=list[29].ToString();
				ret.AVQCom=list[30].ToString();
				ret.IndaCompThera=list[31].ToString();
				ret.Dp=list[32].ToString();
				if (list[33] != System.DBNull.Value ) 
					ret.NbDiag = Convert.ToInt32(list[33]);
				return ret;
			}
			catch (Exception ex)
			{
				new PivoineException(ex.Message , ex, "TransformListEnRPS" + ret.ToString());
				throw ex;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<VAR> TransformIListEnlistVar(List<List<object>> liste)
		{
			List<VAR> ret = new List<VAR>();
			try
			{
				for (int i = 0; i < liste.Count; i++)
				{
					ret.Add(this.TransformListEnVAR(liste[i]));
				}
			}
			catch (Exception ex)
			{
				new PivoineException(ex.Message , ex, "TransformIListEnlistVar");
				throw ex;
			}
			return ret;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public VAR TransformListEnVAR(System.Collections.IList list)
		{
			VAR ret = new VAR();
			try
			{
				// Unlike the RPS mapper, column 0 has no DBNull check here, so the row must hold a
				// convertible value in it and at least three values in all.
				ret.NoBs = Convert.ToInt32(list[0]);
				ret.NoSeq = list[1].ToString();
				ret.Diag = list[2].ToString();
				return ret;
			}
			catch (Exception ex)
			{
				new PivoineException(ex.Message , ex, "TransformListEnVAR" + ret.ToString());
				throw ex;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<string> TransformIListEnlistString(List<List<object>> liste)
		{
			List<string> ret = new List<string>();
			try
			{
				for (int i = 0; i < liste.Count; i++)
				{
					// Only the first column of each row is kept, with surrounding white space
					// trimmed; an empty row or a null first value throws.
					ret.Add(liste[i][0].ToString().Trim());
				}
			}
			catch (Exception ex)
			{
				new PivoineException(ex.Message , ex, "TransformIListEnlistVar");
				throw ex;
			}
			return ret;
		}
	}
}
