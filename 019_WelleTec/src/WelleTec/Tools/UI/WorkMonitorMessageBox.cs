/*
 * Message box signature; MessageBox.Show with owner, text, caption, buttons and icon fits it.
 */
using System.Windows.Forms;

namespace WelleTec.Tools.UI
{
	public delegate DialogResult WorkMonitorMessageBox(Form owner, string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon);
}
