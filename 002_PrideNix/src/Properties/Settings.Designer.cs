namespace PrideNix.Properties
{
    /// <summary>
    /// The program's own user settings, kept by the framework's settings store.
    /// AllTagsJsonURL: where the upload dialog reads the known tags (a JSON list); empty = none.
    /// </summary>
    internal sealed partial class Settings : System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [System.Configuration.UserScopedSetting]
        [System.Configuration.DefaultSettingValue("")]
        public string AllTagsJsonURL
        {
            get { return (string)this["AllTagsJsonURL"]; }
            set { this["AllTagsJsonURL"] = value; }
        }
    }
}
