#region Using directives

using System;

#endregion

namespace WelleTec.Tools.WindowsInstaller
{
	/// <summary>
	/// Summary description for MsiProgressStatus.
	/// </summary>
	public class MsiProgressStatus
	{
		static private Localizer loc = new Localizer();

		private int currentTick;
		private int totalExpectedTicks;
		private MsiProgressDirection direction;
		private MsiProgressExecutionState executionState;
		private int ticksPerActionData;
		private bool useTicksPerActionData;
		private int resetCount;
		/// <summary>
		/// Starts true so every event except a reset is ignored until the first reset arrives;
		/// IsValid reports the inverse.
		/// </summary>
		private bool waitingForReset = true;
		private string message = string.Empty;

		public MsiProgressStatus()
		{
			message = loc.Get("UnknownState", "Waiting for Installer to begin.");
		}

		/// <summary>
		/// Given a Progress Event, return true if the event caused a change in the internal representation.
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		public bool ProcessEvent(EventArgs e)
		{
			// False when the event is ignored, including action data while ticks per action data
			// is off.
			bool isUpdated = false;

			// If we've never gotten a ResetEventArgs, we will ignore other events.
			if (e is MsiProgressResetEventArgs)
			{
				MsiProgressResetEventArgs evt = (MsiProgressResetEventArgs) e;

				// Reset progress to the beginning.
				if (evt.TotalExpectedTicks > 0)
				{
					totalExpectedTicks = evt.TotalExpectedTicks;
					currentTick = 0;
				}
				else
				{
					// A reset with zero or negative total jumps progress to the end of the
					// previous total, so the meter reads full rather than restarting.
					currentTick = totalExpectedTicks;
				}

				// How is the progress changing direction? Forward or Backward?
				direction = evt.Direction;

				// What is the Execution State?
				executionState = evt.ExecutionState;

				// Reset the ticksPerActionData counter.
				useTicksPerActionData = false;
				ticksPerActionData = 0;

				// We are going to Reset. Set default to never see another Reset.
				if (executionState == MsiProgressExecutionState.BeginScript)
				{
					message = loc.Get("BeginScript", "Please wait...");
				}
				else
				{
					message = loc.Get("InProgress", "In progress...");
				}

				// Counts resets so callers can tell that a new progress phase has begun even when
				// the totals look the same.
				this.resetCount ++;
				waitingForReset = false;
				
				// update.
				isUpdated = true;
			}
			else if (!waitingForReset)
			{
				// For the following events, we will only process them if we are not waiting for a new reset.

				if (e is MsiProgressAdditionEventArgs)
				{
					MsiProgressAdditionEventArgs evt = (MsiProgressAdditionEventArgs) e;

					// Add to the total expected ticks.
					totalExpectedTicks += evt.AddToTotalTicks;

					// update.
					isUpdated = true;

				}
				else if (e is MsiProgressReportEventArgs)
				{
					MsiProgressReportEventArgs evt = (MsiProgressReportEventArgs) e;

					// Move progress.
					currentTick += evt.TicksMoved;

					// update.
					isUpdated = true;

				}
				else if (e is MsiProgressActionEventArgs)
				{
					MsiProgressActionEventArgs evt = (MsiProgressActionEventArgs) e;

					// Set ticks per action data.
					this.ticksPerActionData = evt.TicksPerActionData;
					this.useTicksPerActionData = evt.UseTicksPerActionData;

					// update.
					isUpdated = true;

				}
				else if (e is MsiActionStartEventArgs)
				{
					MsiActionStartEventArgs evt = (MsiActionStartEventArgs) e;

					// This is the message that should be displayed on screen.
					message = evt.Description;

					// update.
					isUpdated = true;
				}
				else if (e is MsiActionDataEventArgs)
				{
					// Action data only moves the meter after an action event has turned on ticks
					// per action data; a later reset turns it off again.
					if (useTicksPerActionData)
					{
						// use the previously set ticks per action data to update the meter.
						currentTick += this.ticksPerActionData;

						// update.
						isUpdated = true;
					}
				}
			}

			// Keeps the fraction current/total at or below one: with total 100, a report of 130
			// ticks raises the total to 130 instead of overshooting.
			if (currentTick > totalExpectedTicks)
			{
				//Increase the total expected ticks if exceeded
				totalExpectedTicks = currentTick;
			}

			return isUpdated;
		}

		/// <summary>
		/// True once at least one reset has been processed; it never goes back to false.
		/// </summary>
		public bool IsValid
		{
			get { return !this.waitingForReset; }
		}

		public int ResetCount
		{
			get { return this.resetCount; }
		}


		/// <summary>
		/// The current ticks that have been moved.
		/// </summary>
		public int CurrentTick
		{
			get { return currentTick; }
			// The setter bypasses the clamp in ProcessEvent, so a value above TotalExpectedTicks
			// stays until the next event.
			set { currentTick = value; }
		}

		/// <summary>
		/// Total expected number of Ticks.
		/// </summary>
		public int TotalExpectedTicks
		{
			get { return totalExpectedTicks; }
			set { totalExpectedTicks = value; }
		}

		/// <summary>
		/// How is the progress changing? Forward or Backward?
		/// </summary>
		public MsiProgressDirection Direction
		{
			get { return direction; }
			set { direction = value; }
		}

		/// <summary>
		/// What is the Execution State?
		/// </summary>
		public MsiProgressExecutionState ExecutionState
		{
			get { return executionState; }
			set { executionState = value; }
		}

		/// <summary>
		/// Display this Message on the user's screen.
		/// </summary>
		public string Message
		{
			get { return message; }
		}
	}
}
