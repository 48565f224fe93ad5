/*
 * Describes the Push Proxy Gateway server feature, which is installed through the PPG MSI feature
 * on the shared installer task and is not added automatically with its parent. Configuration is
 * queued behind the WelleTec server requirement. Deconfiguration deletes the gateway's two Windows
 * services.
 */
using System;
using CommonInstall.Tasks;
using WelleTec.Install;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;
using TaskWizard;

namespace CommonInstall.Features
{
	public class PPGFeature : Feature
	{
		private class ConfigTask : CommonInstallTask
		{
			private static readonly Localizer loc = new Localizer();

			protected override void OnRun(ITaskFeedback feedback)
			{
				base.OnRun(feedback);
				feedback.Message = PPGFeature.ConfigTask.loc.Get("ProgressMessage", "Configuring PPG servies");
			}
		}

		private class RemovalTask : CommonInstallTask
		{
			private static readonly Localizer loc = new Localizer();

			protected override void OnRun(ITaskFeedback feedback)
			{
				base.OnRun(feedback);
				feedback.Message = PPGFeature.RemovalTask.loc.Get("ProgressMessage", "Deleting PPG services");
				// Deletes the gateway service and then its admin service, both looked up through a
				// new WelleTecServiceInfos.
				WelleTecServiceInfos welleTecServiceInfos = new WelleTecServiceInfos();
				welleTecServiceInfos.WelleTecPPG.DeleteService();
				welleTecServiceInfos.WelleTecPPGAdmin.DeleteService();
			}
		}

		private const string MsiFeatureName = "PPG";

		private static readonly Localizer loc = new Localizer();

		public PPGFeature(Feature parent, FeatureCollection siblings)
			: base(new Guid("{1A409801-5623-4b3d-8BB5-CC65F14AEA22}"), parent, siblings)
		{
			base.Name = PPGFeature.loc.Get("Name", "Push Proxy Gateway");
			base.Description = PPGFeature.loc.Get("Description", "Enables message delivery to mobile devices. Requires GSM modem, direct connection to SMSC, or direct UDP connection to deliver messages via the mobile network.");
			base.CommandLineName = PPGFeature.loc.Get("CommandLineName", "PPG");
			// The feature stays out of the selection when its parent is added and has to be chosen
			// separately.
			base.AutoAddWithParent = false;
		}

		protected override void AddPreparationTasks(TaskCollection tasks)
		{
			// The prerequisites are a Windows Server OS, at least .NET 4.5 through the accumulated
			// minimum, and the VC 2008, 2010 and 2012 runtimes. AddOnce keeps a single copy when
			// other features queue the same tasks.
			tasks.AddOnce(SharedTasks.Get<RequireWindowsServer>());
			tasks.AddOnce(SharedTasks.GetAccumulatedMinimum<InstallDotNet>(new Version(4, 5)));
			tasks.AddOnce(SharedTasks.Get<InstallVc2008>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2010>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2012>());
		}

		protected override void AddInstallationTasks(TaskCollection tasks)
		{
			InstallWelleTec installWelleTec = SharedTasks.Get<InstallWelleTec>();
			installWelleTec.MsiFeaturesToInstall.Add("PPG");
			tasks.AddOnce(installWelleTec);
		}

		protected override void AddUninstallationTasks(TaskCollection tasks)
		{
			InstallWelleTec installWelleTec = SharedTasks.Get<InstallWelleTec>();
			installWelleTec.MsiFeaturesToRemove.Add("PPG");
			tasks.AddOnce(installWelleTec);
		}

		protected override void AddConfigurationTasks(TaskCollection tasks)
		{
			// The server requirement is queued before ConfigTask in the same collection.
			tasks.AddOnce(SharedTasks.Get<RequireWelleTecServer>());
			tasks.AddOnce(SharedTasks.Get<ConfigTask>());
		}

		protected override void AddDeconfigurationTasks(TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<RemovalTask>());
		}
	}
}
