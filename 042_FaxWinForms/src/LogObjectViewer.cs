/*
 * Log entry viewer that shows the entry's message object in a PropertyViewerDialog titled as
 * given.
 */
using System.Drawing;
using System.Windows.Forms;
using Fax.Diagnostics;
using Fax.WinForms.Properties;

namespace Fax.WinForms {
	public class LogObjectViewer : ILogEntryViewer {
		public void ShowEntry(IWin32Window owner, string title, LogEntry entry) {
			new PropertyViewerDialog {Text = title, ItemOfInterest = entry.Message}.Show(owner);
		}

		public Image GetImage() {
			return Resources.Object;
		}
	}
}
