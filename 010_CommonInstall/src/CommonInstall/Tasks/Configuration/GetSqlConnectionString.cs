using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using CommonInstall.Pages;
using WelleTec.Install;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.Database;
using WelleTec.Tools.Localization;
using WelleTec.Tools.UI;
using WelleTec.Tools.UI.Wizard;
using TaskWizard;

namespace CommonInstall.Tasks.Configuration
{
	/// <summary>
	/// Collects current SQL information
	/// </summary>
	public class GetSqlConnectionString : CommonInstallTask
	{
		static readonly Localizer loc = new Localizer();

		#region Locals

		bool disabled;

		/// <summary>
		/// Disabled can only go from false to true. Once set, it cannot be cleared again.
		/// </summary>
		public bool Disabled
		{
			get { return disabled; }
			set
			{
				if (!disabled)
				{
					disabled = value;
				}
			} 
		}
		#endregion

		#region Evaluate Overrides

		/// <summary>
		/// On an upgrade, preflight fails and the task disables itself, so evaluation reports it as
		/// complete instead of running it.
		/// </summary>
		protected override bool OnPreflight()
		{
			if (Manager.Settings.IsUpgrade)
			{
				// Tasks are enabled/disabled in pre-flight
				// Push it into evaluation
				disabled = true;
				return false;
			}

			return !disabled;
		}

		protected override TaskWizard.TaskVerdict OnEvaluate()
		{
			// The service account and server name must be known before this task, because Run uses
			// both.
			TaskWizard.Task task;

			// Dependency
			if (SharedTasks.TryGet<GetServiceAccount>(out task))
			{
				PreTasks.Add(task);
			}
			if (SharedTasks.TryGet<RequireWelleTecServer>(out task))
			{
				PreTasks.Add(task);
			}

			if (!disabled)
			{
				return TaskWizard.TaskVerdict.Run;
			}
			return TaskVerdict.Complete;
		}

		protected override void OnRun(ITaskFeedback feedback)
		{
			base.OnRun(feedback);

			// Must throw an exception if there's an error
			
			// Some WelleTec DLLs take a LONG TIME to initialize - SQL connection test will prep this so the UI does not appear stuck.
			var tester = new SqlTester(Manager);
			// Any connection failure throws through ThrowException, which stops the task before
			// the licensing service is started.
			tester.TestSqlServerConnection(Manager.Settings.SqlConnectionStringInfo.GetString(SqlConnectionStringRole.User), Manager.Settings.ServiceAccount, WorkMonitorFeatures.ThrowException);

			feedback.Message = loc.Get("ProgressMessageStartLicensingService", "Starting licensing service.");

			// start the service
			var licensing = InstalledProcessController.GetInstalledServices(Manager.Settings.WelleTecServerName)
					.SingleOrDefault(process => process.ExeFile == "LicensingServer.exe");

			// If I can't find the service ... abort

			if (licensing != null)
			{
				// Waits up to one minute for the service to start.
				licensing.Start(false, TimeSpan.FromMinutes(1));
			}
			else
			{
				throw new Exception(loc.Get("ErrorMessageStartingLicensingService", "Unable to find the licensing service.  It may not be installed."));
			}
		}

		#endregion

		#region Wizard Overrides
		/// <summary>
		/// Created once and reused, so values entered in the remote sequence survive repeated
		/// visits to this task's pages.
		/// </summary>
		DbRemoteSequence remoteSequence = null;

		public override IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
		{
			if (remoteSequence == null)
			{
				remoteSequence = new DbRemoteSequence(Manager);
			}
			yield return remoteSequence;
		}

		#endregion
	}
}
