/*
 * Describes the MAPI Print Driver client feature, which is installed through the MSI feature
 * FaxUtil on the shared installer task. After installation it creates the MAPI printer, queued
 * behind the WelleTec server requirement. On uninstall the printer is deleted during the
 * post-uninstallation phase, not during deconfiguration.
 */
using System;
using CommonInstall.Tasks;
using WelleTec.Install;
using WelleTec.Tools.Localization;
using TaskWizard;

namespace CommonInstall.Features
{
	internal class MAPIPrintDriverFeature : Feature
	{
		private class ConfigTask : CommonInstallTask
		{
			public ConfigTask()
			{
				base.ExpectedRunDuration = TimeSpan.FromSeconds(5.0);
			}

			protected override void OnRun(ITaskFeedback feedback)
			{
				base.OnRun(feedback);
				feedback.Message = MAPIPrintDriverFeature.loc.Get("ProgressMessage", "Adding MAPI printer");
				// The printer is built from the install folder taken from settings.
				ClientInstallConfig.CreateMapiPrinter(base.Manager.Settings.InstallFolder, base.Manager.Log);
			}
		}

		private class RemovalTask : CommonInstallTask
		{
			public RemovalTask()
			{
				base.ExpectedRunDuration = TimeSpan.FromSeconds(1.0);
			}

			protected override void OnRun(ITaskFeedback feedback)
			{
				base.OnRun(feedback);
				feedback.Message = MAPIPrintDriverFeature.loc.Get("ProgressMessage", "Removing MAPI printer");
				ClientInstallConfig.DeleteMapiPrinter(base.Manager.Log);
			}
		}

		private const string MsiFeatureName = "FaxUtil";

		private static readonly Localizer loc = new Localizer();

		public MAPIPrintDriverFeature(Feature parent, FeatureCollection siblings)
			: base(new Guid("{EA6BAB55-AA87-4f12-9544-CFB1E5CCE051}"), parent, siblings)
		{
			base.Name = MAPIPrintDriverFeature.loc.Get("Name", "MAPI Print Driver");
			base.Description = MAPIPrintDriverFeature.loc.Get("Description", "The WelleTec MAPI Print Driver lets fax users send fax images as e-mail attachments using MAPI compliant applications such as Microsoft Outlook and Novell Groupwise.");
			base.CommandLineName = MAPIPrintDriverFeature.loc.Get("CommandLineName", "MAPI");
		}

		protected override void AddPreparationTasks(TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<VimMapiRequirements>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2008>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2010>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2012>());
		}

		protected override void AddConfigurationTasks(TaskCollection tasks)
		{
			// The server requirement is queued before the printer task in the same call, so it
			// precedes ConfigTask in the collection.
			tasks.AddOnce(SharedTasks.Get<RequireWelleTecServer>());
			tasks.AddOnce(SharedTasks.Get<ConfigTask>());
		}

		/// <summary>
		/// Printer removal is queued as a post-uninstallation task; this feature has no
		/// deconfiguration override.
		/// </summary>
		protected override void AddPostUninstallationTasks(TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<RemovalTask>());
		}

		protected override void AddInstallationTasks(TaskCollection tasks)
		{
			InstallWelleTec installWelleTec = SharedTasks.Get<InstallWelleTec>();
			// The installer task receives FaxUtil, which differs from the command-line name MAPI.
			installWelleTec.MsiFeaturesToInstall.Add("FaxUtil");
			tasks.AddOnce(installWelleTec);
		}

		protected override void AddUninstallationTasks(TaskCollection tasks)
		{
			InstallWelleTec installWelleTec = SharedTasks.Get<InstallWelleTec>();
			installWelleTec.MsiFeaturesToRemove.Add("FaxUtil");
			tasks.AddOnce(installWelleTec);
		}
	}
}
