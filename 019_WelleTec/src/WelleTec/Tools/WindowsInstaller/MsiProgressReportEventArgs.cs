/*
 * Event arguments reporting the number of progress ticks moved, fixed at construction and read
 * through TicksMoved.
 */
namespace WelleTec.Tools.WindowsInstaller
{
	public class MsiProgressReportEventArgs : MsiProgressEventArgs
	{
		private readonly int ticksMoved;

		public MsiProgressReportEventArgs(int ticksMoved)
		{
			this.ticksMoved = ticksMoved;
		}

		public int TicksMoved
		{
			get { return ticksMoved; }
		}
	}
}
