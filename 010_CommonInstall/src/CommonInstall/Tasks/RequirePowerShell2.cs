/*
 * Makes sure the registry reports version 2.0 of the shell engine, and installs it when it does
 * not. On Windows 2012 it adds the server feature through Server2K8 after setting the install
 * folder. On other versions it launches an x86 or x64 update package through wusa.exe, quietly and
 * without a restart. Both paths end with a reboot check that throws a reboot exception when a
 * reboot is pending.
 */
using System;
using TaskWizard;

using WelleTec.Install.Base;
using WelleTec.Tools;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;

namespace CommonInstall.Tasks
{
    public class RequirePowerShell2 : InstallTask
    {
        private static readonly Localizer loc = new Localizer();

        public RequirePowerShell2()
        {
            Name = loc.Get("Name", "Microsoft PowerShell 2.0");
            ShortName = loc.Get("ShortName", "PowerShell2");
            Description = loc.Get("Description", "Microsoft PowerShell 2.0 is required.");
        }

        protected override TaskVerdict OnEvaluate()
        {
            if (!IsPowerShell2Installed())
            {
                return TaskVerdict.Run;
            }
            return TaskVerdict.Complete;
        }

        protected override void OnRun(ITaskFeedback feedback)
        {
            base.OnRun(feedback);
            feedback.Message = loc.Get("ProgressMessage", "Installing Microsoft PowerShell 2.0");
            feedback.Progress.ExpectedDuration = ExpectedRunDuration;
            
            if(Manager.Environment.Windows == WindowsVersion.Windows2012)
            {
                // InstallPath is a static setting on Server2K8 and is assigned just before
                // AddServerFeature is called.
                Server2K8.InstallPath = Manager.Settings.InstallFolder;
                Server2K8.AddServerFeature(ServerFeature.POWERSHELLV2, Manager.Log);
            }
            else
            {
                // Only the bitness varies; the file name always carries 6.0, so a 64-bit system
                // gets Windows6.0-KB968930-x64.msu.
                string updateFile = string.Format(@"Windows6.0-KB968930-{0}.msu", Manager.Environment.Is64Bit ? "x64" : "x86");
                string args = "";
                string updateFilePath = Manager.LocateSourceFile(updateFile);
                args += string.Format(@"""{0}"" ", updateFilePath);
                args += string.Format(@"/quiet ");  // no ui
                args += string.Format(@"/norestart ");  // no restart
                // The package path is already quoted in args, so wusa.exe becomes the program to
                // launch.
                updateFilePath = @"wusa.exe";  
                LaunchInstall(Name, updateFilePath, args);
            }

            if (IsRebootRequired)
            {
                throw new TaskWizardRebootException(loc.Get("WinInstallRequiresReboot", "The Windows Installer requires a reboot."));
            }
        }

        /// <summary>
        /// Returns true only for the exact string "2.0". Any other value, a missing key, or any
        /// exception from the registry reads gives false.
        /// </summary>
        bool IsPowerShell2Installed()
        {
            //HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\PowerShell\1\PowerShellEngine
            //Name: PowerShellVersion REG_SZ 2.0
            try
            {
                // First reads the PowerShellVersion value of the engine key through the x64
                // registry helper, with an empty string as the default when the value is missing.
                if (RegUtilx64.GetValue_x64(@"Software\Microsoft\PowerShell\1\PowerShellEngine", @"PowerShellVersion", "") == "2.0")
                {
                    return true;
                }

                // Second attempt: opens PowerShellVersion as a subkey and compares its default
                // value; the key is closed before the comparison.
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\PowerShell\1\PowerShellEngine\PowerShellVersion", false);
                if (key != null)
                {
                    string powerShell2Version = key.GetValue("", "").ToString();
                    key.Close();
                    if (powerShell2Version == "2.0")
                    {
                        return true;
                    }
                }

            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

    }
}
