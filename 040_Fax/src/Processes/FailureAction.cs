using System;

namespace Fax.Processes
{
	/// <summary>
	/// One action the service manager takes when a service fails.
	/// </summary>
	public class FailureAction
	{
		public FailureAction(RecoverAction type, TimeSpan delay)
		{
			Type = type;
			Delay = delay;
		}

		/// <summary>What the service manager does.</summary>
		public RecoverAction Type { get; set; }

		/// <summary>How long the service manager waits before doing it.</summary>
		public TimeSpan Delay { get; set; }
	}
}
