/*
 * Installs, configures and removes the Outlook fax extensions, choosing one of two implementations
 * from the Outlook version that GetOfficeVersion reports. Version 12 uses the MSI feature Outlook
 * and a COM-based add-in; version 14 and above use OutlookAdvancedAddIn and also need .NET 4.5 and
 * VSTO. Any other version, including 0 when Outlook is not found, selects neither MSI feature, but
 * the shared installer task is still queued and extend.dat is still moved. The version is read
 * from the registry again on every call.
 */
using System;
using CommonInstall.Tasks;
using Microsoft.Win32;
using WelleTec.Install;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;
using TaskWizard;

namespace CommonInstall.Features
{
	internal class OutlookAdvancedFeature : Feature
	{
		private class ConfigTask : CommonInstallTask
		{
			public ConfigTask()
			{
				base.ExpectedRunDuration = TimeSpan.FromSeconds(10.0);
			}

			protected override void OnRun(ITaskFeedback feedback)
			{
				base.OnRun(feedback);
				feedback.Progress.ExpectedDuration = base.ExpectedRunDuration;
				// Version 13 and versions below 12 match neither branch and go straight to moving
				// extend.dat.
				if (OutlookAdvancedFeature.GetOfficeVersion() == 12)
				{
					feedback.Message = OutlookAdvancedFeature.loc.Get("ProgressMessage", "Configuring Outlook 2007 Add-In");
					RegistryConfig.ConfigureOutlookClient(base.Manager.Settings.WelleTecServerName, false, base.Manager.Log);
				}
				else if (OutlookAdvancedFeature.GetOfficeVersion() >= 14)
				{
					feedback.Message = OutlookAdvancedFeature.loc.Get("ProgressMessage", "Configuring Outlook Advanced Add-In");
					// The same method is called with true here and false in RemovalTask, so it
					// both registers and unregisters the advanced add-in.
					RegistryConfig.ConfigureAdvancedOutlookClient(true, base.Manager.Settings.InstallFolder, base.Manager.Log);
				}
				feedback.Message = OutlookAdvancedFeature.loc.Get("ProgressMessage", "Moving extend.dat");
				ClientInstallConfig.RenameExtendDat(base.Manager.Log);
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
				if (OutlookAdvancedFeature.GetOfficeVersion() == 12)
				{
					feedback.Message = OutlookAdvancedFeature.loc.Get("ProgressMessage", "Removing Outlook 2007 Add-In");
					// The COM file paths are resolved against the install folder taken from
					// settings.
					ComRegistrar.UnregisterComFile("Shared Files\\RFaxVwrCtrl.dll", base.Manager.Settings.InstallFolder, base.Manager.Log);
					ComRegistrar.UnregisterComFile("Shared Files\\RFxMSx32.dll", base.Manager.Settings.InstallFolder, base.Manager.Log);
					// The extension key lives under HKCU, so it is removed only for the user
					// running setup.
					RegistryUtil.Delete("\\HKCU\\Software\\WelleTec Client\\OutlookExtension");
				}
				else if (OutlookAdvancedFeature.GetOfficeVersion() >= 14)
				{
					feedback.Message = OutlookAdvancedFeature.loc.Get("ProgressMessage", "Removing Outlook Advanced Add-In");
					RegistryConfig.ConfigureAdvancedOutlookClient(false, base.Manager.Settings.InstallFolder, base.Manager.Log);
				}
				feedback.Message = OutlookAdvancedFeature.loc.Get("ProgressMessage", "Moving extend.dat");
				ClientInstallConfig.RenameExtendDatUninstall(base.Manager.Log, base.Manager.Settings.InstallFolder);
			}
		}

		private const string MsiFeatureName = "Outlook";

		private const string MsiFeatureName2010 = "OutlookAdvancedAddIn";

		private static readonly Localizer loc = new Localizer();

		public OutlookAdvancedFeature(Feature parent, FeatureCollection siblings)
			: base(new Guid("{60A9E89F-C306-4f17-AE6C-B5BB393AD08C}"), parent, siblings)
		{
			base.Name = OutlookAdvancedFeature.loc.Get("Name", "Outlook Advanced Fax Extensions");
			base.Description = OutlookAdvancedFeature.loc.Get("Description", "A WelleTec custom form for Outlook clients that expands and simplifies the process of sending and receiving faxes with Outlook. An embedded fax viewer and billing code lookup functionality is also available.");
			base.CommandLineName = OutlookAdvancedFeature.loc.Get("CommandLineName", "Outlook");
		}

		protected override void AddPreparationTasks(TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<RequireOutlook>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2008>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2010>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2012>());
			// .NET 4.5 and VSTO are required only by the add-in used with version 14 or later.
			if (OutlookAdvancedFeature.GetOfficeVersion() >= 14)
			{
				tasks.AddOnce(SharedTasks.GetAccumulatedMinimum<InstallDotNet>(new Version(4, 5)));
				tasks.AddOnce(SharedTasks.Get<InstallVSTO>());
			}
		}

		protected override void AddConfigurationTasks(TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<RequireWelleTecServer>());
			tasks.AddOnce(SharedTasks.Get<ConfigTask>());
		}

		protected override void AddDeconfigurationTasks(TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<RemovalTask>());
		}

		protected override void AddInstallationTasks(TaskCollection tasks)
		{
			InstallWelleTec installWelleTec = SharedTasks.Get<InstallWelleTec>();
			if (OutlookAdvancedFeature.GetOfficeVersion() == 12)
			{
				installWelleTec.MsiFeaturesToInstall.Add("Outlook");
			}
			else if (OutlookAdvancedFeature.GetOfficeVersion() >= 14)
			{
				installWelleTec.MsiFeaturesToInstall.Add("OutlookAdvancedAddIn");
			}
			tasks.AddOnce(installWelleTec);
		}

		protected override void AddUninstallationTasks(TaskCollection tasks)
		{
			InstallWelleTec installWelleTec = SharedTasks.Get<InstallWelleTec>();
			if (OutlookAdvancedFeature.GetOfficeVersion() == 12)
			{
				installWelleTec.MsiFeaturesToRemove.Add("Outlook");
			}
			else if (OutlookAdvancedFeature.GetOfficeVersion() >= 14)
			{
				installWelleTec.MsiFeaturesToRemove.Add("OutlookAdvancedAddIn");
			}
			tasks.AddOnce(installWelleTec);
		}

		/// <summary>
		/// Reads the default value of HKCR\Outlook.Application\CurVer and returns the number after
		/// its last dot. For example, "Outlook.Application.14" has its last dot at index 19, so
		/// Remove(0, 20) leaves "14" and the result is 14. The method returns 0 when the key is
		/// absent, when the value has no dot, or when any step throws, such as on a non-numeric
		/// suffix.
		/// </summary>
		private static int GetOfficeVersion()
		{
			RegistryKey registryKey = null;
			try
			{
				registryKey = Registry.ClassesRoot.OpenSubKey("Outlook.Application\\CurVer");
				if (registryKey != null)
				{
					string text = registryKey.GetValue(string.Empty, string.Empty).ToString();
					registryKey.Close();
					int num = text.LastIndexOf(".");
					if (num >= 0)
					{
						text = text.Remove(0, num + 1);
						registryKey.Close();
						return Convert.ToInt32(text);
					}
					registryKey.Close();
				}
			}
			catch (Exception)
			{
				if (registryKey != null)
				{
					registryKey.Close();
				}
			}
			return 0;
		}
	}
}
