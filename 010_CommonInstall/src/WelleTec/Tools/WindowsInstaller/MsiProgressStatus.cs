/*
 * Turns a stream of Windows Installer progress events into a running tick count, a total and a
 * status message. Callers pass each event to ProcessEvent in arrival order. Only reset events are
 * applied until the first reset arrives, and each reset starts a new phase that IsValid,
 * ResetCount and the tick properties then describe.
 */
using System.Diagnostics;

namespace WelleTec.Tools.WindowsInstaller
{
	public class MsiProgressStatus
	{
		private static readonly Localizer loc = new Localizer();

		private int currentTick, totalExpectedTicks, resetCount;
		private MsiProgressDirection direction;
		private MsiProgressExecutionState executionState;

		private int ticksPerActionData;
		bool useTicksPerActionData;
		/// <summary>
		/// Stays true until the first reset event, so any earlier report, addition or action
		/// message is ignored.
		/// </summary>
		bool waitingForReset = true;

		string message = string.Empty;

		public MsiProgressStatus()
		{
			message = loc.Get("UnknownState", "Waiting for Installer to begin.");
		}

		public bool ProcessEvent(System.EventArgs e)
		{
			bool ok = false;
			if (e is MsiProgressResetEventArgs)
			{
				MsiProgressResetEventArgs resetEvent = e as MsiProgressResetEventArgs;
				// A positive total starts a fresh phase at zero. A zero or negative total instead
				// sets the current tick to the old total, which shows the previous phase as
				// complete.
				if (resetEvent.TotalExpectedTicks > 0)
				{
					totalExpectedTicks = resetEvent.TotalExpectedTicks;
					currentTick = 0;
				}
				else
				{
					currentTick = totalExpectedTicks;
				}
				direction = resetEvent.Direction;
				executionState = resetEvent.ExecutionState;
				// Per-action-data ticks never carry across a reset; a new action event must turn
				// them on again.
				useTicksPerActionData = false;
				ticksPerActionData = 0;

				if (executionState == MsiProgressExecutionState.BeginScript)
					message = loc.Get("BeginScript", "Please wait...");
				else
					message = loc.Get("InProgress", "In progress...");

				resetCount++;
				waitingForReset = false;
				ok = true;
			}
			else if (!waitingForReset)
			{
				if (e is MsiProgressAdditionEventArgs)
				{
					MsiProgressAdditionEventArgs additionEvent = e as MsiProgressAdditionEventArgs;
					totalExpectedTicks += additionEvent.AddToTotalTicks;
					ok = true;
				}
				else if (e is MsiProgressReportEventArgs)
				{
					MsiProgressReportEventArgs progressEvent = e as MsiProgressReportEventArgs;
					currentTick += progressEvent.TicksMoved;
					ok = true;
				}
				else if (e is MsiProgressActionEventArgs)
				{
					MsiProgressActionEventArgs actionEvent = e as MsiProgressActionEventArgs;
					ticksPerActionData = actionEvent.TicksPerActionData;
					useTicksPerActionData = actionEvent.UseTicksPerActionData;
					ok = true;
				}
				else if (e is MsiActionStartEventArgs)
				{
					MsiActionStartEventArgs actionEvent = e as MsiActionStartEventArgs;
					message = actionEvent.Description;
					ok = true;
				}
				else if (e is MsiActionDataEventArgs && useTicksPerActionData)
				{
					// Action data moves the bar only when the last action event asked for it; for
					// example, 10 ticks per action data adds 10 on each event.
					currentTick += ticksPerActionData;
					ok = true;
				}
			}
			// Keeps the total at least as large as the current tick so the ratio never exceeds
			// one. For example, with a total of 100 and the current tick moving to 130, the total
			// is raised to 130.
			if (currentTick > totalExpectedTicks)
				totalExpectedTicks = currentTick;
			// Returns false for ignored events, including everything before the first reset and
			// action data while per-action ticks are off.
			return ok;
		}

		public bool IsValid
		{
			[DebuggerStepThrough]
			get { return !waitingForReset; }
		}

		public int ResetCount
		{
			[DebuggerStepThrough()]
			get { return resetCount; }
		}
		/// <summary>
		/// These setters write the fields directly, without the clamp that ProcessEvent applies.
		/// </summary>
		public int CurrentTick
		{
			[DebuggerStepThrough()]
			get { return currentTick; }
			[DebuggerStepThrough()]
			set { currentTick = value; }
		}

		public int TotalExpectedTicks
		{
			[DebuggerStepThrough()]
			get { return totalExpectedTicks; }
			[DebuggerStepThrough()]
			set { totalExpectedTicks = value; }
		}
		public MsiProgressDirection Direction
		{
			[DebuggerStepThrough()]
			get { return direction; }
			[DebuggerStepThrough()]
			set { direction = value; }
		}

		public MsiProgressExecutionState ExecutionState
		{
			[DebuggerStepThrough()]
			get { return executionState; }
			[DebuggerStepThrough()]
			set { executionState = value; }
		}
		public string Message
		{
			[DebuggerStepThrough]
			get { return message; }
		}
	}

}
