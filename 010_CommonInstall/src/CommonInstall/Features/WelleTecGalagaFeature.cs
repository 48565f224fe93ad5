/*
 * Adds the web API feature. Preparation needs Windows Server, IIS and a KB check. Installation and
 * uninstallation add its feature name to the shared install task's install or remove list. Its
 * configuration and deconfiguration tasks only set progress feedback, and ConfigTask does so only
 * in automatic web app mode.
 */
using System;
using CommonInstall.Tasks;
using CommonInstall.Tasks.Configuration;
using WelleTec.Install;
using WelleTec.Install.Base;
using WelleTec.Tools.Localization;

namespace CommonInstall.Features
{
	/// <summary>
	/// Web API feature, installed as the "WelleTecGalaga" installer feature; the web client also
	/// asks for that feature name.
	/// </summary>
	public class WelleTecGalagaFeature : Feature
	{
		static readonly Localizer loc = new Localizer();

		const string MsiFeatureName = "WelleTecGalaga";

		public WelleTecGalagaFeature(Feature parent, FeatureCollection siblings)
			: base(new Guid(@"{AD35BDD4-F975-4BFA-B6D1-7C090933276D}"), parent, siblings)
		{
			Name = loc.Get("Name", "WelleTec Web API");
			Description = loc.Get("Description", "The web-based edition of the WelleTec API that provides send and receive functionality and the ability to manage WelleTec documents.");
			CommandLineName = loc.Get("CommandLineName", MsiFeatureName);
		}

		#region Generic phase sections
		protected override void AddPreparationTasks(TaskWizard.TaskCollection tasks)
		{
			#region Check if windows service pack is installed

			tasks.AddOnce(SharedTasks.Get<RequireWindowsServer>());

			#endregion

			#region Check if IIS is installed

			tasks.AddOnce(SharedTasks.Get<RequireIIS>());

			#endregion

			#region Check if KB 942840 is installed

			// Queues the shared KB requirement task; which update it looks for is decided inside
			// RequireKB.
			tasks.AddOnce(SharedTasks.Get<RequireKB>());

			#endregion
		}
		
		protected override void AddInstallationTasks(TaskWizard.TaskCollection tasks)
		{
			var fs = SharedTasks.Get<InstallWelleTec>();
			fs.MsiFeaturesToInstall.Add(MsiFeatureName);
			tasks.AddOnce(fs);
		}
		
		protected override void AddUninstallationTasks(TaskWizard.TaskCollection tasks)
		{
			var fs = SharedTasks.Get<InstallWelleTec>();
			fs.MsiFeaturesToRemove.Add(MsiFeatureName);
			tasks.AddOnce(fs);
		}
			
		protected override void AddConfigurationTasks(TaskWizard.TaskCollection tasks)
		{
			// Name goes to SharedTasks.Get, in line with ConfigTask's constructor that takes an
			// owner name.
			tasks.AddOnce(SharedTasks.Get<ConfigTask>(Name));
		}

		protected override void AddDeconfigurationTasks(TaskWizard.TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<DeconfigTask>());
		}
		#endregion


		#region Tasks
        class ConfigTask : WebAppConfigTask
        {
            readonly string ownerName;

            public ConfigTask(string ownerName)
            {
                this.ownerName = ownerName;
                // The 60-second estimate that OnRun hands to the progress display.
                ExpectedRunDuration = TimeSpan.FromSeconds(60);
            }

            protected override void OnRun(TaskWizard.ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                // Outside Automatic mode the task returns before setting any feedback.
                if (Manager.Settings.WebAppConfigurationMode != WebAppConfigurationMode.Automatic)
                    return;

                feedback.Message = loc.Get("ProgressMessage", "Configuring WelleTec Web API");
                feedback.Progress.ExpectedDuration = ExpectedRunDuration;
            }
        }


        class DeconfigTask : WebAppConfigTask
        {
            /// <summary>
            /// Calls the base run and sets a progress message, with no mode check.
            /// </summary>
            protected override void OnRun(TaskWizard.ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                feedback.Message = loc.Get("UninstallProgressMessage", "Deconfiguring WelleTec Web API");
            }
        }


		
		#endregion
	}
}
