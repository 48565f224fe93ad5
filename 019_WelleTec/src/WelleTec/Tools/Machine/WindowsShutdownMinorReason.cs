using System;

namespace WelleTec.Tools.Machine
{
	/// <summary>
	/// Specifies a Windows shutdown minor reason code -- an extra
	/// piece of user-supplied information to tell the operating
	/// system why the shutdown is taking place.
	/// </summary>
	[CLSCompliant(false)]
	public enum WindowsShutdownMinorReason : uint
	{
		/// <summary>
		/// Minor reasons fit in the lower 16 bits, beside a major reason. Members are not listed in
		/// numeric order, and each value is explicit, so reordering the lines changes nothing.
		/// </summary>
		Other				= 0x00000000,
		Maintenance			= 0x00000001,
		Installation		= 0x00000002,
		Upgrade				= 0x00000003,
		Reconfig			= 0x00000004,
		Hung				= 0x00000005,
		Unstable			= 0x00000006,
		Disk				= 0x00000007,
		Processor			= 0x00000008,
		NetworkCard			= 0x00000009,
		PowerSupply			= 0x0000000A,
		CordUnplugged		= 0x0000000B,
		Environment			= 0x0000000C,
		HardwareDriver		= 0x0000000D,
		OtherDriver			= 0x0000000E,
		BlueScreen			= 0x0000000F,
		ServicePack			= 0x00000010,
		Hotfix				= 0x00000011,
		SecurityFix			= 0x00000012,
		SecurityFixUninstall = 0x00000018,
		ServicePackUninstall = 0x00000016,
		MMC					= 0x00000019,
		NetworkConnectivity	= 0x00000014,
		WMI					= 0x00000015,
		Security			= 0x00000013,
		TermSrv				= 0x00000020,
	}
}
