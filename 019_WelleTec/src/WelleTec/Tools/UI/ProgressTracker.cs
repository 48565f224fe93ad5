/*
 * Handler type taking a ProgressTracker, plus whether tracking starts manually or automatically.
 */
namespace WelleTec.Tools.UI
{
	public delegate void ProgressTrackerEventHandler(ProgressTracker tracker);

	public enum ProgressTrackerStartMode
	{
		Manual,
		Automatic
	}
}
