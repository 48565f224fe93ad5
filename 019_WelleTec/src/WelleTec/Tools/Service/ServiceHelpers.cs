/*
 * Three OK/Cancel dialogs for the service tools. DlgCredentials collects a username and a
 * confirmed password, and it can hold a password supplied by the caller without showing it.
 * DlgCustomCommand parses a number the user types and accepts it only inside the custom command
 * range. DlgServiceAccount keeps no state of its own and forwards every property and its
 * validation to an embedded CtrlServiceAccount. In each dialog, OnOK returns whether the input
 * passed its check and OnCancel returns true. Set properties before the dialog loads, because each
 * OnLoad reads them to build its text.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Security;
using Microsoft.Win32;
using WelleTec.Tools.UI;

namespace WelleTec.Tools.Service
{
    // Dialog control that prompts the user for Windows account credentials
    //
    public class DlgCredentials : DialogOkCancel
	{
        /// <summary>
        /// Template holding a {0} placeholder, copied from the prompt label so that OnLoad formats
        /// from the original text rather than from an already formatted label.
        /// </summary>
        string strPrompt;
        string strServer = "localhost";
        /// <summary>
        /// Password given through the Password setter. The getter returns it instead of the text
        /// boxes while bUseSavedPassword is true.
        /// </summary>
        string strSavedPassword = null;
        /// <summary>
        /// Cleared by any edit to either password box, so typing replaces the supplied password.
        /// </summary>
        bool bUseSavedPassword = false;

		private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Label labelPrompt;
        private System.Windows.Forms.TextBox textUsername;
        private System.Windows.Forms.RadioButton radioLocalSystem;
        private System.Windows.Forms.RadioButton radioAccount;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.TextBox textPassword2;
        private System.Windows.Forms.Label labelPassword2;
        private System.Windows.Forms.TextBox textPassword1;
        private System.Windows.Forms.Label labelPassword1;

        public DlgCredentials()
		{
			InitializeComponent();

            // Must come after InitializeComponent, because that is where the label gets its
            // template text.
            strPrompt = labelPrompt.Text;

            bUseSavedPassword = false;
		}


        /////////////////////////////////////////////////////////////////////////////
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


        /////////////////////////////////////////////////////////////////////////////
        #region Properties
		public string Server
        {
            get { return (strServer); }
            set { strServer = value; }
        }

		public string Username
		{
			get { return textUsername.Text.Trim(); }
            // Null becomes an empty box. The getter trims too, so ' admin ' reads back as 'admin'.
            set { textUsername.Text = value != null ? value.Trim() : ""; }
		}

		public string Password
		{
			// Returns the caller-supplied password until the user edits either box, and after that
			// the text typed in the first box.
			get { return !bUseSavedPassword ? textPassword1.Text : strSavedPassword; }
			set
			{
                if (value != null)
                {
                    // Blank filler makes both boxes look filled and equal without showing the real
                    // value.
                    textPassword1.Text = "               ";
                    textPassword2.Text = "               ";
                    strSavedPassword = value;
                    // Set after the box assignments because those raise TextChanged, and its
                    // handlers clear this flag. In the other order the saved password would be
                    // dropped at once.
                    bUseSavedPassword = true;
                }
                else
                {
                    textPassword1.Text = "";
                    textPassword2.Text = "";
                    bUseSavedPassword = false;
                }
			}
        }
        #endregion


        /////////////////////////////////////////////////////////////////////////////
		#region Generated code
		private void InitializeComponent()
		{
            this.textPassword1 = new System.Windows.Forms.TextBox();
            this.textUsername = new System.Windows.Forms.TextBox();
            this.labelPassword1 = new System.Windows.Forms.Label();
            this.labelPrompt = new System.Windows.Forms.Label();
            this.radioLocalSystem = new System.Windows.Forms.RadioButton();
            this.radioAccount = new System.Windows.Forms.RadioButton();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.textPassword2 = new System.Windows.Forms.TextBox();
            this.labelPassword2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // textPassword1
            // 
            this.textPassword1.Location = new System.Drawing.Point(132, 116);
            this.textPassword1.Name = "textPassword1";
            this.textPassword1.PasswordChar = '*';
            this.textPassword1.Size = new System.Drawing.Size(152, 20);
            this.textPassword1.TabIndex = 6;
			this.textPassword1.Text = "";
            this.textPassword1.TextChanged += new System.EventHandler(this.textPassword1_TextChanged);
            // 
            // textUsername
            // 
            this.textUsername.Location = new System.Drawing.Point(132, 84);
            this.textUsername.Name = "textUsername";
            this.textUsername.Size = new System.Drawing.Size(152, 20);
            this.textUsername.TabIndex = 3;
			this.textUsername.Text = "";
            // 
            // labelPassword1
            // 
            this.labelPassword1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelPassword1.Location = new System.Drawing.Point(28, 116);
            this.labelPassword1.Name = "labelPassword1";
            this.labelPassword1.Size = new System.Drawing.Size(88, 16);
            this.labelPassword1.TabIndex = 5;
            this.labelPassword1.Text = "Password:";
            this.labelPassword1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelPrompt
            // 
            this.labelPrompt.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelPrompt.Location = new System.Drawing.Point(12, 12);
            this.labelPrompt.Name = "labelPrompt";
            this.labelPrompt.Size = new System.Drawing.Size(240, 32);
            this.labelPrompt.TabIndex = 0;
            this.labelPrompt.Text = "Enter the name and password of an account with permissions for {0}.";
            // 
            // radioLocalSystem
            // 
            this.radioLocalSystem.Location = new System.Drawing.Point(12, 52);
            this.radioLocalSystem.Name = "radioLocalSystem";
            this.radioLocalSystem.Size = new System.Drawing.Size(176, 16);
            this.radioLocalSystem.TabIndex = 1;
            this.radioLocalSystem.Text = "Local System account";
            this.radioLocalSystem.CheckedChanged += new System.EventHandler(this.radioLocalSystem_CheckedChanged);
            // 
            // radioAccount
            // 
            this.radioAccount.Location = new System.Drawing.Point(12, 84);
            this.radioAccount.Name = "radioAccount";
            this.radioAccount.Size = new System.Drawing.Size(96, 16);
            this.radioAccount.TabIndex = 2;
            this.radioAccount.Text = "This account:";
            this.radioAccount.CheckedChanged += new System.EventHandler(this.radioAccount_CheckedChanged);
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Location = new System.Drawing.Point(292, 84);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(72, 22);
            this.buttonBrowse.TabIndex = 4;
            this.buttonBrowse.Text = "Browse...";
            // 
            // textPassword2
            // 
            this.textPassword2.Location = new System.Drawing.Point(132, 148);
            this.textPassword2.Name = "textPassword2";
            this.textPassword2.PasswordChar = '*';
            this.textPassword2.Size = new System.Drawing.Size(152, 20);
            this.textPassword2.TabIndex = 8;
			this.textPassword2.Text = "";
            this.textPassword2.TextChanged += new System.EventHandler(this.textPassword2_TextChanged);
            // 
            // labelPassword2
            // 
            this.labelPassword2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelPassword2.Location = new System.Drawing.Point(28, 148);
            this.labelPassword2.Name = "labelPassword2";
            this.labelPassword2.Size = new System.Drawing.Size(88, 16);
            this.labelPassword2.TabIndex = 7;
            this.labelPassword2.Text = "Confirm Password:";
            this.labelPassword2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // DlgCredentials
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(378, 220);
            this.Controls.Add(this.textUsername);
            this.Controls.Add(this.textPassword1);
            this.Controls.Add(this.labelPassword2);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.radioAccount);
            this.Controls.Add(this.radioLocalSystem);
            this.Controls.Add(this.labelPrompt);
            this.Controls.Add(this.labelPassword1);
            this.Controls.Add(this.textPassword2);
            this.Name = "DlgCredentials";
            this.Text = "Authorization";
            this.Controls.SetChildIndex(this.textPassword2, 0);
            this.Controls.SetChildIndex(this.labelPassword1, 0);
            this.Controls.SetChildIndex(this.labelPrompt, 0);
            this.Controls.SetChildIndex(this.radioLocalSystem, 0);
            this.Controls.SetChildIndex(this.radioAccount, 0);
            this.Controls.SetChildIndex(this.buttonBrowse, 0);
            this.Controls.SetChildIndex(this.labelPassword2, 0);
            this.Controls.SetChildIndex(this.textPassword1, 0);
            this.Controls.SetChildIndex(this.textUsername, 0);
            this.ResumeLayout(false);

        }
        #endregion


        /////////////////////////////////////////////////////////////////////////////
        #region Event handlers
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!DesignMode)
            {
                string strName = "local computer";
                // A null or empty server reads as 'local computer'. Server 'srv1' gives
                // '...permissions for 'srv1'.' The default 'localhost' is shown in quotes.
                if (strServer != null && strServer.Length > 0)
                {
                    strName = "'" + strServer + "'";
                }
                labelPrompt.Text = string.Format(strPrompt, strName);

                UpdateControls();
            }
        }

        private void UpdateControls()
        {
            // Every account field follows radioAccount. With neither radio checked, which is how
            // the designer leaves them, all of these fields are disabled.
            labelPassword1.Enabled = labelPassword2.Enabled = radioAccount.Checked;
            textPassword1.Enabled = textPassword2.Enabled = textUsername.Enabled = buttonBrowse.Enabled = radioAccount.Checked;
        }

        private void textPassword1_TextChanged(object sender, System.EventArgs e)
        {
            bUseSavedPassword = false;
        }

        private void textPassword2_TextChanged(object sender, System.EventArgs e)
        {
            bUseSavedPassword = false;
        }

        /// <summary>
        /// Both radio handlers refresh, since switching raises CheckedChanged on each button.
        /// </summary>
        private void radioLocalSystem_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdateControls();
        }

        private void radioAccount_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdateControls();
        }

        protected override bool OnOK()
        {
            bool bValidated = false;

            // Check that passwords are matched.
            //
            if (bUseSavedPassword || (string.Compare(textPassword1.Text, textPassword2.Text) == 0))
            {
                bValidated = true;
            }
            else
            {
                MessageBoxPlus.Show(this, "Passwords do not match.", Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            return bValidated;
        }

        protected override bool OnCancel()
        {
            return true;
        }
        #endregion

    }




    // Dialog control that prompts user for a custom control command number
    //
	public class DlgCustomCommand : WelleTec.Tools.UI.DialogOkCancel
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;

		private System.ComponentModel.Container components = null;
        /// <summary>
        /// Zero means no command is chosen, and UpdateControls shows it as an empty box.
        /// </summary>
        int iCommand;
        private System.Windows.Forms.TextBox textCommand;
        
        public DlgCustomCommand()
		{
			InitializeComponent();
            
            iCommand = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /////////////////////////////////////////////////////////////////////////////
        #region Event handlers
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!DesignMode)
            {
                UpdateControls();
            }
        }
        #endregion


        /////////////////////////////////////////////////////////////////////////////
        private void UpdateControls()
        {
            // The Command setter does not refresh the box, so a value set after load is not shown
            // until this runs again.
            textCommand.Text = iCommand != 0 ? iCommand.ToString() : "";
        }

        /////////////////////////////////////////////////////////////////////////////
        public int Command
        {
            get { return (iCommand);  }
            set { iCommand = value; }
        }


        /////////////////////////////////////////////////////////////////////////////
        #region Generated code
		private void InitializeComponent()
		{
            this.textCommand = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // textCommand
            // 
            this.textCommand.Location = new System.Drawing.Point(176, 56);
            this.textCommand.Name = "textCommand";
            this.textCommand.Size = new System.Drawing.Size(68, 20);
            this.textCommand.TabIndex = 2;
			this.textCommand.Text = "";
            this.tooltipForm.SetToolTip(this.textCommand, "Custom command is sent to the service.  It is up to each service to determine how" +
                    " custom commands are handled and what they do.");
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(224, 32);
            this.label1.TabIndex = 0;
            this.label1.Text = "CAUTION: Do not use custom commands unless you are sure of the consequences!";
            // 
            // label2
            // 
            this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label2.Location = new System.Drawing.Point(17, 60);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(151, 20);
            this.label2.TabIndex = 1;
            this.label2.Text = "Enter command (128 to 255)";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // DlgCustomCommand
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(258, 140);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textCommand);
            this.Name = "DlgCustomCommand";
            this.Text = "Custom Command";
            this.Controls.SetChildIndex(this.textCommand, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.ResumeLayout(false);

        }
        #endregion


        /////////////////////////////////////////////////////////////////////////////
        #region Event handlers
        protected override bool OnOK()
		{
            bool bValidated = false;
            try
            {
                // int.Parse throws on empty or non-numeric text and on a number too large for int.
                // The catch below handles those together with the range failure.
                iCommand = int.Parse(textCommand.Text);
                // The bounds come from ManagerCommand, but the error text names 128 and 255, so
                // the two must change together.
                if (iCommand < (int)ManagerCommand.FirstCustom || iCommand > (int)ManagerCommand.LastCustom)
                {
                    throw new ApplicationException("Command must be between 128 and 255");
                }
                bValidated = true;
            }
            catch (Exception e)
            {
                MessageBoxPlus.Show(this, e.Message, "Invalid Value", 
                    MessageBoxButtons.OK, MessageBoxIcon.Stop);
                // Reset and redisplay, so a rejected entry such as 'abc' leaves Command at 0 and
                // the box empty.
                iCommand = 0;
                UpdateControls();
            }

            return (bValidated);
        }

        protected override bool OnCancel()
        {
            return (true);
        }
        #endregion

    }




	// Dialog control that prompts user to choose a Windows service account
	//
	public class DlgServiceAccount : WelleTec.Tools.UI.DialogOkCancel
	{
        private System.ComponentModel.Container components = null;
        private CtrlServiceAccount serviceAccountCtrl;
        private System.Windows.Forms.Label labelPrompt;


        /////////////////////////////////////////////////////////////////////////////
        public DlgServiceAccount()
		{
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so that serviceAccountCtrl exists before these
        /// assignments.
        /// </summary>
        public DlgServiceAccount(string strServer, ServiceAccount serviceAccountType, 
            string strUsername, string strPassword, bool bPrevalidate) : this()
        {
            serviceAccountCtrl.Server = strServer;

            serviceAccountCtrl.AccountType = serviceAccountType;
            // Username is passed on only for a User account. For other account types the control
            // keeps its own value.
            if (serviceAccountType == ServiceAccount.User)
            {
                serviceAccountCtrl.Username = strUsername;
            }
            serviceAccountCtrl.Password = strPassword;
            serviceAccountCtrl.Prevalidate = bPrevalidate;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }



        /////////////////////////////////////////////////////////////////////////////
        #region Event handlers
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!DesignMode)
            {
                string strMachineName = serviceAccountCtrl.Server;
                string strTitle = (strMachineName != null && strMachineName.Length > 0) ? strMachineName : "Local Computer";
                // Appends to the current title, so a title T on server 'srv1' becomes 'T (srv1)',
                // and an empty server gives 'T (Local Computer)'.
                Text += " (" + strTitle + ")";
            }
        }
        protected override void OnShown(PaintEventArgs e)
        {
            base.OnShown(e);
            // With Prevalidate set, the control's check runs as soon as the dialog is shown,
            // before the user presses OK.
            if (Prevalidate && !DesignMode)
            {
                serviceAccountCtrl.CheckValid(true);
            }
        }
        #endregion


        /////////////////////////////////////////////////////////////////////////////
        #region Properties
        public string Server
        {
            get { return serviceAccountCtrl.Server; }
            set { serviceAccountCtrl.Server = value; }
        }

        public ServiceAccount AccountType
        {
            get { return serviceAccountCtrl.AccountType; }
            set { serviceAccountCtrl.AccountType = value; }
        }

        public string Username
        {
            get { return serviceAccountCtrl.Username; }
            set { serviceAccountCtrl.Username = value; }
        }

        public string Password
        {
            get { return serviceAccountCtrl.Password; }
            set { serviceAccountCtrl.Password = value; }
        }

        public bool Prevalidate
        {
            get { return serviceAccountCtrl.Prevalidate; }
            set { serviceAccountCtrl.Prevalidate = value; }
        }

        public string Instructions
        {
            get { return serviceAccountCtrl.Instructions; }
            set { serviceAccountCtrl.Instructions = value; }
        }
        #endregion


        /////////////////////////////////////////////////////////////////////////////
        #region Generated code
        private void InitializeComponent()
        {
            this.labelPrompt = new System.Windows.Forms.Label();
            this.serviceAccountCtrl = new CtrlServiceAccount();
            this.acceptancePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(332, 9);
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(251, 9);
            // 
            // acceptancePanel
            // 
            this.acceptancePanel.Location = new System.Drawing.Point(0, 194);
            this.acceptancePanel.Size = new System.Drawing.Size(419, 44);
            // 
            // labelPrompt
            // 
            this.labelPrompt.Location = new System.Drawing.Point(16, 12);
            this.labelPrompt.Name = "labelPrompt";
            this.labelPrompt.Size = new System.Drawing.Size(344, 16);
            this.labelPrompt.TabIndex = 12;
            this.labelPrompt.Text = "Select the Windows account this service will use.";
            // 
            // serviceAccountCtrl
            // 
            this.serviceAccountCtrl.Instructions = null;
            this.serviceAccountCtrl.Location = new System.Drawing.Point(11, 21);
            this.serviceAccountCtrl.Name = "serviceAccountCtrl";
            this.serviceAccountCtrl.Size = new System.Drawing.Size(395, 172);
            this.serviceAccountCtrl.TabIndex = 5;
            // 
            // DlgServiceAccount
            // 
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(419, 238);
            this.Controls.Add(this.serviceAccountCtrl);
            this.Name = "DlgServiceAccount";
            this.Controls.SetChildIndex(this.acceptancePanel, 0);
            this.Controls.SetChildIndex(this.serviceAccountCtrl, 0);
            this.acceptancePanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion


        /////////////////////////////////////////////////////////////////////////////
        #region Event handlers
        protected override bool OnOK()
        {
            // Acceptance is left entirely to the control's check, with the same argument used when
            // prevalidating.
            return serviceAccountCtrl.CheckValid(true);
        }

        protected override bool OnCancel()
        {
            return (true);
        }
        #endregion

    }
}
