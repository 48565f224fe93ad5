/*
 * Shutdown kinds as separate single-bit values: reboot or power off.
 */
namespace Fax.Machine
{
	public enum WindowsShutdownType: uint
	{
		Reboot = 0x00000002,
		PowerOff = 0x00000008,
	}
}
