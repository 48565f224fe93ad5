/*
 * Declares unsigned shutdown reason codes, options and types. Major reasons are multiples of
 * 0x10000, while minor reasons are small values below 0x10000, so a major and a minor reason never
 * share bits and can be joined with OR; for example Application | Hung gives 0x00040005.
 */
using System;

namespace WelleTec.Tools
{
	[CLSCompliant(false)]
	public enum WindowsShutdownMajorReason : uint
	{
		Application		= 0x00040000,
		Hardware		= 0x00010000,
		LegacyApi		= 0x00070000,
		OperatingSystem	= 0x00020000,
		Other			= 0x00000000,
		Power			= 0x00060000,
		Software		= 0x00030000,
		System			= 0x00050000,
	}

	[CLSCompliant(false)]
	public enum WindowsShutdownMinorReason : uint
	{
		BlueScreen				= 15,
		CordUnplugged			= 11,
		Disk					= 7,
		Environment				= 12,
		HardwareDriver			= 13,
		Hotfix					= 17,
		Hung					= 5,
		Installation			= 2,
		Maintenance				= 1,
		MMC						= 25,
		NetworkConnectivity		= 20,
		NetworkCard				= 9,
		Other					= 0,
		OtherDriver				= 14,
		PowerSupply				= 10,
		Processor				= 8,
		Reconfig				= 4,
		Security				= 19,
		SecurityFix				= 18,
		SecurityFixUninstall	= 24,
		ServicePack				= 16,
		ServicePackUninstall	= 22,
		TermSrv					= 32,
		Unstable				= 6,
		Upgrade					= 3,
		WMI						= 21,
	}

	[CLSCompliant(false)]
	public enum WindowsShutdownOptions : uint
	{
		None		= 0,
		/// <summary>
		/// Force and ForceIfHung are separate bits, 4 and 16, so both can be set together.
		/// </summary>
		Force		= 4,
		ForceIfHung	= 16,
	}

	[CLSCompliant(false)]
	public enum WindowsShutdownType : uint
	{
		Reboot		= 2,
		PowerOff	= 8,
	}
}
