using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using WelleTec.Tools;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.Localization;
using WelleTec.Tools.UI;
using WelleTec.Tools.UI.Wizard;

namespace CommonInstall.Pages
{
	/// <summary>
	/// Summary description for SqlExistingDatabasePage.
	/// </summary>
	public class SqlExistingDatabasePage : SqlDatabasePage 
	{
		/// <summary>Localization information.</summary>
		static readonly Localizer loc = new Localizer();




		/// <summary>The install manager.</summary>
		readonly CommonInstallManager manager;




		/// <summary>
		/// Initializes a new instance of SqlExistingDatabasePage
		/// </summary>
		private SqlExistingDatabasePage() : base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Create the page.
		/// </summary>
		public SqlExistingDatabasePage(CommonInstallManager manager)
			: this()
		{
			this.manager = manager;
		}



		/// <summary>
		/// Occurs when the page first loads.
		/// </summary>
		protected override void OnPageBegin()
		{
			base.OnPageBegin();
			// Clears the picker on entry so it does not show data from an earlier visit.
			this.databasePicker.Reset();
			UpdateUI();
		}

		/// <summary>
		/// Occurs when the page moves past this page.
		/// </summary>
		protected override void OnPageEnd()
		{
			// Clears the picker before the base class handles leaving the page.
			this.databasePicker.Reset();
			base.OnPageEnd();
		}

		/// <summary>
		/// Occurs when the page is about to be validated.
		/// </summary>
		protected override void OnValidate(WizardCancelableEventArgs e)
		{
			base.OnValidate(e);

			if(!e.Cancel)
			{
				// Copies the picked name into Builder first, since ValidateDatabase reads its
				// catalog.
				UpdateBuilderFromUI();
				e.Cancel = !ValidateDatabase(this.Builder.ConnectionString);
				// Refreshes Next whether or not the check passed.
				UpdateUI();
			}
		}

		/// <summary>
		/// Validate that the database upgrades okay.
		/// </summary>
		private bool ValidateDatabase(string connectionString)
		{
			try
			{
				// A bad name throws, and the catch tells the user to rename the database, since
				// this page cannot create it.
				ValidateDatabaseName(this.Builder.InitialCatalog);
				// Tests the connection as the user running setup, not as the service account.
				return new SqlTester(manager).TestDatabaseConnection(connectionString, ServiceCredentials.ExecutingUser, WorkMonitorFeatures.ProgressBar | WorkMonitorFeatures.ErrorMessage);
			}
			catch(Exception ex)
			{
				string title = loc.Get("ErrorCreateTitle", "Error invalid database name");
				string description = ex.Message + " You must rename this database with a valid name before proceeding.";
				MessageBoxPlus.Show(description, title, MessageBoxButtons.OK);
				return false;
			}
		}

		/// <summary>
		/// Update the UI from the builder.
		/// </summary>
		protected override void UpdateUIFromBuilder()
		{
			base.UpdateUIFromBuilder ();
			this.databasePicker.SelectedDatabase = this.Builder.InitialCatalog;
		}

		/// <summary>
		/// Update the builder from the database.
		/// </summary>
		protected override void UpdateBuilderFromUI()
		{
			// Unlike the base override chain on the new-database page, this sets only the catalog
			// and does not call the base method.
			this.Builder.InitialCatalog = this.databasePicker.SelectedDatabase;
		}

		/// <summary>
		/// Update the UI.
		/// </summary>
		private void UpdateUI()
		{
			// Next follows the picker's own completeness flag and not a name check.
			bool enabled = this.databasePicker.InformationComplete;
			EnableNext = enabled;
		}

		/// <summary>
		/// The picket changed.
		/// </summary>
		private void databasePicker_InformationCompleteChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}




		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.databasePicker = new WelleTec.Tools.UI.SqlDatabasePicker();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(105, 69);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(214, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Enter or select the WelleTec database name";
			// 
			// databasePicker
			// 
			this.databasePicker.ConnectionStringWithoutDatabase = "";
			this.databasePicker.Location = new System.Drawing.Point(108, 85);
			this.databasePicker.Name = "databasePicker";
			this.databasePicker.SelectedDatabase = "";
			this.databasePicker.Size = new System.Drawing.Size(265, 25);
			this.databasePicker.TabIndex = 1;
			this.databasePicker.InformationCompleteChanged += new System.EventHandler(this.databasePicker_InformationCompleteChanged);
			// 
			// SqlExistingDatabasePage
			// 
			this.Controls.Add(this.databasePicker);
			this.Controls.Add(this.label1);
			this.Name = "SqlExistingDatabasePage";
			this.Title = "Choose the database to be used by WelleTec";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>Required designer variable.</summary>
		private IContainer components = null;
		private Label label1;
		private SqlDatabasePicker databasePicker;
		#endregion
	}
}
