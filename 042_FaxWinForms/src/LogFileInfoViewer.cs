/*
 * Log entry viewer that treats the entry's message as a FileInfo and shows it in a dialog with a
 * close bar.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Fax.Diagnostics;
using Fax.WinForms.Properties;

namespace Fax.WinForms {
	public class LogFileInfoViewer : ILogEntryViewer {
		public void ShowEntry(IWin32Window owner, string title, LogEntry entry) {
			var info = (FileInfo) entry.Message;
			var viewer = new FileInfoViewer();
			viewer.Item = info;
			new Dialog(title, viewer, new DialogBarClose()).Show(owner);
		}

		public Image GetImage() {
			return Resources.File;
		}
	}
}
