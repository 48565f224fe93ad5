/*
 * Requires PowerShell 3 through the Windows Management Framework update. The evaluate step reads
 * the engine version from the PowerShell 3 registry key. The run step picks an update package by
 * Windows version and bitness and installs it quietly through wusa.exe. It throws a reboot
 * exception if one is flagged.
 */
using System;

using WelleTec.Install.Base;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;

namespace CommonInstall.Tasks
{
	public class RequireWMF : InstallTask
	{
		private static readonly Localizer loc = new Localizer();

		#region Constructors

		public RequireWMF()
		{
			Name = loc.Get("Name", "Microsoft Windows Management Framework");
			ShortName = loc.Get("ShortName", "WMF");
			Description = loc.Get("Description", "Microsoft Windows Management Framework is required.");
		}

		#endregion

		#region Methods

		protected override TaskWizard.TaskVerdict OnEvaluate()
		{
			if(!IsPowerShell3Installed())
			{
				return TaskWizard.TaskVerdict.Run;
			}
			return TaskWizard.TaskVerdict.Complete;
		}

		protected override void OnRun (TaskWizard.ITaskFeedback feedback)
		{
			base.OnRun (feedback);

			feedback.Message = loc.Get ("ProgressMessage", "Installing Microsoft Windows Management Framework");
			feedback.Progress.ExpectedDuration = ExpectedRunDuration;

			// The flag starts true and only Windows 2008 clears it. Every other version, including
			// 2008 R2, gets the 6.1 x64 package.
			bool bIsWindows2008R2Rhm = true;

			if (Manager.Environment.Windows == WindowsVersion.Windows2008)
			{
				bIsWindows2008R2Rhm = false;
			}

			if (Manager.Environment.Windows == WindowsVersion.Windows2008R2)
			{
				bIsWindows2008R2Rhm = true;
			}

			string filename = "Windows6.1-KB2506143-x64.msu";

			if (!bIsWindows2008R2Rhm)
			{
				// Example: Windows 2008 on 32-bit gives "Windows6.0-KB2506146-x86.msu".
				filename = string.Format ("Windows6.0-KB2506146-{0}.msu", Manager.Environment.Is64Bit ? "x64" : "x86");
			}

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

		private bool IsPowerShell3Installed()
		{
			try
			{
				// The default is "1.0" when the value is absent. Only the exact string "3.0"
				// returns true; any other value, or an exception, returns false and leads to Run.
				string val = Utility.ReadRegistryValue<string>(@"Software\Microsoft\PowerShell\3\PowerShellEngine", "PowerShellVersion", "1.0", Manager.Log);
				if (val == "3.0")
					return true;
			}
			catch(Exception)
			{
				return false;
			}
			return false;
		}
		#endregion
	}
}
