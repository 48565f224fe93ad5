using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace WelleTec.Tools.Machine
{
	/// <summary>
	/// Asks Windows to shut down or restart a computer after a timeout during which the message is shown
	/// (advapi32 InitiateSystemShutdownEx). A failure, such as a missing shutdown privilege, throws a Win32Exception.
	/// </summary>
	public static class WindowsShutdown
	{
		private const uint PlannedFlag = 0x80000000;

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool InitiateSystemShutdownEx(string machineName, string message, uint timeout, bool forceAppsClosed, bool rebootAfterShutdown, uint reason);

		public static void Shutdown(string message, TimeSpan timeout, bool forceAppsClosed, bool reboot, WindowsShutdownMajorReason majorReason, WindowsShutdownMinorReason minorReason, bool planned)
		{
			Shutdown(null, message, timeout, forceAppsClosed, reboot, majorReason, minorReason, planned);
		}

		/// <summary>Restarts the named computer after 30 seconds, for a planned reconfiguration.</summary>
		public static void Shutdown(string machineName, string message)
		{
			Shutdown(machineName, message, TimeSpan.FromSeconds(30), false, true, WindowsShutdownMajorReason.Software, WindowsShutdownMinorReason.Reconfig, true);
		}

		public static void Shutdown(string machineName, string message, TimeSpan timeout, bool forceAppsClosed, bool reboot, WindowsShutdownMajorReason majorReason, WindowsShutdownMinorReason minorReason, bool planned)
		{
			uint reason = (uint)majorReason | (uint)minorReason | (planned ? PlannedFlag : 0);
			if (!InitiateSystemShutdownEx(machineName, message, (uint)timeout.TotalSeconds, forceAppsClosed, reboot, reason))
				throw new Win32Exception(Marshal.GetLastWin32Error());
		}
	}
}
