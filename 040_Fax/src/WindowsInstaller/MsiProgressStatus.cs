/*
 * Folds a stream of installer progress and action events into a current tick, an expected total
 * and a status message for display. ProcessEvent ignores everything except reset events until the
 * first reset arrives. After that it updates the counters according to each event's type and keeps
 * the current tick from exceeding the total.
 */
using System;
using Fax.Localization;

namespace Fax.WindowsInstaller
{
	public class MsiProgressStatus
	{
		private int currentTick;
		private int totalExpectedTicks;
		private MsiProgressDirection direction;
		private MsiProgressExecutionState executionState;
		private int ticksPerActionData;
		private bool useTicksPerActionData;
		private int resetCount;
		/// <summary>
		/// Starts true so that no ticks are counted before a reset has set the total; IsValid
		/// reports the inverse.
		/// </summary>
		private bool waitingForReset = true;
		private string message = string.Empty;

		public MsiProgressStatus()
		{
			message = new LocalizedString(GetType(), "UnknownState", "Waiting for Installer to begin.");
		}

		public bool ProcessEvent(EventArgs e)
		{
			bool processed = false;
			if (e is MsiProgressResetEventArgs)
			{
				MsiProgressResetEventArgs o = e as MsiProgressResetEventArgs;
				// A positive total restarts counting from zero. Otherwise the current tick jumps
				// to the old total and fills the progress: with a total of 1000, a reset carrying
				// 0 sets current to 1000.
				if (o.TotalExpectedTicks > 0)
				{
					totalExpectedTicks = o.TotalExpectedTicks;
					currentTick = 0;
				}
				else
				{
					currentTick = totalExpectedTicks;
				}
				// Direction is stored for callers; the tick arithmetic below is the same in both
				// directions.
				direction = o.Direction;
				executionState = o.ExecutionState;
				// Every reset switches action-data ticking off until a new action message turns it
				// on.
				useTicksPerActionData = false;
				ticksPerActionData = 0;
				message = (executionState == MsiProgressExecutionState.BeginScript)
					? new LocalizedString(GetType(), "BeginScript", "Please wait...")
					: new LocalizedString(GetType(), "InProgress", "In progress...");
				resetCount++;
				waitingForReset = false;
				processed = true;
			}
			else if (!waitingForReset)
			{
				if (e is MsiProgressAdditionEventArgs)
				{
					MsiProgressAdditionEventArgs o = e as MsiProgressAdditionEventArgs;
					totalExpectedTicks += o.AddToTotalTicks;
					processed = true;
				}
				else if (e is MsiProgressReportEventArgs)
				{
					MsiProgressReportEventArgs o = e as MsiProgressReportEventArgs;
					currentTick += o.TicksMoved;
					processed = true;
				}
				else if (e is MsiProgressActionEventArgs)
				{
					MsiProgressActionEventArgs o = e as MsiProgressActionEventArgs;
					ticksPerActionData = o.TicksPerActionData;
					useTicksPerActionData = o.UseTicksPerActionData;
					processed = true;
				}
				else if (e is MsiActionStartEventArgs)
				{
					MsiActionStartEventArgs o = e as MsiActionStartEventArgs;
					message = o.Description;
					processed = true;
				}
				else if (e is MsiActionDataEventArgs)
				{
					// Action data counts only while the last action message enabled it, and each
					// message adds the fixed ticksPerActionData; otherwise the event is reported
					// as unprocessed.
					if (useTicksPerActionData)
					{
						currentTick += ticksPerActionData;
						processed = true;
					}
				}
			}
			// This check runs for every event, processed or not, so the total never trails the
			// current tick; total 1000 with current 1050 raises the total to 1050.
			if (currentTick > totalExpectedTicks)
			{
				totalExpectedTicks = currentTick;
			}
			return (processed);
		}

		public bool IsValid { get { return (!waitingForReset); } }
		public int ResetCount { get { return (resetCount); } }
		/// <summary>
		/// The setters bypass that check until the next ProcessEvent call.
		/// </summary>
		public int CurrentTick { get { return (currentTick); } set { currentTick = value; } }
		public int TotalExpectedTicks { get { return (totalExpectedTicks); } set { totalExpectedTicks = value; } }
		public MsiProgressDirection Direction { get { return (direction); } set { direction = value; } }
		public MsiProgressExecutionState ExecutionState { get { return (executionState); } set { executionState = value; } }
		public string Message { get { return (message); } }
	}
}
