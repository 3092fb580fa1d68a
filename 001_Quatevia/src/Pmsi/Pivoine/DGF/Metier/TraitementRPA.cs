/*
 * Runs RAA processing steps through static classes and rethrows any failure as a PivoineException
 * that carries the original exception and the step's name.
 */
using System;
using Quatevia.Pmsi.Pivoine.DGF.Metier;
using Quatevia.Pmsi.PivoineOQN.Metier;
using Quatevia.Pmsi.PivoineOQN.Metier.Formats;
using Quatevia.PIVOINE.COMMON;

namespace Quatevia.Pmsi.Pivoine.DGF.Metier
{
	public class TraitementRPA
	{
		public TraitementRPA()
		{
		}
		
		public void Tt_Preli_RPA()
		{
			try
			{
				CtlPrelRAA.TtPrelRAA();
			}
			catch(Exception ex)
			{
				throw new PivoineException(ex.Message, ex, "Tt_Preli_RPA");
			}
		}
		
		public void Anonymiser_RPA()
		{
			try
			{
				// The format check runs first; if it throws, anonymisation does not run.
				CtlFormatRAA.VerifFormat();
				AnonymisationRAA.Anonymiser();
			}
			catch(Exception ex)
			{
				throw new PivoineException(ex.Message, ex, "Anonymiser_RPA");
			}
		}
	}
}
