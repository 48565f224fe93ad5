/*
 * Declares a callback that receives only the ProgressTracker instance, with no sender or event
 * arguments.
 */
namespace WelleTec.Tools
{
	public delegate void ProgressTrackerEventHandler(ProgressTracker tracker);
}
