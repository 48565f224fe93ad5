/*
 * Two-state result telling whether a process is running.
 */
namespace Fax.Processes
{
	public enum ProcessStatus
	{
		Running,
		NotRunning,
	}
}
