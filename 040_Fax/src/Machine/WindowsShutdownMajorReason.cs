/*
 * Shutdown major reason codes; every value uses only bits 16–18, clear of the minor codes' low
 * byte.
 */
using System;

namespace Fax.Machine
{
	[CLSCompliant(false)]
	public enum WindowsShutdownMajorReason: uint
	{
		Application = 0x00040000,
		Hardware = 0x00010000,
		LegacyApi = 0x00070000,
		OperatingSystem = 0x00020000,
		Other = 0x00000000,
		Power = 0x00060000,
		Software = 0x00030000,
		System = 0x00050000,
	}
}
