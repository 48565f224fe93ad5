/*
 * Displays a log entry whose message must be a FileInfo in a Dialog that holds a FileInfoViewer
 * and a close bar, with the File image.
 */
using System.Windows.Forms;
using System.IO;
using Fax.Diagnostics;

namespace Fax.WinForms
{
	public class LogFileInfoViewer : ILogEntryViewer
	{
		public void ShowEntry(IWin32Window owner, string title, LogEntry entry)
		{
			FileInfo fi = (FileInfo) entry.Message;
			FileInfoViewer fiv = new FileInfoViewer();
			fiv.Item = fi;

			new Dialog(title, fiv, new DialogBarClose()).Show(owner);
		}

		public System.Drawing.Image GetImage()
		{
			return Properties.Resources.File;
		}
	}
}
