using System;

namespace WelleTec.Tools.Machine
{
	/// <summary>
	/// Specifies a Windows shutdown major reason code -- an extra
	/// piece of user-supplied information to tell the operating
	/// system why the shutdown is taking place.
	/// </summary>
	[CLSCompliant(false)]
	public enum WindowsShutdownMajorReason : uint
	{
		/// <summary>
		/// Major reasons occupy the upper 16 bits and minor reasons the lower 16, so the two are
		/// ORed together. For example, Software | Upgrade gives 0x00030003.
		/// </summary>
		Other		= 0x00000000,
		Hardware	= 0x00010000,
		OperatingSystem = 0x00020000,
		Software	= 0x00030000,
		Application	= 0x00040000,
		System		= 0x00050000,
		Power		= 0x00060000,
		LegacyApi	= 0x00070000,
	}
}
