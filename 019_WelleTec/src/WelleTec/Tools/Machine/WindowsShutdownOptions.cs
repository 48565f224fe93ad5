using System;

namespace WelleTec.Tools.Machine
{
	/// <summary>
	/// Specifies options to customize a Windows shutdown operation.
	/// </summary>
	[CLSCompliant(false)]
	public enum WindowsShutdownOptions : uint
	{
		/// <summary>
		/// Specifies default behavior. The shutdown process will request that the
		/// operating system allow closure of all active processes, with a 20-second
		/// grace period by default.
		/// </summary>
		None			= 0x00000000,

		/// <summary>
		/// Specifies that the shutdown process will not request permission of the
		/// operating system to allow closure of processes, and there will be no
		/// grace period for user cancellation. The shutdown will proceed immediately,
		/// terminating user processes (including the one that requested the shutdown,
		/// if applicable).
		/// </summary>
		Force			= 0x00000004,

		/// <summary>
		/// Specifies that the operating system will force processes to terminate
		/// if they do not respond to the shutdown request.
		/// </summary>
		ForceIfHung		= 0x00000010,
	}
}
