/*
 * How progress time is measured: absolute or by half-life.
 */
namespace WelleTec.Tools.UI
{
	public enum ProgressTimeMode
	{
		Absolute,
		HalfLife
	}
}
