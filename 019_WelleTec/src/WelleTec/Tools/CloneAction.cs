/*
 * Declares five numbered choices, 0 through 4, with Normal as the zero default.
 */
namespace WelleTec.Tools
{
	public enum CloneAction
	{
		Normal			= 0,
		Skip			= 1,
		ForceValue		= 2,
		ShallowCopy		= 3,
		SkipToChildren	= 4,
	}
}
