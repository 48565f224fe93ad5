/*
 * Shows a log entry whose message must be an exception in an ExceptionViewer titled by the caller,
 * with the Error resource as its image.
 */
using System.Windows.Forms;
using Fax.Text;
using Fax.Diagnostics;

namespace Fax.WinForms
{
	public class LogExceptionViewer : ILogEntryViewer
	{
		public void ShowEntry(IWin32Window owner, string title, LogEntry entry)
		{
			ExceptionViewer viewer = new ExceptionViewer();
			Exceptional x = (Exceptional) (System.Exception) entry.Message;

			viewer.Text = title;
			viewer.Exception = x;
			viewer.Show(owner);
		}

		public System.Drawing.Image GetImage()
		{
			return Properties.Resources.Error;
		}
	}
}
