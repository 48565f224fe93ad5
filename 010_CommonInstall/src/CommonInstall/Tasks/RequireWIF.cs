/*
 * Requires Windows Identity Foundation. The evaluate step looks for its registry key under both
 * the Wow6432Node and the native software paths. The run step installs the KB974405 update through
 * wusa.exe, choosing the package by Windows version and bitness. Windows 2012 returns without
 * installing, and any other version throws NotSupportedException.
 */
using System;

using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;

namespace CommonInstall.Tasks
{
	public class RequireWIF : InstallTask
	{
		private static readonly Localizer loc = new Localizer();

		#region Constructors

		public RequireWIF()
		{
			Name = loc.Get("Name", "Microsoft Windows Identity Foundation");
			ShortName = loc.Get("ShortName", "Microsoft Windows Identity Foundation");
			Description = loc.Get("Description", "Microsoft Windows Identity Foundation is required.");
		}

		#endregion

		#region Methods

		protected override TaskWizard.TaskVerdict OnEvaluate()
		{
			if(!IsWifInstalled())
			{
				return TaskWizard.TaskVerdict.Run;
			}
			return TaskWizard.TaskVerdict.Complete;
		}

		protected override void OnRun (TaskWizard.ITaskFeedback feedback)
		{
			base.OnRun (feedback);

			feedback.Message = loc.Get ("ProgressMessage", "Installing Microsoft Windows Identity Foundation");
			feedback.Progress.ExpectedDuration = ExpectedRunDuration;

			WindowsVersion windows = Manager.Environment.Windows;

			int osversion;

			switch (windows)
			{
				case WindowsVersion.Windows2008:
					// The osversion number becomes the digit after "Windows6." in the package
					// name.
					osversion = 0;
					break;
				case WindowsVersion.Windows2008R2:
					osversion = 1;
					break;
				case WindowsVersion.Windows2012:
					return;// WIF is installed with OS now.
				default:
					throw new NotSupportedException("This version of Windows is not supported.");
			}

			// Example: Windows 2008 R2 on 64-bit gives "Windows6.1-KB974405-x64.msu".
			string filename = string.Format("Windows6.{0}-KB974405-{1}.msu", osversion, Manager.Environment.Is64Bit ? "x64" : "x86");

			string arguments = "";
			string srcdir = Manager.LocateSourceFile(filename);
			arguments += string.Format("\"{0}\" ", srcdir);
			arguments += "/quiet ";
			arguments += "/norestart ";
			
			string file = "wusa.exe";

			LaunchInstall(Name, file, arguments);

			if(this.IsRebootRequired)
			{
				throw new TaskWizard.TaskWizardRebootException(loc.Get("WinInstallRequiresReboot", "The Windows Installer requires a reboot."));
			}
		}

		/// <summary>
		/// Either key is enough. Any exception from the registry lookup counts as not installed, so
		/// OnEvaluate chooses Run.
		/// </summary>
		static bool IsWifInstalled()
		{
			try
			{
				if (RegistryUtil.Exists(@"\HKLM\SOFTWARE\Wow6432Node\Microsoft\Windows Identity Foundation") 
					|| RegistryUtil.Exists(@"\HKLM\SOFTWARE\Microsoft\Windows Identity Foundation"))
				{
					return true;
				}
			}
			catch 
			{ 
				return false; 
			}
			return false;
		}
		#endregion
	}
}
