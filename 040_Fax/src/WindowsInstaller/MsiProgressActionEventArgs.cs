/*
 * Progress message of type 1. It carries how many ticks each later action-data message is worth,
 * and whether MsiProgressStatus should add them; ParseMessage sets the flag only when field 3 is
 * exactly 1.
 */
namespace Fax.WindowsInstaller
{
	public class MsiProgressActionEventArgs : MsiProgressEventArgs
	{
		private readonly int ticksPerActionData;
		private readonly bool useTicksPerActionData;

		public MsiProgressActionEventArgs(int ticksPerActionData, bool useTicksPerActionData)
		{
			this.ticksPerActionData = ticksPerActionData;
			this.useTicksPerActionData = useTicksPerActionData;
		}

		public int TicksPerActionData { get { return (ticksPerActionData); } }
		public bool UseTicksPerActionData { get { return (useTicksPerActionData); } }
	}
}
