using System;
using System.Drawing;
using System.Windows.Forms;

namespace WelleTec.Tools.UI
{
	/// <summary>
	/// DialogOk with a Cancel button beside OK. OnCancel decides whether Cancel (or Escape) closes
	/// the dialog with DialogResult.Cancel.
	/// </summary>
	public class DialogOkCancel : DialogOk
	{
		protected internal Button buttonCancel;

		public DialogOkCancel()
		{
			buttonCancel = new Button();
			buttonCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			buttonCancel.FlatStyle = FlatStyle.System;
			buttonCancel.Location = new Point(213, 9);
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Size = new Size(75, 23);
			buttonCancel.TabIndex = 2;
			buttonCancel.Text = "Cancel";
			buttonCancel.Click += buttonCancel_Click;
			acceptancePanel.Controls.Add(buttonCancel);
			CancelButton = buttonCancel;
		}

		/// <summary>
		/// Returns true to let Cancel close the dialog.
		/// </summary>
		protected virtual bool OnCancel()
		{
			return true;
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			if (OnCancel())
			{
				DialogResult = DialogResult.Cancel;
				Close();
			}
		}
	}
}
