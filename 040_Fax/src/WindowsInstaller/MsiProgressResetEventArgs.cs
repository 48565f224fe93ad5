/*
 * Progress message of type 0, which restarts counting in MsiProgressStatus. ParseMessage maps
 * field 2 to the expected total, field 3 to direction (0 is forward, anything else backward) and
 * field 4 to execution state (0 is in progress, anything else begin script).
 */
namespace Fax.WindowsInstaller
{
	public class MsiProgressResetEventArgs : MsiProgressEventArgs
	{
		private readonly int totalExpectedTicks;
		private readonly MsiProgressDirection direction;
		private readonly MsiProgressExecutionState executionState;

		public MsiProgressResetEventArgs(int totalExpectedTicks, MsiProgressDirection direction, MsiProgressExecutionState executionState)
		{
			this.totalExpectedTicks = totalExpectedTicks;
			this.direction = direction;
			this.executionState = executionState;
		}

		public int TotalExpectedTicks { get { return (totalExpectedTicks); } }
		public MsiProgressDirection Direction { get { return (direction); } }
		public MsiProgressExecutionState ExecutionState { get { return (executionState); } }
	}
}
