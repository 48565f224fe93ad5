/*
 * Operation to apply to a process: stop, start or restart.
 */
namespace WelleTec.Tools.UI
{
	public enum ProcessOperation
	{
		Stop,
		Start,
		Restart
	}
}
