/*
 * User-scoped window state for AppForm, read and written through the ApplicationSettingsBase
 * indexer under each property's name, so the key strings must match the property names. Persisted
 * defaults to false and is set to true just before every save.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Configuration;
using System.Windows.Forms;

namespace WelleTec.Tools.UI
{
    /// <summary>
    /// Persisted window state for an AppForm.
    /// </summary>
    public class AppFormSettings : System.Configuration.ApplicationSettingsBase
    {
        public AppFormSettings() { }

        #region Accessors

        /// <summary>
        /// The default string is parsed by Point's type converter, so "50, 50" gives X=50, Y=50.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("50, 50")]
        public Point AppFormLocation
        {
            get { return (Point)this["AppFormLocation"]; }
            set { this["AppFormLocation"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("550, 450")]
        public Size AppFormSize
        {
            get { return (Size)this["AppFormSize"]; }
            set { this["AppFormSize"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("false")]
        public bool AppFormMaximized
        {
            get { return (bool)this["AppFormMaximized"]; }
            set { this["AppFormMaximized"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("false")]
        public bool Persisted
        {
            get { return (bool)this["Persisted"]; }
            private set { this["Persisted"] = value; }
        }

        #endregion
        #region Helpers

        protected override void OnSettingsSaving(System.Object sender, CancelEventArgs e)
        {
            // Set before the base call so the flag is written in the same save that stores the
            // window state.
            this.Persisted = true;
            base.OnSettingsSaving(sender, e);
        }

        #endregion
    }
}
