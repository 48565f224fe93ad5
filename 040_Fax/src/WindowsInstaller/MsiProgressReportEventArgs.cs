/*
 * Progress message of type 2: the number of ticks to add to MsiProgressStatus's current position.
 */
namespace Fax.WindowsInstaller
{
	public class MsiProgressReportEventArgs : MsiProgressEventArgs
	{
		private readonly int ticksMoved;

		public MsiProgressReportEventArgs(int ticksMoved)
		{
			this.ticksMoved = ticksMoved;
		}

		public int TicksMoved { get { return (ticksMoved); } }
	}
}
