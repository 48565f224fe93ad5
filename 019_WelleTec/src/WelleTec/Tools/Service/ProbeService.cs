#pragma warning disable 1591  // Suprress missing XML documentation warnings

using System;
using System.Configuration.Install;
using System.Windows.Forms;
using System.ServiceProcess;

using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.ControlPanel;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.UI;


namespace WelleTec.Tools.Service
{
	/// <summary>
	/// A class which throws an EvenDeadlyExecption which derives from Exception.
	/// </summary>
	public class SilentButDeadly : System.Exception 
	{

		/// <summary>
		/// Creates a new SilentButDeadly exception with the specified
		/// message.
		/// </summary>
		/// <param name="message">Exception message</param>
		public SilentButDeadly(string message) : base(message)
		{
		}

		/// <summary>
		/// Creates a new SilentButDeadly exception with the specified
		/// message and inner exception
		/// </summary>
		/// <param name="message">Exception message</param>
		/// <param name="innerException">Inner exception</param>
		public SilentButDeadly(string message, Exception innerException) : base(message, innerException)
		{
		}
	}




	/// <summary>
	/// Holds information about a manager command sent to a service,
	/// used by the manager's WaitForCommand function to
	/// determine if a service command is completed or taken too long.
	/// </summary>
	/// <remarks>
	/// Note that SCM's current implementation does not allow
	/// services to deal with the SERVICE_CONTROL_PARAMCHANGE,
	/// SERVICE_CONTROL_NETBINDADD, SERVICE_CONTROL_NETBINDREMOVE,
	/// SERVICE_CONTROL_NETBINDENABLE, and
	/// SERVICE_CONTROL_NETBINDDISABLE control values, although
	/// a future version of the system may add this capability.
	/// ManagerCommandInfo thus logs each command, but calculates
	/// state using information returned by the controller
	/// instead of waiting for a particular command to be
	/// processedand proeprly reflected in the returned state.
	/// </remarks> 
	public class ManagerCommandInfo
	{
		private readonly Manager manager;
		private readonly int iCommand;
		/// <summary>
		/// Volatile so that a poll on another thread sees the flag set by Started() without taking
		/// a lock.
		/// </summary>
		private volatile bool bStarted;
		private DateTime timeStart;

		// Only wait 30 seconds for each command to be verified
		private const int CommandTimeoutSeconds = 30;

		/// <summary>
		/// Constructs a command for the specified manager
		/// with the specified command.
		/// </summary>
		/// <param name="iCommand"></param>
		public ManagerCommandInfo(Manager manager, int iCommand)
		{
			this.manager = manager;
			this.iCommand = iCommand;
			// The clock starts when the command is built, not in Started(), so time spent before
			// the SCM call counts toward the 30-second limit.
			timeStart = DateTime.Now;
		}

		/// <summary>
		/// After SCM operation has been attempted, call Started() 
		/// so that it will be possible to determine when/if the
		/// command has been successful or if it has taken too long.
		/// </summary>
		public void Started()
		{
			bStarted = true;
		}

		/// <summary>
		/// Manager associated with command
		/// </summary>
		public Manager Manager
		{
			get { return manager; }
		}

		/// <summary>
		/// Command send to service
		/// </summary>
		public int Command
		{
			get { return iCommand; }
		}

		/// <summary>
		/// Returns true if the command is finished and
		/// the service is Running, Stopped or Paused.
		/// </summary>
		public bool IsFinished
		{
			get
			{
				// A service already Running, Stopped or Paused does not count as finished until
				// Started() has been called. Pending states such as StartPending never count as
				// finished.
				return bStarted && (
					manager.State.ServiceState == ServiceControllerStatus.Running ||
					manager.State.ServiceState == ServiceControllerStatus.Stopped ||
					manager.State.ServiceState == ServiceControllerStatus.Paused
				);
			}
		}

		/// <summary>
		/// Returns true if too much time has elapsed and
		/// command has taken too long.
		/// </summary>
		public bool IsOverdue
		{
			get
			{
				// The comparison is strictly greater. A command built at time t is overdue only
				// after t+30s, and only while IsFinished is false.
				return !IsFinished && DateTime.Compare(DateTime.Now, timeStart.AddSeconds(CommandTimeoutSeconds)) > 0;
			}
		}
	}
}
