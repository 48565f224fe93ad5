/*
 * Adds the SharePoint connector feature, which installs a separate connector package instead of
 * joining the shared install pass for installation. Preparation requires Windows Server, 64-bit
 * Windows, two VC++ runtimes, .NET 4.5 and SharePoint. InstallTask chooses the package file from
 * the configured SharePoint version. On upgrade it first removes an earlier connector product, and
 * after installing it writes common server registry data. Uninstallation removes the feature name
 * through the shared install task. Deconfiguration runs UninstallTask, which removes each listed
 * connector product found installed and, on full removal, the product's HKLM registry key.
 */
using System;
using System.IO;
using CommonInstall.Tasks;
using Fax.WindowsInstaller;
using WelleTec.Install;
using WelleTec.Install.Base;
using WelleTec.Tools;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;

namespace CommonInstall.Features
{
	public class SharePointConnectorFeature : Feature
	{
		static readonly Localizer loc = new Localizer();

        /// <summary>
        /// Used only for uninstallation; installation goes through InstallTask rather than the
        /// shared install task's feature list.
        /// </summary>
        private const string MsiFeatureName = "SharePointConnector";

        public SharePointConnectorFeature(Feature parent, FeatureCollection siblings)
			: base(new Guid(@"{BF2E95DB-7477-4E82-B795-9DC1A9B7D445}"), parent, siblings)
		{
			Name = loc.Get("Name", "SharePoint Server Connector");
			Description = loc.Get("Description", "The WelleTec Connector for SharePoint.");
			CommandLineName = loc.Get("CommandLineName", MsiFeatureName);

		}

		#region Generic phase sections
		protected override void AddPreparationTasks(TaskWizard.TaskCollection tasks)
		{
			#region Check if windows service pack is installed

			tasks.AddOnce(SharedTasks.Get<RequireWindowsServer>());
		    tasks.AddOnce(SharedTasks.Get<RequireWindows64bit>());

            #endregion

            #region Check if KB Vc10 is installed

            tasks.AddOnce(SharedTasks.Get<InstallVc2010>());

            #endregion

            #region Check if KB Vc11 is installed

            tasks.AddOnce(SharedTasks.Get<InstallVc2012>());

            #endregion

            #region Check if dotnet 45 is installed

            tasks.AddOnce(SharedTasks.GetAccumulatedMinimum<InstallDotNet>(new Version(4, 5)));

			#endregion
			#region Check if MOSS or SharePoint is installed
            tasks.AddOnce(SharedTasks.Get<RequireSharePoint>());
			#endregion

		}

		protected override void AddInstallationTasks(TaskWizard.TaskCollection tasks)
		{
		    // Queues InstallTask instead of adding MsiFeatureName to the shared install task, so
		    // the package installed depends on the SharePoint version setting.
		    tasks.AddOnce(SharedTasks.Get<InstallTask>());
		}

		protected override void AddUninstallationTasks(TaskWizard.TaskCollection tasks)
		{
		    var fs = SharedTasks.Get<InstallWelleTec>();
		    fs.MsiFeaturesToRemove.Add(MsiFeatureName);
		    tasks.AddOnce(fs);
		}

		protected override void AddConfigurationTasks(TaskWizard.TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<RequireWelleTecServer>());
		}

		protected override void AddDeconfigurationTasks(TaskWizard.TaskCollection tasks)
		{
			// UninstallTask is queued in deconfiguration, so the connector products are removed in
			// that phase.
			tasks.AddOnce(SharedTasks.Get<UninstallTask>());
		}
		#endregion


		#region Tasks

		/// <summary>
		/// Common base whose only addition is the display name passed to InstallProduct and
		/// RemoveProduct.
		/// </summary>
		abstract class MyMsiInstallTask : MsiInstallTask
		{
			protected const string DisplayName = "WelleTec SharePoint Connector";
		}

        class InstallTask : MyMsiInstallTask
        {
            protected override void OnRunMsi(MsiHelper msi, string properties, TaskWizard.ITaskFeedback feedback)
            {
                // On upgrade an existing connector is removed first. The product code this feature
                // also gives its base constructor is checked first, and the second code is queried
                // only when the first reports NotInstalled, so at most one product is removed
                // here.
                if (Manager.Settings.IsUpgrade)
                {
                    feedback.Message = loc.Get("RemoveProgressMessageInstallingSP", "Removing SharePoint Connector");

                    // Removal logs to its own temp file; the later SetLogging call switches to the
                    // install log before InstallProduct. Debug selects verbose over standard mode.
                    msi.SetLogging(Manager.Settings.Debug ? MsiHelper.VerboseLogMode : MsiHelper.StandardLogMode,
                                   Path.Combine(Path.GetTempPath(), "WelleTec_SharePoint_Connector_uninstall.log"),
                                   MsiWrapper.LogAttributes.None);

                    if (msi.QueryProductState(new Guid(@"{BF2E95DB-7477-4E82-B795-9DC1A9B7D445}")) != MsiProductState.NotInstalled)
                    {
                        feedback.Message = loc.Get("SharePoint connector", "Removing 2010 SharePoint Connector");
                        msi.RemoveProduct(DisplayName, new Guid(@"{BF2E95DB-7477-4E82-B795-9DC1A9B7D445}"), properties);
                    }
                    else
                    {
                        feedback.Message = loc.Get("SharePoint connector checking", "Checking for 2013 SharePoint Connector");
                        if (msi.QueryProductState(new Guid(@"{FD27F0DA-60F5-47BD-ACD7-6A53194435E5}")) != MsiProductState.NotInstalled)
                        {
                            feedback.Message = loc.Get("SharePoint connector", "Removing 2013 SharePoint Connector");
                            msi.RemoveProduct(DisplayName, new Guid(@"{FD27F0DA-60F5-47BD-ACD7-6A53194435E5}"), properties);
                        }
                    }
                }

                feedback.Message = loc.Get("ProgressMessageInstallingSP", "Installing SharePoint Connector " + Manager.Settings.SharepointVersion);

                msi.SetLogging(Manager.Settings.Debug ? MsiHelper.VerboseLogMode : MsiHelper.StandardLogMode,
                               Path.Combine(Path.GetTempPath(), "WelleTec_SharePoint_Connector_install.log"),
                               MsiWrapper.LogAttributes.None);

                // Each recognized SharepointVersion value maps to one package file name; any other
                // value leaves the name empty when it reaches LocateSourceFile.
                string uniqueFileName = string.Empty;

                if (Manager.Settings.SharepointVersion == "2007")
                {
                    uniqueFileName = @"RFMoss Connector for x64 ONLY.msi";
                }
                else if (Manager.Settings.SharepointVersion == "2010")
                {
                    uniqueFileName = @"RFMoss Connector for SharePoint 2010.msi";
                }
                else if (Manager.Settings.SharepointVersion == "2013")
                {
                    uniqueFileName = @"RFMoss Connector for SharePoint 2013.msi";
                }

                feedback.Message = loc.Get("SharePoint connector", "Unique file name:" + uniqueFileName);

                // The file name is resolved to a path by Manager.LocateSourceFile, and that path
                // is what InstallProduct receives.
                string connectorFile = Manager.LocateSourceFile(uniqueFileName);

                msi.InstallProduct(DisplayName, connectorFile, properties);

                // Registry data is written after the package install call returns, using the
                // install folder and server name from settings.
                RegistryConfig.CreateServerComponentsCommon(Manager.Settings.InstallFolder,
                                 Manager.Settings.WelleTecServerName, Manager.Log);


            }
        }

		class UninstallTask : MyMsiInstallTask
		{
		    /// <summary>
		    /// Product codes this task may remove; the second and third are the same codes
		    /// InstallTask checks on upgrade.
		    /// </summary>
		    private Guid[] productGuids = new Guid[]
		        {
                    new Guid(@"{E26E8422-71F1-4FF0-9437-9F54F5092C82}"),
		            new Guid(@"{BF2E95DB-7477-4E82-B795-9DC1A9B7D445}"), // 2010 SP connector
		            new Guid(@"{FD27F0DA-60F5-47BD-ACD7-6A53194435E5}") // 2013 SP connector
		        };

			protected override void OnRunMsi(MsiHelper msi, string properties, TaskWizard.ITaskFeedback feedback)
			{
                feedback.Message = loc.Get("ProgressMessageRemovingEC", "Removing SharePoint Connector");

				msi.SetLogging(Manager.Settings.Debug ? MsiHelper.VerboseLogMode : MsiHelper.StandardLogMode,
							   Path.Combine(Path.GetTempPath(), "WelleTec_SharePoint_Connector_uninstall.log"),
							   MsiWrapper.LogAttributes.None);

                // Each code is queried in array order, and a product is removed only if its state
                // is anything other than NotInstalled.
                foreach (Guid productGuid in productGuids)
                {
                    if (msi.QueryProductState(productGuid) != MsiProductState.NotInstalled)
                        msi.RemoveProduct(DisplayName, productGuid, properties);
                }

                // Key path that gets the HKLM prefix before RegistryUtil.Delete is called.
                string code = "Software\\WelleTec";
                // The whole Software\WelleTec key under HKLM is shared with the other features, so
                // it is removed only when the whole product is removed.
                if (Manager.Settings.IsRemoval)
                    WelleTec.Tools.Registry.RegistryUtil.Delete("\\HKLM\\" + code);
			}
		}
		#endregion
	}
}
