using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using WelleTec.Tools;
using WelleTec.Tools.ControlPanel;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.UI;
using System.ServiceProcess;
using WelleTec.Tools.Credentials;

namespace WelleTec.Tools.Service
{
	/// <summary>
	/// Provides a base class for launcher control panels.  The fundamental
	/// user interface for setting launcher options is provided in the base
	/// class.  Here there are some extra bits which facility the
	/// configuration of service accounts.	
	/// </summary>
	/// <remarks>
	/// Launcher control panels are a type of launcher settings editor which
	/// can be launched from the service manager's LaunchCommandSettingsEditor property.
	/// See the Launcher class for more information.
	/// </remarks>
	public class ServiceControlPanel : ControlPanelFrame
	{
		/// <summary>
		/// Required designer variable.	
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button buttonWelleTecAccount;
		private System.Windows.Forms.Button buttonServiceAccount;
		protected Manager manager;
		private WelleTec.Tools.Credentials.WelleTecCredentials credWelleTec;
		private WelleTec.Tools.Credentials.ServiceCredentials credServiceNew;
		private bool bShowWelleTecAccountButton = true;
		private bool bShowServiceAccountButton = true;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		protected Controller controller;
		/// <summary>
		/// Stays Stopped until SetManager reads the real state. OnOK uses it to decide whether to
		/// restart the service.
		/// </summary>
		private ServiceControllerStatus stateInitial = ServiceControllerStatus.Stopped;
		
		/// <summary>
		/// Creates a service control panel.
		/// </summary>
		public ServiceControlPanel()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
			// Created here so that SetManager can configure it before the form loads.
			controller = new Controller();
		}

		/// <summary>
		/// Sets a pointer to the manager.  Call after control panel
		/// is created but before Load()	
		/// </summary>
		/// <param name="manager"></param>
		/// <remarks>
		/// Subclasses will override this method to do other initializations,
		/// but remember to call the base class.
		/// </remarks>
		public virtual void SetManager(Manager manager)
		{
			this.manager = manager;
			
			// Set banner title & icon
			Text = manager.ControlPanelTitle;
			Icon = manager.ServiceIcon;
			
			// Set timeout
			controller.SetService(manager.State.ServiceHostName, manager.ServiceName, manager.ServiceDisplayName, manager.State.ServiceTimeout);

			// Captured once, before any apply stops the service, so OnOK still knows whether the
			// service was running when the panel opened.
			stateInitial = controller.State;
			credWelleTec = new WelleTecCredentials(manager.Settings.WelleTecCredentials);
			// Account edits go to these separate objects. Comparing them with the manager's
			// settings is how an account change is detected.
			credServiceNew = new ServiceCredentials(manager.Settings.ServiceCredentials);

		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		protected override void OnLoad(EventArgs args)
		{
			base.OnLoad(args);
			UpdateAccountButtons();
		}

		/// <summary>
		/// Permit only service control panel pages
		/// </summary>
		/// <param name="page"></param>
		/// <param name="strDisplayName"></param>
		/// <returns></returns>
		protected override bool OnLoadedPage(ControlPanelPage page, string strDisplayName)
		{
			// Pages of any other type are rejected, and OnAddPage's cast relies on this.
			return page is ServiceControlPanelPage;
		}

		protected override void OnAddPage(ControlPanelPage page, string strDisplayName)
		{
			((ServiceControlPanelPage) page).SetManager(manager);
		}

		/// <summary>
		/// Called when user clicks ok.  
		/// </summary>
		/// <returns></returns>
		protected override bool OnOK()
		{
			bool b = base.OnOK();
			if (b)
			{
				ServiceStartModeEx mode = manager.ServiceStartModeActual;
				// The service is restarted if it was running when the panel opened, or if its
				// start mode is Automatic even though it was stopped.
				bool bRunning = (stateInitial == ServiceControllerStatus.Running || mode == ServiceStartModeEx.Automatic);
				
				if (bRunning && CanStart())
				{					
					// Service was running when we started...go from stopped to running
					// by sending service start
					this.Enabled = false;
					string strError = string.Empty;
					// The form is left disabled after this attempt whether or not the start
					// succeeds.
					if (!controller.SetServiceState(ServiceControllerStatus.Running, this, ref strError))
					{
						MessageBoxPlus.Show(this, string.Format("Changes made in the control panel have been saved but the service was not started.\n\n{0}", strError),
							"Service Not Started", 
							MessageBoxButtons.OK, 
							MessageBoxIcon.Exclamation);
					} 

				}

				// Tell the user that the service wasn't started because it wasn't set up to
				// automatically start
				if (!bRunning && mode != ServiceStartModeEx.Automatic)
				{
					MessageBoxPlus.Show(this, string.Format("Changes made in the control panel have been saved but the service will not be started at this time because its startup mode is set to '{0}'.",
						mode.ToString()), 
						"Service Not Started", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			return b;
		}

		protected override bool OnApply(bool bClosing)
		{
			bool bApplied = base.OnApply(bClosing);
			if (bApplied)
			{
				// A service that is not installed always goes through the save and the install
				// below, even when nothing is dirty.
				bool bExists = manager.IsServiceInstalled();
				if (!bExists || IsDirty())
				{
					bool bCommitSettings = false;
					
					// Must be able to stop the service
					if (bExists && RequiresStopBeforeSave())
					{
						if (controller.TestService())
						{
							this.Enabled = false;
							bool bWaitToStop = false;
							// The stop is retried for as long as the user answers Yes. Answering
							// No leaves bCommitSettings false, so nothing is saved.
							do
							{
								bWaitToStop = false;
								bCommitSettings = controller.SetServiceState(ServiceControllerStatus.Stopped, this);
								if (!bCommitSettings)
								{
									DialogResult result = MessageBoxPlus.Show(this,
										string.Format("The {0} service has not stopped in a timely manner, which may indicate a problem with the service.\n\nChanges made in the control panel cannot be saved until the service is stopped.  You can choose to give the service more time to stop; otherwise, all changes will be discarded.\n\nWould you like to give the service more time to respond?",
										manager.ServiceDisplayName), 
										"Service Not Responding", 
										MessageBoxButtons.YesNo, 
										MessageBoxIcon.Exclamation);
									
									bWaitToStop = result == DialogResult.Yes;
								}
							}
							while(bWaitToStop);

							// When the form is closing it stays disabled.
							if (!bClosing)
								this.Enabled = true;
						}
						else
						{
							// bCommitSettings stays false here, so the settings are not saved.
							controller.ServiceProblem(this, 
								string.Format("The state of the {0} service is unknown so changes made in the control panel cannot be saved.", manager.ServiceDisplayName), null);
						}
					}
					else
					{
						bCommitSettings = true;
					}

					// We're either able to commit or settings are okay as-is	
					if (bCommitSettings)
					{
						// Fire OnSaveSettings
						bApplied = SaveSettings(true);
						// Install runs only after the settings are saved. It reinstalls when the
						// service is absent or the service account has changed.
						if (bApplied)
						{
							// Install the service if necessary
							if (!bExists || !manager.CompareServiceCredentials(credServiceNew))
							{						
								InstallService(true);
							}
						} 
						else
							Enabled = true;
					}
			
				}

			} 
			return bApplied;
		}
		
		/// <summary>
		/// Load the settings from the registry.  If bEnableErrorDialog is true,
		/// an exception dialog will be shown if there is a problem.  
		/// This function will force the control panel to close if there
		/// is a problem.	
		/// </summary>
		/// <returns></returns>
		protected sealed override bool LoadSettings(bool bEnableErrorDialog)
		{
			bool b = false;
			try
			{
				// The registry is read before the base load so that pages see current values. Any
				// exception makes this return false, whether or not a dialog is shown.
				manager.Settings.LoadRegistry(manager.ServiceRegKey, false);
				b = base.LoadSettings(bEnableErrorDialog);
			}
			catch (Exception e) 
			{
				if (bEnableErrorDialog)
				{
					MessageBoxPlus.ShowDetails(this, "A problem occurred while trying to load the settings.\n\nThe control panel will be closed because it cannot function properly without the settings.", EzTrace.FormatException(e, true), false, "Settings Error");
				}
			}
			return b;
		}	

		protected sealed override bool SaveSettings(bool bEnableErrorDialog)
		{
			bool b = false;
			try
			{
				// Settings are written to the registry only if the base save succeeded.
				b = base.SaveSettings(bEnableErrorDialog);
				if (b)
				{
					manager.Settings.Save(manager.ServiceRegKey);
				}
			}
			catch (Exception e) 
			{
				b = false;
				// The specific message is shown only for an ERROR data value of "CONCURRENCY". A
				// missing, empty or other value gets the generic message.
				if (bEnableErrorDialog)
					MessageBoxPlus.ShowDetails(this, 
                        e.Data["ERROR"] == null || string.IsNullOrEmpty(e.Data["ERROR"].ToString()) ? 
                        "A problem occurred while trying to save the settings." :
                        e.Data["ERROR"].ToString() == "CONCURRENCY" ? 
                        "Data has been changed by another user. Please close and reopen the control panel." :
                        "A problem occurred while trying to save the settings.", 
                        EzTrace.FormatException(e, true), false, "Settings Error");
			}
			return b;
		}

		/// <summary>
		/// Calls OnServiceInstall() to install the service.  If bInteractive is true
		/// user information is requested if necessary and problems are reported to the user.
		/// </summary>
		/// <param name="bInteractive"></param>
		/// <returns></returns>
		protected bool InstallService(bool bInteractive)
		{
			bool b = false;
			bool bReady = true;
			// Only User accounts need credentials. A missing or empty username, or a null
			// password, triggers the prompt. An empty password is accepted.
			if (credServiceNew.Auth == ServiceAccount.User)
			{
				if (credServiceNew.Username == null || credServiceNew.Username.Length == 0 || credServiceNew.Password == null)
				{
					if (bInteractive)
						bReady = PromptForServiceAccount(true);					
				}
			}
			
			if (bReady)
			{
				try
				{
					manager.InstallService(credServiceNew);				
					b = true;
				}
				catch(Exception e)
				{
					// A failed install discards the entered account and reverts to the saved
					// service credentials.
					credServiceNew = new ServiceCredentials(manager.Settings.ServiceCredentials);
					if (bInteractive)
					{
						MessageBoxPlus.Show(this, 
							string.Format("A problem occurred while trying to create the service.\n\nDetails: {0}", e.Message),
							"Service Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
			else if (bInteractive)
			{
				MessageBoxPlus.Show(this, 
					"The service cannot be created due to invalid account information.", 
					"Service Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			// In non-interactive mode, missing credentials return false without any message.
			return b;
		}

		/// <summary>
		/// Returns true if the service must be stopped before the settings are saved.
		/// </summary>
		/// <returns></returns>
		protected bool RequiresStopBeforeSave()
		{
			bool b = OnRequiresStopBeforeSave();
			// The results are OR-ed, so one page that needs a stop forces it.
			foreach (ServiceControlPanelPage page in pages)
				b |= page.OnRequiresStopBeforeSave();
			// A changed service account always requires a stop.
			b |= !manager.CompareServiceCredentials(credServiceNew); 
			return b;
		}

		protected bool CanStart()
		{
			// The results are AND-ed, so one page returning false prevents a start. The page
			// default is true.
			bool b = OnCanStart();
			foreach (ServiceControlPanelPage page in pages)
				b &= page.OnCanStart();
			return b;
		}

		protected override bool OnIsDirty()
		{
			// A changed service or WelleTec account counts as dirty even if no page changed.
			return base.OnIsDirty() || !manager.CompareServiceCredentials(credServiceNew) || !manager.CompareWelleTecCredentials(credWelleTec); 
		}

		protected sealed override bool IsDirty()
		{
			bool b = base.IsDirty();
			return b || manager.Settings.Compare(manager.ServiceRegKey);
		}

		protected override void OnSaveSettings()
		{
			credWelleTec.CopyTo(manager.Settings.WelleTecCredentials);
			base.OnSaveSettings();
		}

		protected override bool SettingsExist()
		{
			return WelleTec.Tools.Registry.RegistryUtil.Exists(manager.ServiceRegKey);
		}


		/// <summary>
		/// Override if you'd like control panel pages to be able to declare
		/// whether or not saving changes to options in their pages requires
		/// the service to be stopped.  Note that you will also need to
		/// call the base.  Also override OnCanStart() so control panel knows
		/// if it can restart service upon exit.
		/// </summary>
		/// <returns></returns>
		protected virtual bool OnRequiresStopBeforeSave()
		{
			return !manager.CompareServiceCredentials(credServiceNew) || !manager.CompareWelleTecCredentials(credWelleTec);
		}

		protected virtual bool OnCanStart()
		{
			return manager.IsServiceInstalled();
		}

		/// <summary>
		/// PromptForServiceAccount prompts the user for service account information.
		/// Service accounts will not run without valid credentials.	
		/// </summary>
		/// <returns></returns>
		public bool PromptForServiceAccount(bool bPrevalidate)
		{
			bool b = false;
			DlgServiceAccount dlg = new DlgServiceAccount(
				manager.State.ServiceHostName, 
				credServiceNew.Auth, 
				credServiceNew.Username,
				credServiceNew.Password, 
				bPrevalidate);
			
			// Lets the manager adjust the dialog before it is shown.
			manager.SetUpServiceAccountDialog(dlg);
			// Cancel leaves credServiceNew unchanged and returns false.
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				credServiceNew.Auth = dlg.AccountType;
				credServiceNew.Username = dlg.Username;
				credServiceNew.Password = dlg.Password;	
				b = true;
			}
			return b;
		}	

		/// <summary>
		/// Internal from buttonWelleTecAccount_Click
		/// </summary>
		public void PromptForWelleTecAccount()
		{
			WelleTec.Tools.UI.DlgWelleTecAccount dlg = new WelleTec.Tools.UI.DlgWelleTecAccount(
				manager.Settings.WelleTecServerName, 
				credWelleTec.Auth, 
				credWelleTec.Username,
				credWelleTec.Password);
				
			// Cancel leaves the WelleTec credentials unchanged.
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				credWelleTec.Auth = dlg.Auth;
				credWelleTec.Username = dlg.Username;
				credWelleTec.Password = dlg.Password;	
			}
		}

		/// <summary>
		/// Shows or hides the account buttons.
		/// </summary>
		void UpdateAccountButtons()
		{
			buttonServiceAccount.Visible = bShowServiceAccountButton;
			buttonWelleTecAccount.Visible = bShowWelleTecAccountButton;
		}

		#region User Interface
		[Browsable(true)]
		[Category("Window Style")]
		[DefaultValue(true)]
		[Description("Determines whether control panel has a WelleTec Account button.")]
		public bool WelleTecAccountButton
		{
			get { return bShowWelleTecAccountButton; }
			set 
			{ 
				// The button is updated at once, so a change after load takes effect immediately.
				bShowWelleTecAccountButton = value;
				UpdateAccountButtons();
			}
		}

		[Browsable(true)]
		[Category("Window Style")]
		[DefaultValue(true)]
		[Description("Determines whether control panel has a Service Account button.")]
		public bool ServiceAccountButton
		{
			get { return bShowServiceAccountButton; }
			set 
			{ 
				bShowServiceAccountButton = value;
				UpdateAccountButtons();
			}
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.buttonServiceAccount = new System.Windows.Forms.Button();
            this.buttonWelleTecAccount = new System.Windows.Forms.Button();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.acceptancePanel.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonApply
            // 
            this.buttonApply.Location = new System.Drawing.Point(563, 16);
            this.buttonApply.TabIndex = 6;
            this.tooltipForm.SetToolTip(this.buttonApply, "Save all the changes you have made without closing the dialog box.");
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(482, 16);
            this.buttonCancel.TabIndex = 5;
            this.tooltipForm.SetToolTip(this.buttonCancel, "Closes the dialog box without saving any changes you have made.");
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(401, 16);
            this.buttonOk.TabIndex = 4;
            this.tooltipForm.SetToolTip(this.buttonOk, "Closes the dialog box and saves any changes you have made.");
            // 
            // acceptancePanel
            // 
            this.acceptancePanel.Controls.Add(this.flowLayoutPanel1);
            this.acceptancePanel.Location = new System.Drawing.Point(0, 372);
            this.acceptancePanel.Controls.SetChildIndex(this.buttonCancel, 0);
            this.acceptancePanel.Controls.SetChildIndex(this.buttonOk, 0);
            this.acceptancePanel.Controls.SetChildIndex(this.buttonApply, 0);
            this.acceptancePanel.Controls.SetChildIndex(this.flowLayoutPanel1, 0);
            // 
            // buttonServiceAccount
            // 
            this.buttonServiceAccount.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonServiceAccount.Location = new System.Drawing.Point(3, 3);
            this.buttonServiceAccount.Name = "buttonServiceAccount";
            this.buttonServiceAccount.Size = new System.Drawing.Size(120, 23);
            this.buttonServiceAccount.TabIndex = 1;
            this.buttonServiceAccount.Text = "Service Account...";
            this.tooltipForm.SetToolTip(this.buttonServiceAccount, "Click to select the account under which the service will run.");
            this.buttonServiceAccount.Click += new System.EventHandler(this.buttonServiceAccount_Click);
            // 
            // buttonWelleTecAccount
            // 
            this.buttonWelleTecAccount.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonWelleTecAccount.Location = new System.Drawing.Point(129, 3);
            this.buttonWelleTecAccount.Name = "buttonWelleTecAccount";
            this.buttonWelleTecAccount.Size = new System.Drawing.Size(120, 23);
            this.buttonWelleTecAccount.TabIndex = 2;
            this.buttonWelleTecAccount.Text = "WelleTec Account...";
            this.tooltipForm.SetToolTip(this.buttonWelleTecAccount, "Click to select the WelleTec account which the service will use to access the Rig" +
        "htFax server.");
            this.buttonWelleTecAccount.Click += new System.EventHandler(this.buttonWelleTecAccount_Click);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.buttonServiceAccount);
            this.flowLayoutPanel1.Controls.Add(this.buttonWelleTecAccount);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(4, 14);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(391, 30);
            this.flowLayoutPanel1.TabIndex = 3;
            // 
            // ServiceControlPanel
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(648, 416);
            this.Name = "ServiceControlPanel";
            this.acceptancePanel.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion


		private void buttonServiceAccount_Click(object sender, System.EventArgs e)
		{
			// The result is ignored, and this call does not ask the dialog to prevalidate.
			PromptForServiceAccount(false);
		}

		private void buttonWelleTecAccount_Click(object sender, System.EventArgs e)
		{
			PromptForWelleTecAccount();
		}
	}
}
