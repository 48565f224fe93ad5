/*
 * Service start modes with explicit values 0 through 4, from Boot to Disabled.
 */
namespace WelleTec.Tools.Service
{
	public enum ServiceStartModeEx
	{
		Boot = 0,
		System = 1,
		Automatic = 2,
		Manual = 3,
		Disabled = 4,
	}
}
