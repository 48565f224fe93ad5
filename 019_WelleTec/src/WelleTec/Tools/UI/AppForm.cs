/*
 * Base form that restores its window to where the user left it. On load it applies the stored
 * location, size and maximized flag from an AppFormSettings instance. On close it captures those
 * values and saves them. Stored values are applied only after at least one save has happened, so a
 * first run keeps the designer layout. Setting RestoreSettings to false turns off both the restore
 * and the save.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WelleTec.Tools.UI
{
    /// <summary>
    /// Provides a form that can automatically retain its state
    /// </summary>
    public class AppForm : BaseForm
    {
        private System.ComponentModel.Container components;
        private AppFormSettings settings = new AppFormSettings();
        private bool            restoreSettings = true;

        public AppForm()
        {
            InitializeComponent();
        }

        #region Events

        protected override void OnLoad(System.EventArgs e)
        {
            // Persisted stays false until the first save, so the 50,50 and 550x450 defaults from
            // AppFormSettings are never forced onto a form whose state was never saved.
            if (this.restoreSettings && this.Settings.Persisted)
                this.ApplySettings();
            
            base.OnLoad(e);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The base call runs first so Closing subscribers can set Cancel; state is captured
            // and saved only if the close really goes ahead.
            base.OnClosing(e);

            if (!e.Cancel && this.restoreSettings)
            {
                this.UpdateSettings();
                this.Settings.Save();
            }
        }

        #endregion
        #region Accessors

        public AppFormSettings Settings
        {
            get { return this.settings; }
            set { this.settings = value; }
        }

        [Category("Layout"), Description("Determines whether form's location, size and state will be restored each time the application runs."), DefaultValue("true")]
        public bool RestoreSettings
        {
            get { return this.restoreSettings; }
            set { this.restoreSettings = value; }
        }

        #endregion
        #region Helpers

        // Update the settings class with the current state of ourselves
        private void UpdateSettings()
        {
            // When the form is minimized or maximized, RestoreBounds gives the normal-window
            // rectangle, so a maximized form stores its pre-maximize size rather than the screen
            // size.
            Rectangle r = (WindowState == FormWindowState.Normal) ? Bounds : RestoreBounds;
            this.Settings.AppFormSize     = r.Size;
            this.Settings.AppFormLocation = r.Location;
            this.Settings.AppFormMaximized = (WindowState == FormWindowState.Maximized);
        }

        // Update ourselves with the current state of the settings class
        private void ApplySettings()
        {
                Point   loc = this.Settings.AppFormLocation;
                this.Location  = this.Settings.AppFormLocation;

                Size    siz = this.Settings.AppFormSize;
                this.Size      = this.Settings.AppFormSize;

                // Maximizing after Location and Size are set means that restoring the window down
                // returns it to the stored bounds.
                if (this.Settings.AppFormMaximized)
                    WindowState = FormWindowState.Maximized;
        }

        #endregion
        #region Windows Form Designer generated code
		
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
		
		#endregion
		#region Windows Form Designer generated code
		
		private void InitializeComponent()
		{
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Name = "AppForm";
            this.Text = "";

        }
		#endregion
    }
}
