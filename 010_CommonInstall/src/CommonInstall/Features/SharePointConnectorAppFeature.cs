/*
 * Adds the installer feature for a SharePoint app connector. Preparation requires WIF, and
 * installation and uninstallation add the feature name to the shared install task's lists.
 * Configuration queues the service-account step and then a task that creates the app's database
 * tables and configures the bridge. Post-deconfiguration queues the reverse: it removes the
 * connector, then its tables, then the SharePointApp folder under the install folder. Both tasks
 * take all their inputs from Manager.Settings and report progress through feedback.
 */
using System;
using System.IO;
using CommonInstall.Tasks;
using Fax.WindowsInstaller;
using WelleTec.Install;
using WelleTec.Install.Base;
using WelleTec.Tools;
using WelleTec.Tools.Database;
using WelleTec.Tools.IO;
using WelleTec.Tools.Localization;
using System.ComponentModel;

namespace CommonInstall.Features
{
	public class SharePointConnectorAppFeature : Feature
	{
		static readonly Localizer loc = new Localizer();

		const string MsiFeatureName = "SharePointConnectorApp";

		public SharePointConnectorAppFeature(Feature parent, FeatureCollection siblings)
            : base(new Guid(@"{146ABA74-5D21-48EF-8F48-08A69269A2F5}"), parent, siblings)
		{
			Name = loc.Get("Name", "SharePoint Connector App");
			Description = loc.Get("Description", "The WelleTec Connector for SharePoint app.");
			CommandLineName = loc.Get("CommandLineName", MsiFeatureName);

		}

		#region Generic phase sections
		protected override void AddPreparationTasks(TaskWizard.TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<RequireWIF>());
		}

		protected override void AddConfigurationTasks(TaskWizard.TaskCollection tasks)
		{
			// The base tasks go in first, then the service account step, so it sits ahead of
			// ConfigTask, which reads ServiceAccount and ServiceAccountChanged from settings.
			base.AddConfigurationTasks(tasks);

			tasks.AddOnce(SharedTasks.Get<GetServiceAccount>());

		    tasks.AddOnce(SharedTasks.Get<ConfigTask>());
		}

	    protected override void AddPostDeconfigurationTasks(TaskWizard.TaskCollection tasks)
	    {
	        // Removal sits in the post-deconfiguration phase, after that phase's base tasks.
	        base.AddPostDeconfigurationTasks(tasks);

	        tasks.AddOnce(SharedTasks.Get<DeconfigTask>());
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
        #endregion

        #region Tasks


        class ConfigTask : CommonInstallTask
	    {
            protected override void OnRun(TaskWizard.ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                feedback.Message = loc.Get("ProgressMessage", "Creating tables for SharepointApp Connector");

                // Tables are created with the admin-role connection string, the server GUID and
                // the configured SQL command timeout.
                SqlConfig.CreateSharePointAppDb(
                    Manager.Settings.InstallFolder,
                    Manager.Settings.SqlConnectionStringInfo.GetString(SqlConnectionStringRole.Admin),
                    Manager.Settings.ServerGuid,
                    Manager.Log,
                    Manager.Settings.SqlCommandTimeout);

                feedback.Message = loc.Get("ProgressMessage", "Configuring SharepointApp Connector");

                // The bridge is configured only after the tables exist; ServiceAccountChanged and
                // IsUpgrade are passed through as read from settings.
                InstallServicesConfig.ConfigureSharepointBridge(
                    Manager.Settings.InstallFolder,
                    Manager.Settings.ServiceAccount,
                    Manager.Settings.ServiceAccountChanged,
                    Manager.Settings.IsUpgrade,
                    Manager.Log);
            }
        }


        class DeconfigTask : CommonInstallTask
        {
            protected override void OnRun(TaskWizard.ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                feedback.Message = loc.Get("ProgressMessage", "Removing SharePointApp Connector");

                // The connector goes first and its tables second, the reverse of ConfigTask's
                // order.
                InstallServicesConfig.RemoveSharepointAppConnector(Manager.Log);

                feedback.Message = loc.Get("ProgressMessage", "Removing tables for SharepointApp Connector");

                SqlConfig.RemoveSharePointAppDb(
                    Manager.Settings.InstallFolder,
                    Manager.Settings.SqlConnectionStringInfo.GetString(SqlConnectionStringRole.Admin),
                    Manager.Settings.ServerGuid,
                    Manager.Log,
                    Manager.Settings.SqlCommandTimeout);

                feedback.Message = loc.Get("ProgressMessage", "Removing generated config and log files...");
                // Passing true asks TryDelete to remove the SharePointApp folder together with its
                // contents.
                WelleTec.Tools.IO.Directory.TryDelete(Path.Combine(Manager.Settings.InstallFolder, "SharePointApp"), true);

            }
        }

        #endregion
    }
}
