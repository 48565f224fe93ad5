/*
 * Shows a log entry as formatted text in a StringViewer titled by the caller; it supplies no
 * image, so GetImage returns null.
 */
using System;
using System.Windows.Forms;
using Fax.Diagnostics;

namespace Fax.WinForms
{
	public class LogStringViewer : ILogEntryViewer
	{
		public void ShowEntry(IWin32Window owner, string title, LogEntry entry)
		{
			StringViewer viewer = new StringViewer();
			viewer.Text = title;
			viewer.String = entry.ToString("msg|" + Environment.NewLine + Environment.NewLine + "url");
			viewer.Show(owner);
		}

		public System.Drawing.Image GetImage()
		{
			return null;
		}
	}
}
