/*
 * Prerequisite task for the .NET Framework whose required version can be raised through
 * AccumulatedMinimumVersion. Each raise rewrites the name, short name and description. The
 * evaluate step does nothing while the minimum is 0.0. Otherwise any Release value under the v4
 * Full key counts as installed, and a missing one selects the 4.5 full installer. The run step
 * then chooses a path by operating system: a server feature on Server 2012 servers, a PowerShell
 * servermanagercmd script on 2008 R2 servers, and otherwise launching the selected installer with
 * switches that match its file name. It raises a reboot exception when one is flagged.
 */
using System;

using WelleTec.Install.Base;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;

namespace CommonInstall.Tasks
{
	public class InstallDotNet : InstallTask, IAccumulatedMinimumVersion
	{
		private static readonly Localizer loc = new Localizer();
		private string installerFile;
		/// <summary>
		/// 0.0 means no caller has asked for the framework yet, and OnEvaluate treats that as
		/// Complete.
		/// </summary>
		private Version minimumVersion = new Version(0, 0);

		#region Constructors

		public InstallDotNet()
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
				// The version can only go up. Setting 4.0 and then 3.5 leaves 4.0, and only a real
				// raise refreshes the display texts.
				if(value > minimumVersion)
				{
					minimumVersion = value;
					InternalUpdate();
				}
			}
		}

		private void InternalUpdate()
		{
			string sName = loc.Get("Name", "Microsoft .NET Framework {0}");
			Name = string.Format(sName, minimumVersion);
			
			string sShortName = loc.Get("ShortName", ".NET {0}");
			ShortName = string.Format(sShortName, minimumVersion);
			
			string sDesc = loc.Get("Description", "Install Microsoft .NET Framework {0}.");
			Description = string.Format(sDesc, minimumVersion);
		}

		#endregion

		#region Methods

		protected override TaskWizard.TaskVerdict OnEvaluate()
		{
			if(this.minimumVersion > new Version(0, 0))
			{
				// Reads through the 64-bit registry view, so a 32-bit installer process sees the
				// same key as a native one.
				using (Fax.Storage.RegistryKeyHelper helper = new Fax.Storage.RegistryKeyHelper(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", Fax.Storage.RegistryHelperMode.Read, Microsoft.Win32.RegistryView.Registry64))
				{
					// Only whether Release exists is tested, not its value.
					if (helper.Key.GetValue("Release") != null)
					{
						return TaskWizard.TaskVerdict.Complete;
					}
				}
				// OnRun relies on this field, so evaluation must happen before running.
				installerFile = "dotNetFx45_Full_x86_x64.exe";
				ExpectedRunDuration = TimeSpan.FromSeconds(150);
				return TaskWizard.TaskVerdict.Run;
			}
			return TaskWizard.TaskVerdict.Complete;
		}

		protected override void OnRun (TaskWizard.ITaskFeedback feedback)
		{
			base.OnRun (feedback);

			feedback.Message = loc.Get("ProgressMessage", "Installing .NET Framework");
			feedback.Progress.ExpectedDuration = ExpectedRunDuration;

			if(Manager.Environment.Windows == WindowsVersion.Windows2012 && !Manager.Environment.IsWorkStation)
			{
				// Server 2012 installs .NET 4.5 as a server feature, so no installer is run
				Server2K8.AddServerFeature(ServerFeature.ASPDOTNET45,  Manager.Log);
				return;
			}

			if (Manager.Environment.Windows == WindowsVersion.Windows2008R2 && !Manager.Environment.IsWorkStation)
			{
				// Appends %systemroot%\sysnative to PATH inside the script before calling
				// servermanagercmd. The script output is only logged and does not decide the
				// outcome.
				string sExec = " $env:path =\"$($env:path);$($env:systemroot)\\sysnative\"" + Environment.NewLine +
					@"servermanagercmd -install NET-Framework-Core -allSubFeatures";
				Manager.Log.Verbose(string.Format("InstallDotNet executing: '{0}'", sExec));
				string sReturnedStr = WelleTec.Tools.PowerShell.PowerShell.RunScript(sExec);
				Manager.Log.Verbose(string.Format("InstallDotNet returned: '{0}'", sReturnedStr));
				return;
			}

			if(Server2K8.IsServer() && installerFile == "dotNetFx35setup.exe")
			{
				Server2K8.AddServerFeature(ServerFeature.DOTNETTHREEOH,  Manager.Log);
				return;
			}

			// Default switch string, replaced below when the installer file name matches a known
			// package.
			string binary = "/q:a /c:\"install.exe /u /q\"";

			if (installerFile == "dotNetFx35setup.exe")
			{
				Manager.Log.Verbose(string.Format("InstallDotNet 3.5"));
				binary = "/c:\"setup.exe /qb /norestart\" /norestart";
			}

			if (installerFile == "dotNetFx45_Full_x86_x64.exe")
			{
				Manager.Log.Verbose(string.Format("InstallDotNet 4.5.2 Full"));
				binary = "/passive /norestart";
			}

			string srcdir = Manager.LocateSourceFile(installerFile);

			LaunchInstall(Name, srcdir, binary);

			// Checked after the launch returns. When it is set, the task ends by throwing a reboot
			// exception instead of returning normally.
			if(this.IsRebootRequired)
			{
				throw new TaskWizard.TaskWizardRebootException(loc.Get("DotNetRequiresReboot", "The .NET Framework installer requires a reboot."));
			}
		}

		#endregion

	}
}
