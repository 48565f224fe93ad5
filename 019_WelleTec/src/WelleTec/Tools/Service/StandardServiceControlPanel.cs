using System;
using System.Drawing;
using System.Web;
using System.ComponentModel;
using System.Windows.Forms;

using WelleTec.Tools.Configuration;
using WelleTec.Tools.ControlPanel;
using WelleTec.Tools.UI;
using WelleTec.Tools.Settings;
using WelleTec.Tools.Credentials;

namespace WelleTec.Tools.Service
{
	/// <summary>
	/// Provides a control panel with multiple tabs for the service.
	/// </summary>
    /// <remarks>
    /// <para>The standard service control panel is a multi-tabbed
    /// base class. It includes a Logging tab and an Office HTML tab.
    /// Inherit from this form to build your own service configuration
    /// forms.</para>
    /// </remarks>
    /// <example>
    /// <para>The following example ensures that your form 
    /// inherits the standard settings by default. You can
    /// optionally choose `code` from the form and add the following
    /// lines to the class after the members are defined for testing
    /// purposes and give yourself the ability to run and test the
    /// interface without running within the service.
    /// <code>
    /// #region Test code
    /// 
    /// MyServiceSettings MyServiceSettings.Default = 
    ///     new MyServiceSettings();
    ///  
    /// public MyServiceControlPanel()
    /// {
    ///     // force settings to be used
    ///     Settings = MyServiceSettings.Default;
    ///     
    ///     //
    ///     // Required for Windows Form Designer support
    ///     //
    ///     InitializeComponent();
    /// }
    /// 
    /// static void Main()
    /// {
    ///     Application.Run(new 
    ///         MyServiceControlPanel());
    /// }
    /// 
    /// #endregion 
    /// </code></para>
    /// </example>
    public class StandardServiceControlPanel : ServiceControlPanel
	{
		#region Members

        /// <summary>
        /// Stays null unless the designer adds components.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabControl tabs;

	    #endregion 

		#region Construction

		/// <summary>
		/// Initializes a new <see cref="StandardServiceControlPanel"/> instance. 
		/// </summary>
		public StandardServiceControlPanel()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#endregion
		#region Overrides

		/// <summary>
		/// Overridden, forwarded to base class.
		/// </summary>
		/// <param name="e"><see cref="EventArgs"/> event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			// Pages are only added at run time, so the designer does not build the logging and
			// Office HTML pages.
			if (!this.DesignMode)
			{
				// Tabs appear in the order AddPage is called: Logging, then Office HTML.
				AddPage (new LoggingPage());
				AddPage (new OfficeHtmlPage());
			}

            base.OnLoad (e);
		}

		/// <summary>
		/// Called whenever a page is added.
		/// </summary>
		/// <param name="page">The <see cref="ControlPanelPage"/> being added.</param>
		/// <param name="displayName">The pages's display name.</param>
		protected override void OnAddPage(ControlPanelPage page,
			string displayName)
		{
			// call base class
			base.OnAddPage (page, displayName);

			// create TabPage and add to TabControl
			TabPage tabPage = new TabPage (displayName);
			// Keeps the tab caption in step when a page renames itself.
			page.PageNameChanged += new EventHandler(page_PageNameChanged);

			// Adding and docking happen under suspended layout, so the page is laid out once.
			tabPage.SuspendLayout ();
			tabPage.Controls.Add (page);
			page.Dock = DockStyle.Fill;
			tabPage.ResumeLayout ();

			// The tab is only added after it holds the page, so FindTabPage can locate it.
			tabs.Controls.Add (tabPage);
		}

		private void page_PageNameChanged(object sender, EventArgs e)
		{
			// Senders that are not pages are ignored.
			ControlPanelPage page = sender as ControlPanelPage;

			if (page != null)
			{
				TabPage tabPage = FindTabPage (page);

				// Null when the page has not been placed in a tab.
				if (tabPage != null)
				{
					tabPage.Text = page.PageName;
				}
			}			
		}

		private TabPage FindTabPage(ControlPanelPage page)	
		{
			TabPage tabPage = null;

			// Only a page placed directly in a tab is found.
			foreach (TabPage child in tabs.Controls)
			{
				if (child.Controls.Contains (page))
				{
					tabPage = child;
					break;
				}
			}

			return tabPage;
		}

		#endregion


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose ();
				}
			}
			base.Dispose (disposing);
		}


		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.tabs = new System.Windows.Forms.TabControl();
            this.panelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.tabs);
            // 
            // tabs
            // 
            this.tabs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabs.Location = new System.Drawing.Point(0, 0);
            this.tabs.Name = "tabs";
            this.tabs.SelectedIndex = 0;
            this.tabs.Size = new System.Drawing.Size(640, 376);
            this.tabs.TabIndex = 0;
            // 
            // StanadardServiceControlPanel
            // 
            this.ClientSize = new System.Drawing.Size(648, 416);
            this.Name = "StanadardServiceControlPanel";
            this.panelMain.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

	}
}
