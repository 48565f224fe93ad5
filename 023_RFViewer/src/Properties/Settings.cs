namespace RFViewer.Properties
{
    /// <summary>
    /// The user's annotation pen and text settings (Settings.settings was not in the checkout): kept
    /// per user by ApplicationSettingsBase and saved when the viewer exits.
    /// </summary>
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>The pen colour as #AARRGGBB; blank means black.</summary>
        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("")]
        public string Color
        {
            get { return (string)this["Color"]; }
            set { this["Color"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("Arial")]
        public string FontFamily
        {
            get { return (string)this["FontFamily"]; }
            set { this["FontFamily"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("24")]
        public double FontSize
        {
            get { return (double)this["FontSize"]; }
            set { this["FontSize"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("")]
        public string FontStyle
        {
            get { return (string)this["FontStyle"]; }
            set { this["FontStyle"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("")]
        public string FontWeight
        {
            get { return (string)this["FontWeight"]; }
            set { this["FontWeight"] = value; }
        }

        /// <summary>A FontDecorations name such as "Underline"; blank means none.</summary>
        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("")]
        public string FontDecoration
        {
            get { return (string)this["FontDecoration"]; }
            set { this["FontDecoration"] = value; }
        }
    }
}
