/*
 * Turns a stream of Windows Installer progress events into a position, currentTick out of
 * totalExpectedTicks, plus a status message. A reset event starts a new phase, and all other
 * events are ignored until the first reset. Addition events enlarge the total and report events
 * move the position forward. Action events set how many ticks each ActionData event adds, and
 * ActionStart events replace the message. ProcessEvent returns whether the event was used, and at
 * the end of every call it raises the total to at least the current tick.
 */
using System;
using System.Diagnostics;

using Fax.Localization;

namespace Fax.WindowsInstaller {

    /// <summary>
    /// Adds ticks to the expected total without moving the current position.
    /// </summary>
    public class MsiProgressAdditionEventArgs : MsiProgressEventArgs
    {
        private readonly int addToTotalTicks;

        public MsiProgressAdditionEventArgs(int addToTotalTicks)
        {
            this.addToTotalTicks = addToTotalTicks;
        }

        public int AddToTotalTicks {
            get {
                return this.addToTotalTicks;
            }
        }
    }

    /// <summary>
    /// Moves the current position forward by TicksMoved.
    /// </summary>
    public class MsiProgressReportEventArgs : MsiProgressEventArgs
    {
        private readonly int ticksMoved;

        public MsiProgressReportEventArgs(int ticksMoved)
        {
            this.ticksMoved = ticksMoved;
        }

        public int TicksMoved {
            get {
                return this.ticksMoved;
            }
        }
    }

    /// <summary>
    /// Starts a new progress phase with a new total, a direction and an execution state.
    /// </summary>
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

        public int TotalExpectedTicks {
            get {
                return this.totalExpectedTicks;
            }
        }

        public MsiProgressDirection Direction {
            get {
                return this.direction;
            }
        }

        public MsiProgressExecutionState ExecutionState {
            get {
                return this.executionState;
            }
        }

    }

    public class MsiProgressStatus
    {
        private int currentTick;
        private int totalExpectedTicks;
        private MsiProgressDirection direction;
        private MsiProgressExecutionState executionState;
        private string message = string.Empty;

        private int ticksPerActionData;
        private bool useTicksPerActionData;

        private int resetCount = 0;
        /// <summary>
        /// IsValid reports false until the first reset event arrives.
        /// </summary>
        private bool waitingForReset = true;

        public MsiProgressStatus()
        {
            this.message = new LocalizedString(GetType(),
                "UnknownState",
                "Waiting for Installer to begin.");
        }

        public bool ProcessEvent(EventArgs e)
        {
            bool isValid = false;

            if (e is MsiProgressResetEventArgs)
            {
                MsiProgressResetEventArgs r = e as MsiProgressResetEventArgs;

                // A positive total restarts the phase at 0; a total of 0 or less keeps the old
                // total and jumps to its end, so total 100 and current 40 become current 100.
                if (r.TotalExpectedTicks > 0)
                {
                    this.totalExpectedTicks = r.TotalExpectedTicks;
                    this.currentTick = 0;
                }
                else
                    this.currentTick = this.totalExpectedTicks;

                this.direction = r.Direction;
                this.executionState = r.ExecutionState;

                // This clears the per-ActionData step, so ActionData events from the previous
                // phase do not move the new one.
                this.useTicksPerActionData = false;
                this.ticksPerActionData = 0;

                if (this.executionState == MsiProgressExecutionState.BeginScript)
                    this.message = new LocalizedString(GetType(),
                        "BeginScript",
                        "Please wait...");
                else
                    this.message = new LocalizedString(GetType(),
                        "InProgress",
                        "In progress...");

                this.resetCount++;
                this.waitingForReset = false;

                isValid = true;
            }
            else if (!this.waitingForReset)
            {
                if (e is MsiProgressAdditionEventArgs)
                {
                    MsiProgressAdditionEventArgs r = e as MsiProgressAdditionEventArgs;

                    // The added value can be negative; with total 100 and current 90, adding -20
                    // gives 80, and the clamp below then raises the total to 90.
                    this.totalExpectedTicks += r.AddToTotalTicks;
                    isValid = true;
                }
                else if (e is MsiProgressReportEventArgs)
                {
                    MsiProgressReportEventArgs r = e as MsiProgressReportEventArgs;

                    this.currentTick += r.TicksMoved;
                    isValid = true;
                }
                else if (e is MsiProgressActionEventArgs)
                {
                    MsiProgressActionEventArgs r = e as MsiProgressActionEventArgs;

                    this.ticksPerActionData = r.TicksPerActionData;
                    this.useTicksPerActionData = r.UseTicksPerActionData;
                    isValid = true;
                }
                else if (e is MsiActionStartEventArgs)
                {
                    MsiActionStartEventArgs r = e as MsiActionStartEventArgs;

                    this.message = r.Description;
                    isValid = true;
                }
                else if (e is MsiActionDataEventArgs && this.useTicksPerActionData)
                {
                    this.currentTick += this.ticksPerActionData;
                    isValid = true;
                }
            }

            // This keeps the position from running past the end; current 95 of 100 plus a report
            // of 10 gives 105 of 105.
            if (this.currentTick > this.totalExpectedTicks)
                this.totalExpectedTicks = this.currentTick;

            return isValid;
        }

        //-------------------------------------------------------------------------------------------------
        // Properties
        //-------------------------------------------------------------------------------------------------

        public bool IsValid
        {
            [DebuggerStepThrough]
            get {
                return !this.waitingForReset;
            }
        }

        public int ResetCount
        {
            [DebuggerStepThrough]
            get
            {
                return this.resetCount;
            }
        }

        public int CurrentTick
        {
            [DebuggerStepThrough]
            get {
                return this.currentTick;
            }

            [DebuggerStepThrough]
            set {
                this.currentTick = value;
            }
        }

        public int TotalExpectedTicks
        {
            [DebuggerStepThrough]
            get {
                return this.totalExpectedTicks;
            }

            [DebuggerStepThrough]
            set {
                this.totalExpectedTicks = value;
            }
        }

        public MsiProgressDirection Direction
        {
            [DebuggerStepThrough]
            get {
                return this.direction;
            }

            [DebuggerStepThrough]
            set {
                this.direction = value;
            }
        }

        public MsiProgressExecutionState ExecutionState
        {
            [DebuggerStepThrough]
            get {
                return this.executionState;
            }

            [DebuggerStepThrough]
            set {
                this.executionState = value;
            }
        }

        public string Message
        {
            [DebuggerStepThrough]
            get {
                return this.message;
            }
        }
    }
}
