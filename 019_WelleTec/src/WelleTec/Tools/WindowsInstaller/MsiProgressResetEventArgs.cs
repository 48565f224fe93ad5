/*
 * Carries the three values of a progress reset, namely the expected tick total, the direction and
 * the execution state, in read-only fields set once by the constructor. It derives from
 * MsiProgressEventArgs, so handlers for that base type can receive it.
 */
using System.Security;

namespace WelleTec.Tools.WindowsInstaller
{
    public class MsiProgressResetEventArgs : MsiProgressEventArgs
    {
        private readonly int totalExpectedTicks;
        private readonly MsiProgressDirection direction;
        private readonly MsiProgressExecutionState executionState;

        public MsiProgressResetEventArgs(int totalExpectedTicks, MsiProgressDirection direction, MsiProgressExecutionState executionState)
        {
            // Stored as given with no range check, so zero or negative totals pass through
            // unchanged.
            this.totalExpectedTicks = totalExpectedTicks;
            this.direction = direction;
            this.executionState = executionState;
        }

        public int TotalExpectedTicks { get { return this.totalExpectedTicks; } }

        public MsiProgressDirection Direction { get { return this.direction; } }

        public MsiProgressExecutionState ExecutionState { get { return this.executionState; } }
    }
}
