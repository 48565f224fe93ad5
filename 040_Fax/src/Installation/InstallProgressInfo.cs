using System;

namespace Fax.Installation
{
	/// <summary>
	/// Progress of an <see cref="InstallTransaction"/>: the whole run in ticks, and the installer
	/// currently running. Read through <see cref="InstallProgressEventArgs"/>.
	/// </summary>
	public class InstallProgressInfo
	{
		private int completedTicks;

		/// <summary>Starts a new run expecting <paramref name="totalExpectedTicks"/> ticks in all.</summary>
		public void Initialize(string summary, int totalExpectedTicks)
		{
			Summary = summary;
			TotalExpectedTicks = totalExpectedTicks;
			completedTicks = 0;
			ItemName = null;
			ItemExpectedTicks = 0;
			ItemTicks = 0;
			ItemAction = null;
			ItemDetail = null;
		}

		/// <summary>Counts the current item as done with all its expected ticks.</summary>
		public void ItemCompleted()
		{
			completedTicks += ItemExpectedTicks;
			ItemTicks = 0;
			ItemExpectedTicks = 0;
		}

		public string Summary { get; set; }

		public int TotalExpectedTicks { get; private set; }

		/// <summary>Ticks of the completed items plus those of the current item, up to its expected ticks.</summary>
		public int TotalTicks
		{
			get { return completedTicks + Math.Min(ItemTicks, ItemExpectedTicks); }
		}

		public int TotalPercentage
		{
			get { return Percentage(TotalTicks, TotalExpectedTicks); }
		}

		public string ItemName { get; set; }

		public int ItemExpectedTicks { get; set; }

		public int ItemTicks { get; set; }

		public int ItemPercentage
		{
			get { return Percentage(ItemTicks, ItemExpectedTicks); }
		}

		public string ItemAction { get; set; }

		public string ItemDetail { get; set; }

		private static int Percentage(int ticks, int expected)
		{
			return expected <= 0 ? 0 : Math.Min(100, ticks * 100 / expected);
		}
	}
}
