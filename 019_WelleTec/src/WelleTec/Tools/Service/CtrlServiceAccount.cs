using System;
using System.Drawing;
using System.ServiceProcess;
using System.Windows.Forms;
using WelleTec.Tools.UI;

namespace WelleTec.Tools.Service
{
	/// <summary>
	/// Picks the Windows account a service runs under: Local System, Local Service or Network
	/// Service (shown with ShowNewBuiltInAccounts), or a named account with its password typed
	/// twice. CheckValid tests the entries, telling the user what is wrong when asked to.
	/// </summary>
	public class CtrlServiceAccount : UserControl
	{
		private readonly Label labelInstructions = new Label();
		private readonly RadioButton radioLocalSystem = new RadioButton();
		private readonly RadioButton radioLocalService = new RadioButton();
		private readonly RadioButton radioNetworkService = new RadioButton();
		private readonly RadioButton radioAccount = new RadioButton();
		private readonly TextBox textUsername = new TextBox();
		private readonly TextBox textPassword1 = new TextBox();
		private readonly TextBox textPassword2 = new TextBox();
		private readonly Label labelPassword1 = new Label();
		private readonly Label labelPassword2 = new Label();
		private bool showNewBuiltInAccounts = true;

		public CtrlServiceAccount()
		{
			SuspendLayout();
			Place(labelInstructions, "", 0, 0, 390);
			labelInstructions.Height = 30;
			Place(radioLocalSystem, "&Local System account", 8, 34, 250);
			Place(radioLocalService, "Local &Service account", 8, 56, 250);
			Place(radioNetworkService, "&Network Service account", 8, 78, 250);
			Place(radioAccount, "&This account:", 8, 102, 110);
			Place(textUsername, "", 130, 100, 200);
			Place(labelPassword1, "Password:", 24, 128, 100);
			Place(textPassword1, "", 130, 126, 200);
			Place(labelPassword2, "Confirm password:", 24, 154, 100);
			Place(textPassword2, "", 130, 152, 200);
			textPassword1.PasswordChar = textPassword2.PasswordChar = '*';
			radioLocalSystem.Checked = true;
			foreach (Control c in Controls)
			{
				if (c is RadioButton)
					((RadioButton)c).CheckedChanged += delegate { UpdateControls(); OnAccountChanged(); };
				else if (c is TextBox)
					c.TextChanged += delegate { OnAccountChanged(); };
			}
			Name = "CtrlServiceAccount";
			Size = new Size(395, 180);
			ResumeLayout(false);
			UpdateControls();
		}

		private void Place(Control control, string text, int x, int y, int width)
		{
			control.Text = text;
			control.Location = new Point(x, y);
			control.Width = width;
			control.TabIndex = Controls.Count;
			Controls.Add(control);
		}

		private void UpdateControls()
		{
			radioLocalService.Visible = radioNetworkService.Visible = showNewBuiltInAccounts;
			textUsername.Enabled = textPassword1.Enabled = textPassword2.Enabled =
				labelPassword1.Enabled = labelPassword2.Enabled = radioAccount.Checked;
		}

		private void OnAccountChanged()
		{
			if (AccountChanged != null)
				AccountChanged(this, EventArgs.Empty);
		}

		public event EventHandler AccountChanged;

		/// <summary>The computer the account is for; null or empty means this one.</summary>
		public string Server { get; set; }

		/// <summary>Kept for the owner, which checks the account as soon as it is shown.</summary>
		public bool Prevalidate { get; set; }

		public string Instructions
		{
			get { return labelInstructions.Text; }
			set { labelInstructions.Text = value ?? ""; }
		}

		public bool ShowNewBuiltInAccounts
		{
			get { return showNewBuiltInAccounts; }
			set { showNewBuiltInAccounts = value; UpdateControls(); }
		}

		public ServiceAccount AccountType
		{
			get
			{
				if (radioAccount.Checked) return ServiceAccount.User;
				if (radioLocalService.Checked) return ServiceAccount.LocalService;
				if (radioNetworkService.Checked) return ServiceAccount.NetworkService;
				return ServiceAccount.LocalSystem;
			}
			set
			{
				radioAccount.Checked = value == ServiceAccount.User;
				radioLocalService.Checked = value == ServiceAccount.LocalService;
				radioNetworkService.Checked = value == ServiceAccount.NetworkService;
				radioLocalSystem.Checked = value == ServiceAccount.LocalSystem;
			}
		}

		public string Username
		{
			get { return textUsername.Text.Trim(); }
			set { textUsername.Text = value != null ? value.Trim() : ""; }
		}

		public string Password
		{
			get { return textPassword1.Text; }
			set { textPassword1.Text = textPassword2.Text = value ?? ""; }
		}

		/// <summary>
		/// A built-in account is always valid; a named account needs a user name and matching
		/// passwords. With showErrors the problem is shown to the user.
		/// </summary>
		public bool CheckValid(bool showErrors)
		{
			string problem = null;
			if (AccountType == ServiceAccount.User)
			{
				if (Username.Length == 0)
					problem = "Enter the name of the account.";
				else if (textPassword1.Text != textPassword2.Text)
					problem = "The passwords you typed do not match.";
			}
			if (problem != null && showErrors)
				MessageBoxPlus.Show(this, problem, "Service Account", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			return problem == null;
		}
	}
}
