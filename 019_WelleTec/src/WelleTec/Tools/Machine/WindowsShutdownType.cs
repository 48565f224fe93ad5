using System;

namespace WelleTec.Tools.Machine
{
	/// <summary>
	/// Specifies the type of shutdown operation.
	/// </summary>
	[CLSCompliant(false)]
	public enum WindowsShutdownType : uint
	{
		/// <summary>
		/// Close all processes and restart the computer.
		/// </summary>
		Reboot			= 0x00000002,
	
		/// <summary>
		/// Close all processes and shut down, powering off the computer.
		/// </summary>
		PowerOff		= 0x00000008,
	}
}
