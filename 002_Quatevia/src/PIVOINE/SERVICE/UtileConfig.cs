using System;
using System.Xml;
using System.Runtime.CompilerServices;

namespace Quatevia.PIVOINE.SERVICE
{
	/// <summary>
	/// Reads named parameters from an XML text that has a UtileParametres root.
	/// </summary>
	public class UtileConfig
	{
		/// <summary>
		/// Déclaration du document XML qui contient les données
		/// </summary>
		private XmlDocument m_XMLDoc;
		#region Nom des paramètres
		public const string ComboMois = "ComboMois";
		public const string ComboAnnee = "ComboAnnee";
		public const string GroupeErreurCtls = "GroupeErreurCtls";
		#endregion
		/// <summary>
		/// Fonction permettant de charger le document XML contenant les nom des paramètres
		/// </summary>
		/// <param name="Xml"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ChargerXML(string Xml) 
		{
			try 
			{
				this.m_XMLDoc = new XmlDocument();
				// With no resolver, external entities and DTD references in the content are not
				// fetched.
				this.m_XMLDoc.XmlResolver = null;
				this.m_XMLDoc.LoadXml(Xml);
			}
			catch (Exception ex) 
			{
				throw ex;
			}
		}

		/// <summary>
		/// Constructeur de la classe
		/// </summary>
		/// <param name="CheminFichierConfig"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public UtileConfig(string CheminFichierConfig)
		{
			m_XMLDoc=null;
			this.ChargerXML(CheminFichierConfig);

		}

		/// <summary>
		/// Fonction qui permet d'obtenir la valeur contenu à l'intérieur du document XML
		/// pour le paramètre fourni
		/// </summary>
		/// <param name="NomParam"></param>
		/// <returns>Valeur du paramètre</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetValeur(string NomParam) 
		{
			if (this.m_XMLDoc != null) 
			{
				// The name is put inside quotes in the XPath, so a name that contains an
				// apostrophe breaks the query.
				XmlNode NomParametre = this.m_XMLDoc.SelectSingleNode("/UtileParametres/Parametre[@nom='" + NomParam + "']");
				if (NomParametre != null) 
				{
					return NomParametre.Attributes["valeur"].Value;
				}
			}
			return "";
		}

		/// <summary>
		/// Fonction qui permet d'obtenir le groupe de valeur contenu dans le document XML
		/// pour le paramètre fourni
		/// </summary>
		/// <param name="NomParam"></param>
		/// <returns>Groupe de valeur du paramètre</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetGroupeValeur(string NomParam) 
		{
			string[] ListeValeurs = null;
			try 
			{
				if (this.m_XMLDoc != null) 
				{
					XmlNode NomParametre = this.m_XMLDoc.SelectSingleNode("/UtileParametres/Parametre[@nom='" + NomParam + "']");
					if (NomParametre == null) 
					{
						throw new Exception(string.Format("Le noeud {0} dans le fichier UtilEPop.config n'existe pas", NomParam));
					}
					else 
					{
						ListeValeurs = new string[NomParametre.ChildNodes.Count];
						int i = 0;
						foreach (XmlNode No in NomParametre.ChildNodes) 
						{
							ListeValeurs[i] = No.InnerText;
							i++;
						}
					}
					return ListeValeurs;
				}
			}
			catch (Exception ex) 
			{
				throw ex;
			}
			return ListeValeurs;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string RechercherAttributDansNoeud(string CheminNoeud, string ValeurCheminNoeud, string NomAttributCherche) 
		{
			try 
			{
				XmlNode Noeud = this.m_XMLDoc.SelectSingleNode("/UtileParametres/" + CheminNoeud);
				if (Noeud == null) return "";
				if (Noeud.ChildNodes != null) 
				{
					foreach (XmlNode node in Noeud.ChildNodes) 
					{
						// A matching child that lacks the attribute does not end the search, and
						// later children are still checked.
						if (node.InnerText.ToLower() == ValeurCheminNoeud.ToLower())
						{
							if (node.Attributes[NomAttributCherche] != null)							
								return node.Attributes[NomAttributCherche].Value;
						}
					}
				}
				return "";
			}
			catch (Exception ex) 
			{
				throw ex;
			}
		}
	}
}
