/*
 * Collects a name for a new database and creates that database when the user clicks Next. Each
 * text change runs UpdateBuilderFromUI, which enables Next only for a non-empty name and copies
 * the name into the shared connection Builder. OnValidate reads the name back from a copy of that
 * builder, connects without a catalog, and asks the install manager to create the database. The
 * last name that was created successfully is remembered, so moving back and then forward again
 * with the same name does not create it twice.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Globalization;
using WelleTec.Tools;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.Localization;
using WelleTec.Tools.UI;
using WelleTec.Tools.UI.Wizard;

namespace CommonInstall.Pages
{
	/// <summary>
	/// Summary description for SqlNewDatabasePage.
	/// </summary>
	public class SqlNewDatabasePage : SqlDatabasePage
	{
		/// <summary>Localization information.</summary>
		static readonly Localizer loc = new Localizer();




		/// <summary>The install manager.</summary>
		readonly CommonInstallManager manager;

		/// <summary>The most recently created database.</summary>
		string mostRecentlyCreated;




		/// <summary>
		/// Initializes a new instance of SqlNewDatabasePage
		/// </summary>
		public SqlNewDatabasePage() : base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Create the page.
		/// </summary>
		public SqlNewDatabasePage(CommonInstallManager manager)
			: this()
		{
			this.manager = manager;
		}



		/// <summary>
		/// Occurs when the page is validated.
		/// </summary>
		protected override void OnValidate(WizardCancelableEventArgs e)
		{
			// The base checks run first, and creation is skipped if they already cancelled.
			base.OnValidate(e);

			if(!e.Cancel)
			{
				// The builder is refreshed from the text box so the connection string below holds
				// the name now typed.
				UpdateBuilderFromUI();

				// A copy is edited so the shared Builder keeps its catalog; removing the catalog
				// points the connection at the server, because the named database does not exist
				// yet.
				SqlConnectionStringBuilder sql = new SqlConnectionStringBuilder(this.Builder.ConnectionString);
				string databaseToCreate = sql.InitialCatalog;
				sql.Remove("Initial Catalog");

				bool success = true;
				try
				{
					ValidateDatabaseName(databaseToCreate);
					// Case-insensitive invariant comparison, so creating "Sales" and then
					// returning with "sales" skips a second creation. With integrated security the
					// service account is passed as a string; otherwise an empty string is passed.
					if(string.Compare(databaseToCreate, this.mostRecentlyCreated, true, CultureInfo.InvariantCulture) != 0)
						success = manager.CreateDatabaseWorker(sql, databaseToCreate, sql.IntegratedSecurity ? manager.Settings.ServiceAccount.ToString() : string.Empty, WorkMonitorFeatures.ProgressBar | WorkMonitorFeatures.ErrorMessage);
				}
				catch(Exception ex)
				{
					// Any exception from the name check or from creation is reported under this
					// invalid-name title and counts as a failure.
					string title = loc.Get("ErrorCreateTitle", "Error invalid database name");
					MessageBoxPlus.Show(ex.Message, title, MessageBoxButtons.OK);
					success = false;
				}
				
				if(!success)
				{
					// Cancelling keeps the wizard on this page and leaves mostRecentlyCreated
					// unchanged, so the next attempt tries again.
					e.Cancel = true;
					return;
				}
				else
					this.mostRecentlyCreated = databaseToCreate;
			}
		}

		/// <summary>
		/// Update the UI from the database.
		/// </summary>
		protected override void UpdateUIFromBuilder()
		{
			base.UpdateUIFromBuilder ();
			this.textboxDatabase.Text = this.Builder.InitialCatalog;
		}

		/// <summary>
		/// Update the settings from the UI.
		/// </summary>
		protected override void UpdateBuilderFromUI()
		{
			// Check if the name is valid and calculate the enable show next.
			bool valid = IsValidName(this.textboxDatabase.Text);
			// Next stays disabled while the box is empty; the full naming rules are checked only
			// during validation.
			EnableNext = valid;

			// Update the database.
			base.UpdateBuilderFromUI ();
			this.Builder.InitialCatalog = this.textboxDatabase.Text;
		}

		/// <summary>
		/// Check if the name is valid.
		/// </summary>
		static bool IsValidName(string name)
		{
			// Only null or empty names are rejected here; names with spaces or symbols pass this
			// check.
			bool valid = false;
			if(!string.IsNullOrEmpty(name))
				valid = true;

			return valid;
		}

		/// <summary>
		/// The text box changed.
		/// </summary>
		void textboxDatabase_TextChanged(object sender, System.EventArgs e)
		{
			// Runs on every keystroke, so EnableNext and the builder always match the current
			// text.
			UpdateBuilderFromUI();
		}

		/// <summary>
		/// Clink the help link.
		/// </summary>
		void linkDatabaseNames_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			string defaultText = "1. The first character must be one of the following:"
				+ "\n\tLetters as defined in the Unicode Standard 3.2, including"
				+ "\n\tA through Z, a through z and also letter characters from other languages."
				+ "\n\tThe underscore (_) or the number sign (#)."
				+ "\n\n2. Subsequent characters can include the following:"
				+ "\n\tLetters as defined in the Unicode Standard 3.2, including"
				+ "\n\tA through Z, a through z and also letter characters from other languages."
				+ "\n\tDecimal numbers from either Basic Latin or other national scripts."
				+ "\n\tThe underscore (_), the at sign (@), number sign (#), or the dollar sign ($)."
				+ "\n\n3. The database name can only be a maximum of 128 characters long.";
			// The built-in rules text is used when no localized string is found for this key.
			string message = loc.Get("ValidDatabaseNameText", defaultText);
			string title = loc.Get("ValidDatabaseNameTitle", "Valid Database Name");
			manager.ShowMessageBox(message, title, MessageBoxButtons.OK, MessageBoxIcon.None);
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
			this.textboxDatabase = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.linkDatabaseNames = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(142, 65);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(218, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Enter a name for the new WelleTec database";
			// 
			// textboxDatabase
			// 
			this.textboxDatabase.Location = new System.Drawing.Point(145, 81);
			this.textboxDatabase.Name = "textboxDatabase";
			this.textboxDatabase.Size = new System.Drawing.Size(190, 20);
			this.textboxDatabase.TabIndex = 1;
			this.textboxDatabase.TextChanged += new System.EventHandler(this.textboxDatabase_TextChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(142, 122);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(246, 13);
			this.label2.TabIndex = 2;
			this.label2.Text = "The database will be created when you click Next.";
			// 
			// linkDatabaseNames
			// 
			this.linkDatabaseNames.ActiveLinkColor = System.Drawing.Color.Black;
			this.linkDatabaseNames.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.linkDatabaseNames.AutoSize = true;
			this.linkDatabaseNames.LinkColor = System.Drawing.Color.Blue;
			this.linkDatabaseNames.Location = new System.Drawing.Point(165, 34);
			this.linkDatabaseNames.Name = "linkDatabaseNames";
			this.linkDatabaseNames.Padding = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.linkDatabaseNames.Size = new System.Drawing.Size(151, 19);
			this.linkDatabaseNames.TabIndex = 3;
			this.linkDatabaseNames.TabStop = true;
			this.linkDatabaseNames.Text = "Database naming conventions";
			this.linkDatabaseNames.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.linkDatabaseNames.VisitedLinkColor = System.Drawing.Color.FromArgb(85, 123, 198);
			this.linkDatabaseNames.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkDatabaseNames_LinkClicked);
			// 
			// SqlNewDatabasePage
			// 
			this.Controls.Add(this.linkDatabaseNames);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textboxDatabase);
			this.Controls.Add(this.label1);
			this.Name = "SqlNewDatabasePage";
			this.Title = "Choose a name for the WelleTec database";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>Required designer variable.</summary>
		private IContainer components = null;
		private Label label1;
		private TextBox textboxDatabase;
		private Label label2;
		private LinkLabel linkDatabaseNames;
		#endregion
	}
}
