/*
 * Dialog that asks how a service authenticates: with its Windows account or with a user name and
 * password. The two radio buttons hold the choice. Auth reads and writes it and keeps the text
 * boxes enabled only while the user option is chosen.
 */
using System.Drawing;
using System.Windows.Forms;
using WelleTec.Tools.Credentials;

namespace WelleTec.Tools.UI
{
	/// <summary>
	/// Asks for the account a service uses on the WelleTec server: the Windows (NT) account the
	/// service runs as, or a WelleTec user name and password.
	/// </summary>
	public class DlgWelleTecAccount : DialogOkCancel
	{
		private readonly RadioButton radioNT = new RadioButton();
		private readonly RadioButton radioUser = new RadioButton();
		private readonly TextBox textUsername = new TextBox();
		private readonly TextBox textPassword = new TextBox();

		public DlgWelleTecAccount()
		{
			radioNT.SetBounds(12, 12, 320, 20);
			radioNT.Text = "Use the service's &Windows account";
			radioUser.SetBounds(12, 36, 320, 20);
			radioUser.Text = "Use this &WelleTec user:";
			Label labelUsername = new Label { Text = "User name:", Bounds = new Rectangle(30, 64, 90, 20) };
			Label labelPassword = new Label { Text = "Password:", Bounds = new Rectangle(30, 92, 90, 20) };
			textUsername.SetBounds(126, 62, 180, 20);
			textPassword.SetBounds(126, 90, 180, 20);
			textPassword.PasswordChar = '*';
			// This keeps the text boxes in step with user clicks. The Auth setter sets them too,
			// because setting Checked to its current value raises no event.
			radioUser.CheckedChanged += delegate { textUsername.Enabled = textPassword.Enabled = radioUser.Checked; };
			Controls.AddRange(new Control[] { radioNT, radioUser, labelUsername, textUsername, labelPassword, textPassword });
			ClientSize = new Size(320, 164);
			Text = "WelleTec Account";
			// The dialog starts on the Windows account with one radio button checked and the text
			// boxes disabled.
			Auth = WelleTecCredentialsAuth.NT;
		}

		public DlgWelleTecAccount(string server, WelleTecCredentialsAuth auth, string username, string password)
			: this()
		{
			if (!string.IsNullOrEmpty(server))
				Text += " (" + server + ")";
			Auth = auth;
			Username = username;
			Password = password;
		}

		public WelleTecCredentialsAuth Auth
		{
			get { return radioUser.Checked ? WelleTecCredentialsAuth.User : WelleTecCredentialsAuth.NT; }
			set
			{
				radioUser.Checked = value == WelleTecCredentialsAuth.User;
				radioNT.Checked = !radioUser.Checked;
				textUsername.Enabled = textPassword.Enabled = radioUser.Checked;
			}
		}

		public string Username
		{
			// The user name is trimmed, but the password is not, because spaces in a password
			// count.
			get { return textUsername.Text.Trim(); }
			// Null becomes an empty string here and in Password, so the getters never return null.
			set { textUsername.Text = value ?? ""; }
		}

		public string Password
		{
			get { return textPassword.Text; }
			set { textPassword.Text = value ?? ""; }
		}
	}
}
