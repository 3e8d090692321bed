namespace SeaDock.Properties
{
    /// <summary>
    /// Application settings, read from the &lt;applicationSettings&gt; section of SeaDock.exe.config.
    /// </summary>
    internal sealed partial class Settings : System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// True for a beta build: Main adds " BETA" to the window title.
        /// </summary>
        [System.Configuration.ApplicationScopedSetting]
        [System.Configuration.DefaultSettingValue("False")]
        public bool IsBeta
        {
            get { return ((bool)(this["IsBeta"])); }
        }
    }
}
