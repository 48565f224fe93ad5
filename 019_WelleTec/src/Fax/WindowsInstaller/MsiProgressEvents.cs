namespace Fax.WindowsInstaller
{
	/// <summary>Event data for when progress messages from <seealso cref="MsiWrapper.Message.Progress"/> are received about adding ticks to the expected total action ticks.</summary>
	public class MsiProgressAdditionEventArgs : MsiProgressEventArgs
	{
		/// <summary>
		/// Can be added to the running total by any later event, so the total can grow during an
		/// action.
		/// </summary>
		private readonly int addToTotalTicks;

		/// <summary>Creates an instance of the event data to communicate the specified number of ticks to add to the expected total action ticks.</summary>
		/// <param name="addToTotalTicks"><para>The number of ticks to add to the expected total action ticks.</para></param>
		public MsiProgressAdditionEventArgs(int addToTotalTicks)
		{
			this.addToTotalTicks = addToTotalTicks;
		}

		/// <summary>The number of ticks to add to the expected total action ticks.</summary>
		public int AddToTotalTicks { get { return addToTotalTicks; } }
	}

	/// <summary>Event data for when progress messages from <seealso cref="MsiWrapper.Message.Progress"/> are received about reporting ticks as action data.</summary>
	public class MsiProgressReportEventArgs : MsiProgressEventArgs
	{
		private readonly int ticksMoved;

		/// <summary>Creates an instance of the event data to communicate the specified number of ticks moved by action data.</summary>
		/// <param name="ticksMoved"><para>The number of ticks moved by the action data.</para></param>
		public MsiProgressReportEventArgs(int ticksMoved)
		{
			this.ticksMoved = ticksMoved;
		}

		/// <summary>The number of ticks moved by the action data.</summary>
		public int TicksMoved { get { return ticksMoved; } }
	}

	/// <summary>Event data for when progress messages from <seealso cref="MsiWrapper.Message.Progress"/> are received about reseting the progress information.</summary>
	public class MsiProgressResetEventArgs : MsiProgressEventArgs
	{
		private readonly int totalExpectedTicks;
		private readonly MsiProgressDirection direction;
		private readonly MsiProgressExecutionState executionState;

		/// <summary>Creates an instance of the event data to communicate the specified total number of expected ticks to complete, the direction and execution state of the progress messages.</summary>
		/// <param name="totalExpectedTicks"><para>The number of expected ticks to complete, zero if unknown.</para></param>
		/// <param name="direction">The direction of the progress.</param>
		/// <param name="executionState">The execution state of the progress.</param>
		public MsiProgressResetEventArgs(int totalExpectedTicks, MsiProgressDirection direction, MsiProgressExecutionState executionState)
		{
			this.totalExpectedTicks = totalExpectedTicks;
			this.direction = direction;
			this.executionState = executionState;
		}

		/// <summary>The number of expected ticks to complete, zero if unknown.</summary>
		public int TotalExpectedTicks { get { return totalExpectedTicks; } }

		/// <summary>The direction of the progress.</summary>
		public MsiProgressDirection Direction { get { return direction; } }

		/// <summary>The execution state of the progress.</summary>
		public MsiProgressExecutionState ExecutionState { get { return executionState; } }
	}

	/// <summary>Status of progress messages.</summary>
	public class MsiProgressStatus
	{
		/// <summary>
		/// Not clamped at zero; a negative move is added as given.
		/// </summary>
		private int currentTick;
		private int totalExpectedTicks;
		private MsiProgressDirection direction;
		private MsiProgressExecutionState executionState;
		private int ticksPerActionData;
		private bool useTicksPerActionData;
		private int resetCount;
		/// <summary>
		/// Starts true so that only a reset event is accepted until the installer has sent one.
		/// </summary>
		private bool waitingForReset = true;

		private string message = string.Empty;


		/// <summary>Instantiates an object that stores the progress message status and calculates values for a progress bar.</summary>
		public MsiProgressStatus()
		{
			// Shown until the first reset event replaces it.
			this.message = (string)new Fax.Localization.LocalizedString(this.GetType(), "UnknownState", "Waiting for Installer to begin.");
		}

		/// <summary>Processes an event missive and updates its status accordingly.</summary>
		/// <param name="e"><para>The event to process and use for updating its status.</para></param>
		/// <returns><c>true</c> if the event was valid and processed, <c>false</c> otherwise.</returns>
		public bool ProcessEvent(System.EventArgs e)
		{
			bool isValidEvent = false;
			if (e is MsiProgressResetEventArgs)
			{
				var args = e as MsiProgressResetEventArgs;
				// A positive total starts a fresh count from zero; zero means the total is
				// unknown, so the bar is shown as already full at the last known total.
				if (args.TotalExpectedTicks > 0)
				{
					totalExpectedTicks = args.TotalExpectedTicks;
					currentTick = 0;
				}
				else
				{
					currentTick = totalExpectedTicks;
				}

				direction = args.Direction;
				executionState = args.ExecutionState;

				useTicksPerActionData = false;
				ticksPerActionData = 0;

				// The message depends on the new execution state, so it must be set after the
				// state is copied from the event.
				message = (string)(executionState == MsiProgressExecutionState.BeginScript
					? new Fax.Localization.LocalizedString(this.GetType(), "BeginScript", "Please wait...")
					: new Fax.Localization.LocalizedString(this.GetType(), "InProgress", "In progress..."));

				resetCount++;
				// Clearing this flag is what lets the other event kinds update the status from now
				// on.
				waitingForReset = false;
				isValidEvent = true;
			}
			else if (!waitingForReset)
			{
				// Everything else is only valid once we have sync'd with Installer by receiving a Reset.
				if (e is MsiProgressAdditionEventArgs)
				{
					var args = e as MsiProgressAdditionEventArgs;
					totalExpectedTicks += args.AddToTotalTicks;
					isValidEvent = true;
				}
				else if (e is MsiProgressReportEventArgs)
				{
					var args = e as MsiProgressReportEventArgs;
					currentTick += args.TicksMoved;
					isValidEvent = true;
				}
				else if (e is MsiProgressActionEventArgs)
				{
					var args = e as MsiProgressActionEventArgs;
					ticksPerActionData = args.TicksPerActionData;
					useTicksPerActionData = args.UseTicksPerActionData;
					isValidEvent = true;
				}
				else if (e is MsiActionStartEventArgs)
				{
					var args = e as MsiActionStartEventArgs;
					message = args.Description;
					isValidEvent = true;
				}
				else if (e is MsiActionDataEventArgs)
				{
					// Action data only moves the bar when the last action info asked for it;
					// otherwise the event is ignored and reported as not processed.
					if (useTicksPerActionData)
					{
						currentTick += ticksPerActionData;
						isValidEvent = true;
					}
				}
			}

			// Keeps the ratio of current to total at or below one, for example 120 ticks against a
			// total of 100 raises the total to 120.
			if (currentTick > totalExpectedTicks)
			{
				totalExpectedTicks = currentTick;
			}

			return isValidEvent;
		}

		/// <summary>The instance has been reset with valid data since being initialized or reset.</summary>
		public bool IsValid
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return !waitingForReset; }
		}

		/// <summary>The number of times <seealso cref="MsiProgressResetEventArgs"/> have been received and processed since initialization.</summary>
		public int ResetCount
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return resetCount; }
		}

		/// <summary>The number of ticks expected to be completed when process is 100% done. May change with new process actions.</summary>
		public int TotalExpectedTicks
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return totalExpectedTicks; }
			[System.Diagnostics.DebuggerStepThrough]
			set { totalExpectedTicks = value; }
		}

		/// <summary>The number of ticks that have occured. Resets per action.</summary>
		public int CurrentTick
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return currentTick; }
			[System.Diagnostics.DebuggerStepThrough]
			set { currentTick = value; }
		}

		/// <summary>The direction of the progess bar. Resets per action.</summary>
		public MsiProgressDirection Direction
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return direction; }
			[System.Diagnostics.DebuggerStepThrough]
			set { direction = value; }
		}

		/// <summary>The state of execution in the process since last action reset.</summary>
		public MsiProgressExecutionState ExecutionState
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return executionState; }
			[System.Diagnostics.DebuggerStepThrough]
			set { executionState = value; }
		}

		/// <summary>The localized message associated with the current state of the msi installation process in human terms.</summary>
		public string Message { [System.Diagnostics.DebuggerStepThrough] get { return message; } }
	}
}
