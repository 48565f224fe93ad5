/*
 * Prerequisite task for Windows Installer with a raise-only minimum version that also refreshes
 * its display texts. The evaluate step asks Msi.dll for its version through the DllGetVersion
 * export and compares it with the minimum. When it is lower, the step picks the x64 or x86 update
 * package to match the environment's bitness. The run step hands that package to wusa.exe quietly
 * without restart and throws a reboot exception if one is flagged.
 */
using System;
using System.Runtime.InteropServices;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Diagnostics;

namespace CommonInstall.Tasks
{
	public class InstallWindowsInstaller : InstallTask, IAccumulatedMinimumVersion
	{
		private static readonly Localizer loc = new Localizer();
		private string installerFile;
		private Version minimumVersion = new Version(0, 0);

		#region Constructors

		public InstallWindowsInstaller()
		{
			InternalUpdate();
		}

		public Version AccumulatedMinimumVersion
		{
			get
			{
				return minimumVersion;
			}
			set
			{
				// Lower or equal values are ignored. For example, 3.1 after 4.5 keeps 4.5.
				if(value > minimumVersion)
				{
					minimumVersion = value;
					this.InternalUpdate();
				}
			}
		}

		private void InternalUpdate()
		{
			string sName = loc.Get("Name", "Microsoft Windows Installer {0}");
			Name = string.Format(sName, minimumVersion);
			
			string sShortName = loc.Get("ShortName", "Windows Installer {0}");
			ShortName = string.Format(sShortName, minimumVersion);
			
			string sDesc = loc.Get("Description", "Install Microsoft Windows Installer {0}.");
			Description = string.Format(sDesc, minimumVersion);
		}

		#endregion

		#region Methods

		protected override TaskWizard.TaskVerdict OnEvaluate()
		{
			TaskWizard.TaskVerdict verdict = TaskWizard.TaskVerdict.Complete;
			// Example: Msi.dll reports 4.5 and the minimum is 5.0, so a package is chosen. With a
			// 0.0 minimum the verdict stays Complete.
			if (minimumVersion > new Version(0, 0) && GetInstalledVersion() < minimumVersion)
			{
				int result = 1;
				if (Manager.Environment.Is64Bit)
				{
					installerFile = "Windows6.0-KB942288-v2-x64.msu";
				}
				else
				{
					installerFile = "Windows6.0-KB942288-v2-x86.msu";
				}

				if(result != 0)
				{
					verdict = TaskWizard.TaskVerdict.Run;
				}
				else
				{
					string sMessage = loc.Get("Message", "Microsoft Windows Installer {0} or later must be installed.");
					UserMessage = string.Format(sMessage, minimumVersion);
					verdict = TaskWizard.TaskVerdict.RequiresUserAction;
				}
			}

			// The one-minute estimate is set whatever the verdict; OnRun passes it to the progress
			// display.
			ExpectedRunDuration = new System.TimeSpan(0,1,0);

			return verdict;
		}

		protected override void OnRun (TaskWizard.ITaskFeedback feedback)
		{
			base.OnRun (feedback);

			feedback.Message = loc.Get("ProgressMessage", "Installing Windows Installer");
			feedback.Progress.ExpectedDuration = ExpectedRunDuration;

			// The wusa.exe arguments are in the opposite order as every other installer exe
			string sArgs = "";
			string srcdir = Manager.LocateSourceFile(installerFile);
			// The path is quoted so a source directory containing spaces stays one argument.
			sArgs += string.Format("\"{0}\" ", srcdir);
			sArgs += "/quiet ";
			sArgs += "/norestart ";
			
			string file = "wusa.exe";

			LaunchInstall(Name, file, sArgs);

			if(this.IsRebootRequired)
			{
				throw new TaskWizard.TaskWizardRebootException(loc.Get("WinInstallRequiresReboot", "The Windows Installer requires a reboot."));
			}
		}

		/// <summary>
		/// Builds the version from the major and minor fields only. Any exception, such as the DLL
		/// or export not loading, yields 0.0, which is below every nonzero minimum and so leads
		/// OnEvaluate to choose an install.
		/// </summary>
		private static Version GetInstalledVersion()
		{
			DLLVERSIONINFO info = new DLLVERSIONINFO();

			// The native call reads cbSize to learn the structure size, so it must be filled
			// before the call.
			info.cbSize = Marshal.SizeOf(typeof(DLLVERSIONINFO));
			
			try
			{
				DllGetVersion(ref info);
				return new Version(info.dwMajorVersion, info.dwMinorVersion);
			}
			catch(Exception)
			{
				return new Version(0, 0);
			}
		}

		[DllImport("Msi.dll")]
		static extern int DllGetVersion (ref DLLVERSIONINFO pdvi);

		#endregion

		#region Nested Types

		/// <summary>
		/// Five 32-bit fields in this exact order, marshalled by position to match the native
		/// version structure.
		/// </summary>
		private struct DLLVERSIONINFO
		{
			public Int32 cbSize;
			public Int32 dwMajorVersion;
			public Int32 dwMinorVersion;
			public Int32 dwBuildNumber;
			public Int32 dwPlatformID;
		}

		#endregion

	}
}
