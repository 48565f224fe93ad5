/*
 * Installs and removes the Single Click Entry viewer from its own MSI. Preparation queues the
 * Visual C++ 2008, 2010 and 2012 runtimes. Installation locates SCEClientSetup.msi, installs it
 * into the configured install folder and writes a log in the temp folder. Removal uninstalls it by
 * a fixed product code instead of a package path.
 */
using CommonInstall.Tasks;
using Fax.WindowsInstaller;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;
using System;
using System.IO;
using TaskWizard;

namespace CommonInstall.Features
{
	/// <summary>
	/// The viewer ships as its own MSI instead of as a feature of the WelleTec package.
	/// </summary>
	public class SingleClickEntryFeature : Feature
	{
        
		private static readonly Localizer loc = new Localizer();

		public SingleClickEntryFeature(Feature parent, FeatureCollection siblings)
			: base(new Guid("{F4E58320-1377-4c1f-BF5B-1485B8C64E41}"), parent, siblings)
		{
            Name = loc.Get("Name", "Single Click Entry Viewer");
			Description = loc.Get("Description", "The Single Click Entry Viewer.");
			CommandLineName = loc.Get("CommandLineName", "SingleClickViewer");
		}

		protected override void AddPreparationTasks(TaskCollection tasks)
		{
			// Make sure VC 2008 is installed
			tasks.AddOnce(SharedTasks.Get<InstallVc2008>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2010>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2012>());
		}
		protected override void AddInstallationTasks(TaskCollection tasks)
		{
            tasks.AddOnce(SharedTasks.Get<InstallTask>());
		}
		protected override void AddUninstallationTasks(TaskCollection tasks)
		{
            tasks.AddOnce(SharedTasks.Get<UninstallTask>());
		}

		private class InstallTask : MyMsiInstallTask
		{
			protected override void OnRunMsi(MsiHelper msi, string properties, ITaskFeedback feedback)
			{
				feedback.Message = loc.Get("ProgressMessageInstalling", "Installing Single Click Entry Viewer");
				// Verbose MSI logging is used only when Debug is set; either way the log is
				// written to a fixed file name in the temp folder.
				msi.SetLogging(Manager.Settings.Debug ? MsiHelper.VerboseLogMode : MsiHelper.StandardLogMode, Path.Combine(Path.GetTempPath(), "WelleTec_SingleClickEntry.log"));
				
                string msiPath = Manager.LocateSourceFile("SCEClientSetup.msi");
				// The new properties are appended to the string passed in by the base task, so
				// earlier properties are kept.
				properties += MsiHelper.EasyProperty("TARGETDIR", Manager.Settings.InstallFolder);
				// RUNBYWELLETECSETUP=1 tells the viewer package it was started by this setup;
				// removal below sets the same property.
				properties += MsiHelper.EasyProperty("RUNBYWELLETECSETUP", 1);
				
                msi.InstallProduct(DisplayName, msiPath, properties);
			}
		}

		abstract private class MyMsiInstallTask : MsiInstallTask
		{
			protected const string DisplayName = "Single Click Entry Viewer";
		}

		private class UninstallTask : MyMsiInstallTask
		{
			protected override void OnRunMsi(MsiHelper msi, string properties, ITaskFeedback feedback)
			{
				feedback.Message = loc.Get("ProgressMessageRemoving", "Removing Single Click Entry Viewer");
                // The leading and trailing spaces separate this literal from the properties
                // already in the string.
                properties += " RUNBYWELLETECSETUP=1 ";
                // Removal is keyed on this product code, so it does not need the package file,
                // unlike installation.
                msi.RemoveProduct(DisplayName, new Guid("{0445EE94-627D-4764-A7F0-23C48124A374}"), properties);
			}
		}
	}
}
