/*
 * Whether a service runs as a single instance or as multiple instances.
 */
namespace WelleTec.Tools.Service
{
	public enum ServiceInstanceMode
	{
		Single,
		Multiple,
	}
}
