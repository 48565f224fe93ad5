using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.ServiceProcess;
using System.Windows.Forms;
using WelleTec.Tools;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Security;
using WelleTec.Tools.UI;
using WelleTec.Tools.Service;

namespace CommonInstall.Pages
{
	/// <summary>
	/// A WelleTec setup wizard page letting the user select the Windows account for WelleTec services.
	/// </summary>
	public class ServiceAccountPage : WelleTec.Tools.UI.Wizard.WizardPage
	{
		/// <summary>Localization information.</summary>
		static readonly Localizer loc = new Localizer();

		/// <summary>The install manager.</summary>
		readonly CommonInstallManager manager;

		/// <summary>True if the account has been validated.</summary>
		bool validated;




		/// <summary>
		/// Initializes a new instance of ServiceAccountPage
		/// </summary>
		public ServiceAccountPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}


		/// <summary>
		/// Create the service account page.
		/// </summary>
		public ServiceAccountPage(CommonInstallManager manager, ServiceCredentials account)
			: this()
		{
			this.manager = manager;
			Account = account;
		}




		/// <summary>
		/// Gets and sets the account.
		/// </summary>
		public ServiceCredentials Account
		{
			// Builds a new credentials object from the control on every read, so edits to the
			// returned object never reach the page.
			get { return new ServiceCredentials(this.ctrlServiceAccount1.Username, this.ctrlServiceAccount1.Password, this.ctrlServiceAccount1.AccountType); }
			set
			{
				// Sets the account type before the username and password, so the control knows
				// which kind of account the resolved values belong to.
				this.ctrlServiceAccount1.AccountType = value.Auth;
				this.ctrlServiceAccount1.Username = value.UsernameResolved;
				this.ctrlServiceAccount1.Password = value.PasswordResolved;
			}
		}

		/// <summary>
		/// Gets or sets if new builtin accounts are to be shown.
		/// </summary>
		public bool EnableNewBuiltInAccounts
		{
			get { return this.ctrlServiceAccount1.ShowNewBuiltInAccounts; }
			set { this.ctrlServiceAccount1.ShowNewBuiltInAccounts = value; }
		}




		/// <summary>
		/// Occurs when the page is loaded.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if(manager.Features.Find<Features.WorkServerFeature>() != null)
				this.ctrlServiceAccount1.Instructions = "If this account will be used for server-side application conversion of Office 2010 or later documents, the server must be restarted before conversion can occur.";
			
			// Each load forces a fresh check, even for an account that passed before.
			validated = false;
			UpdateUI();
		}

		/// <summary>
		/// Occurs when the page is completed.
		/// </summary>
		protected override void OnValidate(WelleTec.Tools.UI.Wizard.WizardCancelableEventArgs e)
		{
			base.OnValidate(e);
			
			// Runs the account check only when the base page has not already cancelled.
			if(!e.Cancel)
				e.Cancel = !TestValid();
		}

		/// <summary>
		/// Update the UI.
		/// </summary>
		void UpdateUI()
		{
			this.buttonTest.Enabled = this.ctrlServiceAccount1.CheckValid(false);
		}

		/// <summary>
		/// Test if the account is valid.
		/// </summary>
		bool TestValid()
		{
			// Skips all checks when the current account has already passed; any change in the
			// control clears the flag.
			if(!validated)
			{
				try
				{
					this.Cursor = Cursors.WaitCursor;
					this.Enabled = false;
					// The control's own check runs first with true, while UpdateUI calls it with
					// false; only this call can set the flag.
					validated = this.ctrlServiceAccount1.CheckValid(true);

					// if local system do not try to logon
					if(validated && this.ctrlServiceAccount1.AccountType != ServiceAccount.LocalSystem)
					{
						string errorMessage;
						if(WindowsAccountHelper.TryLogon(this.ctrlServiceAccount1.Username, this.ctrlServiceAccount1.Password, out errorMessage))
						{
							// Not being a local administrator only warns; validation still goes on
							// to the service test.
							if(!WindowsAccountHelper.IsLocalAdministrator(this.ctrlServiceAccount1.Username, this.ctrlServiceAccount1.Password))
							{
								string message = loc.Get("NotLocalAdminMessage", "The selected account is not a member of the local Administrators group and therefore may not have the permissions required for WelleTec services to start and run properly.");
								string title = loc.Get("NotLocaAdminTitle", "Account Warning");
								MessageBoxPlus.Show(this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}

							// The final result comes from the service test alone, so a passed
							// logon can still fail here.
							validated = new ServiceAccountTester(this.manager).TestServiceAccount(
								new ServiceCredentials(this.ctrlServiceAccount1.Username, this.ctrlServiceAccount1.Password, this.ctrlServiceAccount1.AccountType),
								WorkMonitorFeatures.ProgressBar | WorkMonitorFeatures.ErrorMessage);
						}
						else
						{
							string title = loc.Get("LogonFailedTitle", "Invalid Account");
							MessageBoxPlus.Show(this, errorMessage, title, MessageBoxButtons.OK, MessageBoxIcon.None);
							// A failed logon always leaves the account marked invalid.
							validated = false;
						}
					}
				}
				finally
				{
					// Runs even when a check throws, so the page is never left disabled with a
					// wait cursor.
					this.Enabled = true;
					this.Cursor = Cursors.Default;
				}
			}

			return validated;
		}

		/// <summary>
		/// Click the test account button.
		/// </summary>
		void buttonTest_Click(object sender, System.EventArgs e)
		{
			if(TestValid())
				this.manager.ShowMessageBox("Account settings are valid.", "Account Settings", MessageBoxButtons.OK, MessageBoxIcon.None);
			
			UpdateUI();
		}

		/// <summary>
		/// The control has changed.
		/// </summary>
		void ctrlServiceAccount1_OnChange(object sender, EventArgs e)
		{
			// Any edit makes the last check stale, so Next or Test must check again.
			validated = false;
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
		private void InitializeComponent()
		{
			this.ctrlServiceAccount1 = new CtrlServiceAccount();
			this.buttonTest = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// ctrlServiceAccount1
			// 
			this.ctrlServiceAccount1.Location = new System.Drawing.Point(21, 6);
			this.ctrlServiceAccount1.Name = "ctrlServiceAccount1";
			this.ctrlServiceAccount1.Size = new System.Drawing.Size(447, 204);
			this.ctrlServiceAccount1.TabIndex = 0;
			this.ctrlServiceAccount1.AccountChanged += new System.EventHandler(this.ctrlServiceAccount1_OnChange);
			// 
			// buttonTest
			// 
			this.buttonTest.AutoSize = true;
			this.buttonTest.Location = new System.Drawing.Point(180, 216);
			this.buttonTest.Name = "buttonTest";
			this.buttonTest.Size = new System.Drawing.Size(81, 23);
			this.buttonTest.TabIndex = 1;
			this.buttonTest.Text = "Test Account";
			this.buttonTest.UseVisualStyleBackColor = true;
			this.buttonTest.Click += new System.EventHandler(this.buttonTest_Click);
			// 
			// ServiceAccountPage
			// 
			this.Controls.Add(this.buttonTest);
			this.Controls.Add(this.ctrlServiceAccount1);
			this.Name = "ServiceAccountPage";
			this.Title = "Select the Windows account for WelleTec services";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private WelleTec.Tools.Service.CtrlServiceAccount ctrlServiceAccount1;
		/// <summary>Required designer variable.</summary>
		private System.ComponentModel.IContainer components = null;
		private Button buttonTest;
		#endregion
	}
}
