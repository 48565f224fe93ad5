/*
 * Turns the stream of Windows Installer progress and action events into a running tick count, an
 * expected total and a status message. Until the first reset arrives, ProcessEvent ignores every
 * other event. A reset starts a phase, additions grow the total, reports and action-data events
 * advance the count, and action-start events replace the message. ResetCount counts phases, and
 * IsValid tells whether any reset has been seen.
 */
using System;
using System.Diagnostics;

namespace WelleTec.Tools.WindowsInstaller
{


    public class MsiProgressStatus
    {
        private static readonly Localizer loc = new Localizer();

        int currentTick;
        int totalExpectedTicks;
        MsiProgressDirection direction;
        MsiProgressExecutionState executionState;
        int ticksPerActionData;
        bool useTicksPerActionData;
        int resetCount;
        bool waitingForReset = true;
        string message = string.Empty;


        public MsiProgressStatus()
        {           
            // The message stays this localized waiting text until a reset or an action-start event
            // replaces it.
            message = loc.Get("UnknownState", "Waiting for Installer to begin.");
        }

        public bool ProcessEvent(EventArgs e)
        {
            bool valid = false;

            if (e is MsiProgressResetEventArgs)
            {
                MsiProgressResetEventArgs reset = e as MsiProgressResetEventArgs;
                // A positive total starts a fresh phase from zero. Otherwise the count jumps to
                // the previous total; for example, a total of 100 at tick 40 becomes tick 100 of
                // 100.
                if (reset.TotalExpectedTicks > 0)
                {
                    totalExpectedTicks = reset.TotalExpectedTicks;
                    currentTick = 0;
                }
                else
                {
                    currentTick = totalExpectedTicks;
                }
                direction = reset.Direction;
                executionState = reset.ExecutionState;
                // Per-ActionData stepping is cleared on every reset, so an action event must
                // follow before ActionData messages move the count again.
                useTicksPerActionData = false;
                ticksPerActionData = 0;

                if (executionState == MsiProgressExecutionState.BeginScript)
                    message = loc.Get("BeginScript", "Please wait...");
                else
                    message = loc.Get("InProgress", "In progress...");
                resetCount++;
                waitingForReset = false;
                valid = true;
            }
            else if (!waitingForReset)
            {
                if (e is MsiProgressAdditionEventArgs)
                {
                    MsiProgressAdditionEventArgs addition = e as MsiProgressAdditionEventArgs;
                    totalExpectedTicks += addition.AddToTotalTicks;
                    valid = true;
                }
                else if (e is MsiProgressReportEventArgs)
                {
                    MsiProgressReportEventArgs report = e as MsiProgressReportEventArgs;
                    currentTick += report.TicksMoved;
                    valid = true;
                }
                else if (e is MsiProgressActionEventArgs)
                {
                    MsiProgressActionEventArgs action = e as MsiProgressActionEventArgs;
                    ticksPerActionData = action.TicksPerActionData;
                    useTicksPerActionData = action.UseTicksPerActionData;
                    valid = true;
                }
                else if (e is MsiActionStartEventArgs)
                {
                    MsiActionStartEventArgs startAction = e as MsiActionStartEventArgs;
                    message = startAction.Description;
                    valid = true;
                }
                else if (e is MsiActionDataEventArgs && useTicksPerActionData)
                {
                    currentTick += ticksPerActionData;
                    valid = true;
                }
            }


            // Keeps the count from exceeding the total: a total of 100 at tick 95, followed by a
            // report of 10, gives 105 of 105.
            if (currentTick > totalExpectedTicks)
                totalExpectedTicks = currentTick;

            // True only when the event was applied; events before the first reset and unrecognised
            // event types return false.
            return valid;
        }
       
        public bool IsValid { [DebuggerStepThrough] get { return !waitingForReset; } }
        public int ResetCount { [DebuggerStepThrough] get { return resetCount; } }
        public int CurrentTick { [DebuggerStepThrough] get { return currentTick; } [DebuggerStepThrough] set { currentTick = value; } }
        public int TotalExpectedTicks { [DebuggerStepThrough] get { return totalExpectedTicks; } [DebuggerStepThrough] set { totalExpectedTicks = value; } }
        public MsiProgressDirection Direction { [DebuggerStepThrough] get { return direction; } [DebuggerStepThrough] set { direction = value; } }
        public MsiProgressExecutionState ExecutionState { [DebuggerStepThrough] get { return executionState; } [DebuggerStepThrough] set { executionState = value; } }
        public string Message { [DebuggerStepThrough] get { return message; } }
    }
}
