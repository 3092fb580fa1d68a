namespace Quatevia.Lotas.Service {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Log {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Log() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Quatevia.Lotas.Service.Log", typeof(Log).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AUCUN_ECHANTILLON_ASO_C {
            get {
                return ResourceManager.GetString("AUCUN_ECHANTILLON_ASO_C", resourceCulture);
            }
        }
        
        internal static string AUCUN_ECHANTILLON_ASO_M {
            get {
                return ResourceManager.GetString("AUCUN_ECHANTILLON_ASO_M", resourceCulture);
            }
        }
        
        internal static string AUCUN_ECHANTILLON_ASO_O {
            get {
                return ResourceManager.GetString("AUCUN_ECHANTILLON_ASO_O", resourceCulture);
            }
        }
        
        internal static string AUCUN_FICHIER {
            get {
                return ResourceManager.GetString("AUCUN_FICHIER", resourceCulture);
            }
        }
        
        internal static string BASE_NON_EXIST {
            get {
                return ResourceManager.GetString("BASE_NON_EXIST", resourceCulture);
            }
        }
        
        internal static string ECHANTILLON_PRINC_DAN_INSUFISANT_12MOIS {
            get {
                return ResourceManager.GetString("ECHANTILLON_PRINC_DAN_INSUFISANT_12MOIS", resourceCulture);
            }
        }
        
        internal static string ECHANTILLON_PRINC_DAN_INSUFISANT_6MOIS {
            get {
                return ResourceManager.GetString("ECHANTILLON_PRINC_DAN_INSUFISANT_6MOIS", resourceCulture);
            }
        }
        
        internal static string ECHANTILLON_PRINC_DPA_INSUFISANT_12MOIS {
            get {
                return ResourceManager.GetString("ECHANTILLON_PRINC_DPA_INSUFISANT_12MOIS", resourceCulture);
            }
        }
        
        internal static string ECHANTILLON_PRINC_DPA_INSUFISANT_6MOIS {
            get {
                return ResourceManager.GetString("ECHANTILLON_PRINC_DPA_INSUFISANT_6MOIS", resourceCulture);
            }
        }
        
        internal static string ECHANTILLON_PRINC_IDM_INSUFISANT_12MOIS {
            get {
                return ResourceManager.GetString("ECHANTILLON_PRINC_IDM_INSUFISANT_12MOIS", resourceCulture);
            }
        }
        
        internal static string ECHANTILLON_PRINC_IDM_INSUFISANT_6MOIS {
            get {
                return ResourceManager.GetString("ECHANTILLON_PRINC_IDM_INSUFISANT_6MOIS", resourceCulture);
            }
        }
        
        internal static string ECHANTILLON_R1_DPA_INSUFFISANT {
            get {
                return ResourceManager.GetString("ECHANTILLON_R1_DPA_INSUFFISANT", resourceCulture);
            }
        }
        
        internal static string ECHANTILLON_R2_DPA_INSUFFISANT {
            get {
                return ResourceManager.GetString("ECHANTILLON_R2_DPA_INSUFFISANT", resourceCulture);
            }
        }
        
        internal static string ECHANTILLON_RCP_INSUFFISANT {
            get {
                return ResourceManager.GetString("ECHANTILLON_RCP_INSUFFISANT", resourceCulture);
            }
        }
        
        internal static string ECHANTILLON_RESERVE_DAN_INSUFISANT_12MOIS {
            get {
                return ResourceManager.GetString("ECHANTILLON_RESERVE_DAN_INSUFISANT_12MOIS", resourceCulture);
            }
        }
        
        internal static string ECHANTILLON_RESERVE_DAN_INSUFISANT_6MOIS {
            get {
                return ResourceManager.GetString("ECHANTILLON_RESERVE_DAN_INSUFISANT_6MOIS", resourceCulture);
            }
        }
        
        internal static string ECHANTILLON_RESERVE1_DPA_INSUFISANT_12MOIS {
            get {
                return ResourceManager.GetString("ECHANTILLON_RESERVE1_DPA_INSUFISANT_12MOIS", resourceCulture);
            }
        }
        
        internal static string ECHANTILLON_RESERVE1_DPA_INSUFISANT_6MOIS {
            get {
                return ResourceManager.GetString("ECHANTILLON_RESERVE1_DPA_INSUFISANT_6MOIS", resourceCulture);
            }
        }
        
        internal static string ECHANTILLON_RESERVE2_DPA_INSUFISANT_12MOIS {
            get {
                return ResourceManager.GetString("ECHANTILLON_RESERVE2_DPA_INSUFISANT_12MOIS", resourceCulture);
            }
        }
        
        internal static string ECHANTILLON_RESERVE2_DPA_INSUFISANT_6MOIS {
            get {
                return ResourceManager.GetString("ECHANTILLON_RESERVE2_DPA_INSUFISANT_6MOIS", resourceCulture);
            }
        }
        
        internal static string ECHANTILLON_RESTANT {
            get {
                return ResourceManager.GetString("ECHANTILLON_RESTANT", resourceCulture);
            }
        }
        
        internal static string ERR_CREATION_INDEX {
            get {
                return ResourceManager.GetString("ERR_CREATION_INDEX", resourceCulture);
            }
        }
        
        internal static string ERR_CREATION_TABLE_ACTES {
            get {
                return ResourceManager.GetString("ERR_CREATION_TABLE_ACTES", resourceCulture);
            }
        }
        
        internal static string ERR_CREATION_TABLE_ANO {
            get {
                return ResourceManager.GetString("ERR_CREATION_TABLE_ANO", resourceCulture);
            }
        }
        
        internal static string ERR_CREATION_TABLE_ASO {
            get {
                return ResourceManager.GetString("ERR_CREATION_TABLE_ASO", resourceCulture);
            }
        }
        
        internal static string ERR_CREATION_TABLE_DAS {
            get {
                return ResourceManager.GetString("ERR_CREATION_TABLE_DAS", resourceCulture);
            }
        }
        
        internal static string ERR_CREATION_TABLE_DASRCP {
            get {
                return ResourceManager.GetString("ERR_CREATION_TABLE_DASRCP", resourceCulture);
            }
        }
        
        internal static string ERR_CREATION_TABLE_HISTOTAS {
            get {
                return ResourceManager.GetString("ERR_CREATION_TABLE_HISTOTAS", resourceCulture);
            }
        }
        
        internal static string ERR_CREATION_TABLE_IDENTIFICATION {
            get {
                return ResourceManager.GetString("ERR_CREATION_TABLE_IDENTIFICATION", resourceCulture);
            }
        }
        
        internal static string ERR_CREATION_TABLE_REF_ACTE {
            get {
                return ResourceManager.GetString("ERR_CREATION_TABLE_REF_ACTE", resourceCulture);
            }
        }
        
        internal static string ERR_CREATION_TABLE_RSS {
            get {
                return ResourceManager.GetString("ERR_CREATION_TABLE_RSS", resourceCulture);
            }
        }
        
        internal static string ERR_CREATION_TABLE_TRA {
            get {
                return ResourceManager.GetString("ERR_CREATION_TABLE_TRA", resourceCulture);
            }
        }
        
        internal static string ERR_CREATION_TABLE_TYPEUM {
            get {
                return ResourceManager.GetString("ERR_CREATION_TABLE_TYPEUM", resourceCulture);
            }
        }
        
        internal static string ERR_CREATION_TABLE_UIM {
            get {
                return ResourceManager.GetString("ERR_CREATION_TABLE_UIM", resourceCulture);
            }
        }
        
        internal static string ERR_DEZIP_FICHIER {
            get {
                return ResourceManager.GetString("ERR_DEZIP_FICHIER", resourceCulture);
            }
        }
        
        internal static string ERR_FICHIER_ARCHIVE_INTROUVABLE {
            get {
                return ResourceManager.GetString("ERR_FICHIER_ARCHIVE_INTROUVABLE", resourceCulture);
            }
        }
        
        internal static string ERR_GENERATION_FICHIER_AVEC_SIGNATURE {
            get {
                return ResourceManager.GetString("ERR_GENERATION_FICHIER_AVEC_SIGNATURE", resourceCulture);
            }
        }
        
        internal static string ERR_INSERTION_TABLE_ANO {
            get {
                return ResourceManager.GetString("ERR_INSERTION_TABLE_ANO", resourceCulture);
            }
        }
        
        internal static string ERR_INSERTION_TABLE_DAS {
            get {
                return ResourceManager.GetString("ERR_INSERTION_TABLE_DAS", resourceCulture);
            }
        }
        
        internal static string ERR_INSERTION_TABLE_DASRCP {
            get {
                return ResourceManager.GetString("ERR_INSERTION_TABLE_DASRCP", resourceCulture);
            }
        }
        
        internal static string ERR_INSERTION_TABLE_IDENTIFICATION {
            get {
                return ResourceManager.GetString("ERR_INSERTION_TABLE_IDENTIFICATION", resourceCulture);
            }
        }
        
        internal static string ERR_INSERTION_TABLE_TRA {
            get {
                return ResourceManager.GetString("ERR_INSERTION_TABLE_TRA", resourceCulture);
            }
        }
        
        internal static string ERR_SIGNATURE_NULL {
            get {
                return ResourceManager.GetString("ERR_SIGNATURE_NULL", resourceCulture);
            }
        }
        
        internal static string ERR_SUPPRESSION_BASE {
            get {
                return ResourceManager.GetString("ERR_SUPPRESSION_BASE", resourceCulture);
            }
        }
        
        internal static string ERR_TYPE_THEME {
            get {
                return ResourceManager.GetString("ERR_TYPE_THEME", resourceCulture);
            }
        }
        
        internal static string ERR_UPDATE_ACTE {
            get {
                return ResourceManager.GetString("ERR_UPDATE_ACTE", resourceCulture);
            }
        }
        
        internal static string FICHIER_ANO_INTROUVABLE {
            get {
                return ResourceManager.GetString("FICHIER_ANO_INTROUVABLE", resourceCulture);
            }
        }
        
        internal static string FICHIER_TRA_INTROUVABLE {
            get {
                return ResourceManager.GetString("FICHIER_TRA_INTROUVABLE", resourceCulture);
            }
        }
        
        internal static string REPERTOIRE_GENRSA_VIDE {
            get {
                return ResourceManager.GetString("REPERTOIRE_GENRSA_VIDE", resourceCulture);
            }
        }
        
        internal static string VERIFICATION_SCHEMA_KO {
            get {
                return ResourceManager.GetString("VERIFICATION_SCHEMA_KO", resourceCulture);
            }
        }
    }
}
