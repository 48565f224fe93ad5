/*
 * Log entry viewer that shows the entry formatted by a "msg", blank lines, "url" pattern in a
 * StringViewer; GetImage returns null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Fax.Diagnostics;

namespace Fax.WinForms {
	public class LogStringViewer : ILogEntryViewer {
		public void ShowEntry(IWin32Window owner, string title, LogEntry entry) {
			StringViewer viewer = new StringViewer();
			viewer.Text = title;
			viewer.String = entry.ToString("msg|" + Environment.NewLine + Environment.NewLine + "url");
			viewer.Show(owner);
		}

		public Image GetImage() {
			return null;
		}
	}
}
