using System;

namespace Fax.WindowsInstaller
{
	/// <summary>
	/// A Windows Installer call that returned an error code, kept in <see cref="Result"/>.
	/// </summary>
	[Serializable]
	public class MsiException : Exception
	{
		public MsiException(string message, int result)
			: base(message)
		{
			Result = result;
		}

		public int Result { get; private set; }

		/// <summary>The call succeeded but a restart is needed to finish it.</summary>
		public bool RebootRequired
		{
			get { return Result == (int)MsiCommonExitCode.RebootRequired; }
		}

		/// <summary>The user cancelled the installation.</summary>
		public bool UserCanceled
		{
			get { return Result == (int)MsiCommonExitCode.UserCanceled; }
		}
	}
}
