using System;

namespace Fax.WindowsInstaller
{
	/// <summary>
	/// Base class for Windows Installer message events. A handler sets <see cref="Handled"/> to mark
	/// the message as processed.
	/// </summary>
	public abstract class MsiEventArgs : EventArgs
	{
		public bool Handled { get; set; }
	}
}
