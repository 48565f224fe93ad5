using System;
using System.ComponentModel;
using System.ServiceProcess;

namespace WelleTec.Tools.Service
{
	/// <summary>
	/// Summary description for Service.
	/// </summary>
	public class ServiceBase : System.ServiceProcess.ServiceBase
	{
		/// <summary>
		/// Null when the parameterless constructor is used. Every handler below logs an entry
		/// instead of acting when it is null.
		/// </summary>
		Manager manager;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Initializes a new service object 
		/// </summary>
		public ServiceBase()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Use this consltructor if you want to pass an event log
		/// name in.  Ignored if null.
		/// </summary>
		/// <param name="manager"></param>
		/// <param name="eventLogName"></param>
		public ServiceBase(Manager manager, string eventLogName) : this()
		{
			// Replaces the "Placeholder" name set by InitializeComponent. The manager is required
			// here, and a null manager throws.
			this.manager = manager;
			this.ServiceName = manager.ServiceName;
			this.EventLog.Source = manager.ServiceDisplayName;
			// A null log name keeps the EventLog's default log.
			if (eventLogName != null)
				this.EventLog.Log = eventLogName;

			// Must be set before the service runs, because ServiceBase rejects changes to
			// CanPauseAndContinue once the service has started.
			CanPauseAndContinue = manager.CanPauseAndContinue;
		}

		/// <summary>
		/// Initializes service object with the specified maanger
		/// </summary>
		/// <param name="manager">Service manager</param>
		public ServiceBase(Manager manager) : this()
		{
			this.manager = manager;
			this.ServiceName = manager.ServiceName;
			this.EventLog.Source = manager.ServiceDisplayName;
			this.CanPauseAndContinue = manager.CanPauseAndContinue;
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			//
			// ServiceBase
			//
			this.AutoLog = false;
			this.ServiceName = "Placeholder";
			CanPauseAndContinue = true;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();

			base.Dispose( disposing );
		}

		/// <summary>
		/// Manager based implementation of OnStart() which
		/// sends a start command to the service.  Override to
		/// provide additional processing
		/// </summary>
		/// <param name="args">Service arguments</param>
		protected override void OnStart(string[] args)
		{
			if (manager != null)
			{
				manager.DoCommand(ManagerCommand.Start, false);
				// The state is checked as soon as DoCommand returns, so a service still
				// StartPending counts as a failure. Throwing from OnStart makes the SCM report
				// that the start failed.
				if (manager.State.ServiceState != ServiceControllerStatus.Running)
					throw new System.Exception("Service was unable to start.  See event event log for details.");
			} 
			else
				this.EventLog.WriteEntry("Internal error, could not start service because manager was not set");				
		}

		/// <summary>
		/// Manager based implementation of OnStop() which
		/// sends a stop command to the service.  Override to
		/// provide additional processing
		/// </summary>
		protected override void OnStop()
		{
			// Unlike OnStart, the resulting state is not checked, so a failed stop is not reported
			// to the SCM.
			if (manager != null)
				manager.DoCommand(ManagerCommand.Stop, false);				
			else
				this.EventLog.WriteEntry("Internal error, could not stop service because manager was not set");	
		}

		
		/// <summary>
		/// Manager based implementation of OnPause() which
		/// sends a pause command to the service.  Override to
		/// provide additional processing
		/// </summary>
		protected override void OnPause()
		{
			if (manager != null)
				manager.DoCommand(ManagerCommand.Pause, false);				
			else
				this.EventLog.WriteEntry("Internal error, could not pause service because manager was not set");	
		}

		/// <summary>
		/// Manager based implementation of OnContinue() which
		/// sends a resume command to the service.  Override to
		/// provide additional processing
		/// </summary>
		protected override void OnContinue()
		{
			if (manager != null)
				manager.DoCommand(ManagerCommand.Resume, false);				
			else
				this.EventLog.WriteEntry("Internal error, could not resume service because manager was not set");	
		}

		/// <summary>
		/// Manager based implementation of OnCustomCommand() which
		/// provides custom command processing
		/// </summary>
		protected override void OnCustomCommand(int iCommand)
		{
			// The command code is passed through unchanged. The SCM only delivers custom codes in
			// the range 128 to 255.
			if (manager != null)
				manager.DoCommand(iCommand, false);				
			else
				this.EventLog.WriteEntry("Internal error, could not handle custom command because manager was not set");	
		}		
	}
}
