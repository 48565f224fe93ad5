/*
 * Shutdown minor reason codes, each below 0x100, so any one can be combined with a
 * WindowsShutdownMajorReason value without overlapping bits.
 */
using System;

namespace Fax.Machine
{
	[CLSCompliant(false)]
	public enum WindowsShutdownMinorReason: uint
	{
		/// <summary>
		/// Members are listed alphabetically, not by value; TermSrv, at 0x20, is the largest.
		/// </summary>
		BlueScreen = 0x0000000F,
		CordUnplugged = 0x0000000B,
		Disk = 0x00000007,
		Environment = 0x0000000C,
		HardwareDriver = 0x0000000D,
		Hotfix = 0x00000011,
		Hung = 0x00000005,
		Installation = 0x00000002,
		Maintenance = 0x00000001,
		MMC = 0x00000019,
		NetworkConnectivity = 0x00000014,
		NetworkCard = 0x00000009,
		Other = 0x00000000,
		OtherDriver = 0x0000000E,
		PowerSupply = 0x0000000A,
		Processor = 0x00000008,
		Reconfig = 0x00000004,
		Security = 0x00000013,
		SecurityFix = 0x00000012,
		SecurityFixUninstall = 0x00000018,
		ServicePack = 0x00000010,
		ServicePackUninstall = 0x00000016,
		TermSrv = 0x00000020,
		Unstable = 0x00000006,
		Upgrade = 0x00000003,
		WMI = 0x00000015,
	}
}
