namespace Quatevia.Lotas.Service {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Xml {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Xml() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Quatevia.Lotas.Service.Xml", typeof(Xml).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;ACTIVITE_MCO&gt;1&lt;/ACTIVITE_MCO&gt;.
        /// </summary>
        internal static string ACTIVITE_MCO {
            get {
                return ResourceManager.GetString("ACTIVITE_MCO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;AGE_PATIENT&gt;{0}&lt;/AGE_PATIENT&gt;.
        /// </summary>
        internal static string AGE_PATIENT {
            get {
                return ResourceManager.GetString("AGE_PATIENT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;CHAMP&gt;{0}&lt;/CHAMP&gt;.
        /// </summary>
        internal static string CHAMP {
            get {
                return ResourceManager.GetString("CHAMP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;DATE_FIN_SEJOUR&gt;{0}&lt;/DATE_FIN_SEJOUR&gt;.
        /// </summary>
        internal static string DATE_FIN_SEJOUR {
            get {
                return ResourceManager.GetString("DATE_FIN_SEJOUR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;DATE_TAS&gt;{0}&lt;/DATE_TAS&gt;.
        /// </summary>
        internal static string DATE_TAS {
            get {
                return ResourceManager.GetString("DATE_TAS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;DEBUT_PERIODE&gt;{0}&lt;/DEBUT_PERIODE&gt;.
        /// </summary>
        internal static string DEBUT_PERIODE {
            get {
                return ResourceManager.GetString("DEBUT_PERIODE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;DEST&gt;{0}&lt;/DEST&gt;.
        /// </summary>
        internal static string DEST {
            get {
                return ResourceManager.GetString("DEST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;DUREE_SEJOUR&gt;{0}&lt;/DUREE_SEJOUR&gt;.
        /// </summary>
        internal static string DUREE_SEJOUR {
            get {
                return ResourceManager.GetString("DUREE_SEJOUR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;EHPA&gt;{0}&lt;/EHPA&gt;.
        /// </summary>
        internal static string EHPA {
            get {
                return ResourceManager.GetString("EHPA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;FIN_PERIODE&gt;{0}&lt;/FIN_PERIODE&gt;.
        /// </summary>
        internal static string FIN_PERIODE {
            get {
                return ResourceManager.GetString("FIN_PERIODE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;FINESS&gt;{0}&lt;/FINESS&gt;.
        /// </summary>
        internal static string FINESS {
            get {
                return ResourceManager.GetString("FINESS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;GHM&gt;{0}&lt;/GHM&gt;.
        /// </summary>
        internal static string GHM {
            get {
                return ResourceManager.GetString("GHM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;GHPC&gt;{0}&lt;/GHPC&gt;.
        /// </summary>
        internal static string GHPC {
            get {
                return ResourceManager.GetString("GHPC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;HOHDT&gt;1&lt;/HOHDT&gt;.
        /// </summary>
        internal static string HOHDT {
            get {
                return ResourceManager.GetString("HOHDT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;IDENTIFIANT&gt;{0}&lt;/IDENTIFIANT&gt;.
        /// </summary>
        internal static string IDENTIFIANT {
            get {
                return ResourceManager.GetString("IDENTIFIANT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;idQualhas&gt;1&lt;/idQualhas&gt;.
        /// </summary>
        internal static string idQualhas {
            get {
                return ResourceManager.GetString("idQualhas", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;KARNOFSKY&gt;{0}&lt;/KARNOFSKY&gt;.
        /// </summary>
        internal static string KARNOFSKY {
            get {
                return ResourceManager.GetString("KARNOFSKY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;MATPREM2J&gt;{0}&lt;/MATPREM2J&gt;.
        /// </summary>
        internal static string MATPREM2J {
            get {
                return ResourceManager.GetString("MATPREM2J", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;MODE_ENTREE&gt;{0}&lt;/MODE_ENTREE&gt;.
        /// </summary>
        internal static string MODE_ENTREE {
            get {
                return ResourceManager.GetString("MODE_ENTREE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;MODE_SORTIE&gt;{0}&lt;/MODE_SORTIE&gt;.
        /// </summary>
        internal static string MODE_SORTIE {
            get {
                return ResourceManager.GetString("MODE_SORTIE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;NUMERO_TAS&gt;{0}&lt;/NUMERO_TAS&gt;.
        /// </summary>
        internal static string NUMERO_TAS {
            get {
                return ResourceManager.GetString("NUMERO_TAS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;OBSTETRIC&gt;{0}&lt;/OBSTETRIC&gt;.
        /// </summary>
        internal static string OBSTETRIC {
            get {
                return ResourceManager.GetString("OBSTETRIC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;ORDRE_TAS&gt;{0}&lt;/ORDRE_TAS&gt;.
        /// </summary>
        internal static string ORDRE_TAS {
            get {
                return ResourceManager.GetString("ORDRE_TAS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;PATCH&gt;1&lt;/PATCH&gt;.
        /// </summary>
        internal static string PATCH {
            get {
                return ResourceManager.GetString("PATCH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;PATIENT_DECEDE&gt;{0}&lt;/PATIENT_DECEDE&gt;.
        /// </summary>
        internal static string PATIENT_DECEDE {
            get {
                return ResourceManager.GetString("PATIENT_DECEDE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;PROV&gt;{0}&lt;/PROV&gt;.
        /// </summary>
        internal static string PROV {
            get {
                return ResourceManager.GetString("PROV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;REAPREM2J&gt;1&lt;/REAPREM2J&gt;.
        /// </summary>
        internal static string REAPREM2J {
            get {
                return ResourceManager.GetString("REAPREM2J", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;SCPREM2J&gt;1&lt;/SCPREM2J&gt;.
        /// </summary>
        internal static string SCPREM2J {
            get {
                return ResourceManager.GetString("SCPREM2J", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;SEJ_MULTIRUM&gt;{0}&lt;/SEJ_MULTIRUM&gt;.
        /// </summary>
        internal static string SEJ_MULTIRUM {
            get {
                return ResourceManager.GetString("SEJ_MULTIRUM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;SEXE&gt;{0}&lt;/SEXE&gt;.
        /// </summary>
        internal static string SEXE {
            get {
                return ResourceManager.GetString("SEXE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;SEXE_PATIENT&gt;{0}&lt;/SEXE_PATIENT&gt;.
        /// </summary>
        internal static string SEXE_PATIENT {
            get {
                return ResourceManager.GetString("SEXE_PATIENT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;SIPREM2J&gt;1&lt;/SIPREM2J&gt;.
        /// </summary>
        internal static string SIPREM2J {
            get {
                return ResourceManager.GetString("SIPREM2J", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;SPPREM2J&gt;{0}&lt;/SPPREM2J&gt;.
        /// </summary>
        internal static string SPPREM2J {
            get {
                return ResourceManager.GetString("SPPREM2J", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;STATUT&gt;{0}&lt;/STATUT&gt;.
        /// </summary>
        internal static string STATUT {
            get {
                return ResourceManager.GetString("STATUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;THEME&gt;{0}&lt;/THEME&gt;.
        /// </summary>
        internal static string THEME {
            get {
                return ResourceManager.GetString("THEME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;TOTAL_DOSSIER&gt;{0}&lt;/TOTAL_DOSSIER&gt;.
        /// </summary>
        internal static string TOTAL_DOSSIER {
            get {
                return ResourceManager.GetString("TOTAL_DOSSIER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;TOTAL_ELIGIBLE&gt;{0}&lt;/TOTAL_ELIGIBLE&gt;.
        /// </summary>
        internal static string TOTAL_ELIGIBLE {
            get {
                return ResourceManager.GetString("TOTAL_ELIGIBLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;TYPE_DOSSIER&gt;{0}&lt;/TYPE_DOSSIER&gt;.
        /// </summary>
        internal static string TYPE_DOSSIER {
            get {
                return ResourceManager.GetString("TYPE_DOSSIER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;VERSION_LOTAS&gt;{0}&lt;/VERSION_LOTAS&gt;.
        /// </summary>
        internal static string VERSION_LOTAS {
            get {
                return ResourceManager.GetString("VERSION_LOTAS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;ZSPREM2J&gt;{0}&lt;/ZSPREM2J&gt;.
        /// </summary>
        internal static string ZSPREM2J {
            get {
                return ResourceManager.GetString("ZSPREM2J", resourceCulture);
            }
        }
    }
}
