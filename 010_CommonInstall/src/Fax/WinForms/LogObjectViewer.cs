/*
 * Shows any log entry's message object in a property viewer dialog titled by the caller, with the
 * Object resource as its image.
 */
using System.Windows.Forms;
using Fax.Diagnostics;

namespace Fax.WinForms
{
	public class LogObjectViewer : ILogEntryViewer
	{
		public void ShowEntry(IWin32Window owner, string title, LogEntry entry)
		{
			PropertyViewerDialog viewer = new PropertyViewerDialog();
			viewer.Text = title;
			viewer.ItemOfInterest = entry.Message;
			viewer.Show(owner);
		}

		public System.Drawing.Image GetImage()
		{
			return Properties.Resources.Object;
		}
	}
}
