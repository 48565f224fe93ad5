// Stand-in for Interop.IWshRuntimeLibrary (COM "Windows Script Host Object Model", wshom.ocx):
// WshShell and IWshShortcut, only the members Fax.Installation.Shortcut calls. Windows Script Host
// is not available here, so saving a shortcut reports it as missing.
using System;

namespace IWshRuntimeLibrary
{
	public interface IWshShortcut
	{
		string TargetPath { get; set; }
		string Arguments { get; set; }
		string WorkingDirectory { get; set; }
		string IconLocation { get; set; }
		string Description { get; set; }
		string FullName { get; }
		void Save();
	}

	public class WshShell
	{
		public object CreateShortcut(string pathLink)
		{
			return new Shortcut(pathLink);
		}

		private class Shortcut : IWshShortcut
		{
			public Shortcut(string fullName) { FullName = fullName; }
			public string TargetPath { get; set; }
			public string Arguments { get; set; }
			public string WorkingDirectory { get; set; }
			public string IconLocation { get; set; }
			public string Description { get; set; }
			public string FullName { get; private set; }

			public void Save()
			{
				throw new PlatformNotSupportedException("Windows Script Host (WScript.Shell) is not available to save the shortcut '" + FullName + "'.");
			}
		}
	}
}
