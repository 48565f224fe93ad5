/*
 * Progress message of type 3: a tick count that MsiProgressStatus adds to its expected total.
 */
namespace Fax.WindowsInstaller
{
	public class MsiProgressAdditionEventArgs : MsiProgressEventArgs
	{
		private readonly int addToTotalTicks;

		public MsiProgressAdditionEventArgs(int addToTotalTicks)
		{
			this.addToTotalTicks = addToTotalTicks;
		}

		public int AddToTotalTicks { get { return (addToTotalTicks); } }
	}
}
