/*
 * Defines the installable feature for the Exchange 2007 connector. During preparation it queues
 * the prerequisite checks and runtime installs from SharedTasks. Installation and uninstallation
 * then each queue one MSI task. Both nested tasks work through OnRunMsi: it sets the progress
 * message, appends MSI properties to the given string and passes them to MsiHelper.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Xml.Serialization;

using TaskWizard;

using WelleTec.Tools;
using WelleTec.Tools.Localization;
using Fax.WindowsInstaller;
using CommonInstall.Tasks;

namespace CommonInstall.Features
{
	public class Exchange2007ConnectorFeature : Feature
	{
		private static readonly Localizer loc = new Localizer();
		
		public Exchange2007ConnectorFeature(Feature parent, FeatureCollection siblings) :
			base(new Guid("{4BB799C8-7794-4df2-9DC3-F69EF20C9164}"), parent, siblings)
		{
			Name = loc.Get("Name", "Exchange 2007 Connector");
			Description = loc.Get("Description", "The WelleTec Connector for Exchange 2007.");			
			CommandLineName = loc.Get("CommandLineName", "Exchange2007Connector");
		}

		protected override void AddPreparationTasks(TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<RequireWindowsServer>());
			tasks.AddOnce(SharedTasks.Get<RequireWindows64bit>());
			tasks.AddOnce(SharedTasks.Get<InstallVc2005>());
			// Asks for .NET of at least version 2.0 through the accumulated-minimum lookup, unlike
			// the other prerequisites, which are fetched as plain shared tasks.
			tasks.AddOnce(SharedTasks.GetAccumulatedMinimum<InstallDotNet>(new Version(2, 0)));
			tasks.AddOnce(SharedTasks.Get<RequireExchange2007>());
		}

		protected override void AddInstallationTasks(TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<InstallTask>());
		}

		protected override void AddUninstallationTasks(TaskCollection tasks)
		{
			tasks.AddOnce(SharedTasks.Get<UninstallTask>());
		}

		private abstract class MyMsiInstallTask : MsiInstallTask
		{
			/// <summary>
			/// The new const hides the base DisplayName, so both nested tasks pass this product
			/// name to MsiHelper.
			/// </summary>
			protected new const string DisplayName = "WelleTec Exchange 2007 Connector";
		}

		private class InstallTask : MyMsiInstallTask
		{
			private static readonly Localizer loc = new Localizer();

			protected override void OnRunMsi(MsiHelper msi, string properties, ITaskFeedback feedback)
			{
				feedback.Message = loc.Get("ProgressMessageInstalling",
					"Installing Exchange 2007 Connector");

				// The Debug setting chooses verbose MSI logging, and the log always goes to the
				// same file name in the temp folder.
				msi.SetLogging(
					(Manager.Settings.Debug) ? MsiHelper.VerboseLogMode : MsiHelper.StandardLogMode,
					Path.Combine(Path.GetTempPath(), "WelleTec_Exchange2007_Connector.log"),
					MsiWrapper.LogAttributes.None);

				string msiPath = Manager.LocateSourceFile(
					"WelleTec Exchange 2007 Connector.msi");
				
				// Drops " (x86)" from the install folder, so C:\Program Files (x86)\WelleTec
				// becomes C:\Program Files\WelleTec, in line with the 64-bit requirement checked
				// during preparation.
				string strInstallPath = 
					Manager.Settings.InstallFolder.Replace(" (x86)","");
					
				properties += MsiHelper.EasyProperty("INSTALLDIR", strInstallPath);
				// The same marker property is sent on removal as well, so the package sees both
				// operations as started by this setup.
				properties += MsiHelper.EasyProperty("RUNBYWELLETECSETUP", 1);
				
				msi.InstallProduct(DisplayName, msiPath, properties);
			}
		}

		private class UninstallTask : MyMsiInstallTask
		{
			protected override void OnRunMsi(MsiHelper msi, string properties, ITaskFeedback feedback)
			{
				// UninstallTask declares no Localizer of its own, so this uses the feature's
				// static loc.
				feedback.Message = loc.Get("ProgressMessageRemoving",
					"Removing Exchange 2007 Connector");

				// The surrounding spaces keep this property apart from whatever the caller's
				// string already holds.
				properties += " RUNBYWELLETECSETUP=1 ";
				
				msi.RemoveProduct(DisplayName,
					"{5C6F152D-688E-4EB8-9867-3BDD1D0A0597}",
					properties);
			}
		}
	}
}
