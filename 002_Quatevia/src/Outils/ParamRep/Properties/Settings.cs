/*
 * Holds the working folder name, a user-scoped setting that defaults to "travail", behind one
 * shared instance that ApplicationSettingsBase.Synchronized wraps for use from several threads;
 * callers combine the value with the program folder.
 */
namespace Quatevia.Outils.ParamRep.Properties
{
    /// <summary>
    /// The shared folder settings of the programs: the working folder.
    /// </summary>
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// User scope lets the value be changed and saved per user.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("travail")]
        public string RepertoireTravail
        {
            get
            {
                return ((string)(this["RepertoireTravail"]));
            }
            set
            {
                this["RepertoireTravail"] = value;
            }
        }
    }
}
