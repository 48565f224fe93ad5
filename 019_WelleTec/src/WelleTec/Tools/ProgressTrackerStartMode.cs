/*
 * Declares two start modes; Manual is zero and therefore the default value.
 */
namespace WelleTec.Tools
{
	public enum ProgressTrackerStartMode
	{
		Manual		= 0,
		Automatic	= 1,
	}
}
