/*
 * Shutdown option flags; Force and ForceIfHung occupy separate bits.
 */
namespace Fax.Machine
{
	public enum WindowsShutdownOptions: uint
	{
		None = 0,
		Force = 0x00000004,
		ForceIfHung = 0x00000010,
	}
}
