using System;
using System.Drawing;
using System.Windows.Forms;

namespace WelleTec.Tools.UI
{
	/// <summary>
	/// Dialog with an OK button in a panel along the bottom. OnOK decides whether a click on OK
	/// closes the dialog with DialogResult.OK.
	/// </summary>
	public class DialogOk : Dialog
	{
		protected internal Panel acceptancePanel;
		protected internal Button buttonOk;

		public DialogOk()
		{
			acceptancePanel = new Panel();
			buttonOk = new Button();
			acceptancePanel.SuspendLayout();
			SuspendLayout();
			buttonOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			buttonOk.FlatStyle = FlatStyle.System;
			buttonOk.Location = new Point(132, 9);
			buttonOk.Name = "buttonOk";
			buttonOk.Size = new Size(75, 23);
			buttonOk.TabIndex = 1;
			buttonOk.Text = "OK";
			buttonOk.Click += buttonOk_Click;
			acceptancePanel.Controls.Add(buttonOk);
			acceptancePanel.Dock = DockStyle.Bottom;
			acceptancePanel.Name = "acceptancePanel";
			acceptancePanel.Size = new Size(294, 44);
			Controls.Add(acceptancePanel);
			AcceptButton = buttonOk;
			acceptancePanel.ResumeLayout(false);
			ResumeLayout(false);
		}

		/// <summary>
		/// Returns true to let OK close the dialog.
		/// </summary>
		protected virtual bool OnOK()
		{
			return true;
		}

		private void buttonOk_Click(object sender, EventArgs e)
		{
			if (OnOK())
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}
	}
}
