/*
 * Log entry viewer that treats the entry's message as an Exception and shows it in an
 * ExceptionViewer titled as given.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Fax.Diagnostics;
using Fax.WinForms.Properties;

namespace Fax.WinForms {
	public class LogExceptionViewer : ILogEntryViewer {
		public void ShowEntry(IWin32Window owner, string title, LogEntry entry) {
			new ExceptionViewer() {Text = title, Exception = (Exception) entry.Message}.Show(owner);
		}

		public Image GetImage() {
			return Resources.Error;
		}
	}
}
