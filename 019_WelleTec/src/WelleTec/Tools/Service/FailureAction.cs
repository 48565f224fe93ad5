using System;
using System.ServiceProcess;


namespace WelleTec.Tools.Service
{
	/// <summary>
	/// Represents a single service manager failure action.
	/// </summary>
	public class FailureAction
    {
        private RecoverAction type;
        /// <summary>
        /// Defaults to 0, so a parameterless instance acts at once with the zero value of
        /// RecoverAction as its type.
        /// </summary>
        private int delay = 0;

        public FailureAction() { }
        /// <summary>
        /// Neither value is range-checked; the delay is stored exactly as given.
        /// </summary>
        public FailureAction(RecoverAction actionType, int actionDelay)
        {
            this.type = actionType;
            this.delay = actionDelay;
        }

        /// <summary>
        /// What type of action should be taken.
        /// </summary>
        public RecoverAction Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Number of milliseconds to delay before taking the action.
        /// </summary>
        public int Delay
        {
            get { return delay; }
            set { delay = value; }
        }
	}
}
