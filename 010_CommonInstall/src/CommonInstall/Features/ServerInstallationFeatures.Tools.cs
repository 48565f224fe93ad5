/*
 * Defines an optional feature that lets the PDF reader in protected mode print to the fax printer.
 * It has no install or uninstall tasks; preparation requires the reader and the three InstallVc
 * runtimes. ConfigTask reads the reader's install path from the registry, checks that AcroRd32.exe
 * is present and reads the fax printer's port. It then appends a FILES_ALLOW_ANY line for that
 * port to the whitelist file when the line is missing, and sets the policy value that enables the
 * whitelist. DeconfigTask, queued after the base deconfiguration tasks, unregisters the extender
 * assembly with regasm.
 */
using System;
using System.Linq;
using TaskWizard;
using System.IO;
using System.Reflection;
using CommonInstall.Tasks;
using WelleTec.Install;
using WelleTec.Tools.Localization;
using Fax.WindowsInstaller;
using CommonInstall;

namespace CommonInstall.Features
{
    /// <summary>
    /// Lets Adobe Reader in protected mode print to the WelleTec Fax Printer by whitelisting that
    /// printer's port.
    /// </summary>
    internal class AdobeReaderHelperFeature : Feature
    {
        #region Constructors
        /// <summary>
        /// Used only as the fallback command-line name, since this feature adds nothing to the
        /// InstallWelleTec lists.
        /// </summary>
        const string MsiFeatureName = "AdobeReaderHelper";
        public AdobeReaderHelperFeature(Feature parent, FeatureCollection siblings) : base(new Guid("{0AF0C898-399F-435A-8EE2-7118E128BEE8}"), parent, siblings)
        {
            this.Name = loc.Get("Name", "Adobe Reader Helper");
            this.Description = loc.Get("Description", "Provides Print-To-Fax functionality from Adobe Reader in protected mode.");
            this.CommandLineName = loc.Get("CommandLineName", MsiFeatureName);
            this.AutoAddWithParent = false;
        }
        #endregion

        #region Preparation/Configuration
        protected override void AddPreparationTasks(TaskWizard.TaskCollection tasks)
        {
            tasks.AddOnce(SharedTasks.Get<RequireAdobeReader>());
            tasks.AddOnce(SharedTasks.Get<InstallVc2008>());
            tasks.AddOnce(SharedTasks.Get<InstallVc2010>());
            tasks.AddOnce(SharedTasks.Get<InstallVc2012>());
        }

        protected override void AddConfigurationTasks(TaskWizard.TaskCollection tasks)
        {
            tasks.AddOnce(SharedTasks.Get<ConfigTask>());
        }

        protected override void AddDeconfigurationTasks(TaskWizard.TaskCollection tasks)
        {
            base.AddDeconfigurationTasks(tasks);
            tasks.AddOnce(SharedTasks.Get<DeconfigTask>());
        }
        #endregion

        #region Localization
        private static readonly Localizer loc = new Localizer();
        #endregion

        #region ConfigTask class

        private class ConfigTask : CommonInstallTask
        {
            #region OnRun()

            protected override void OnRun(ITaskFeedback feedback)
            {

                // Each missing prerequisite logs an error and returns without throwing, so the
                // task ends quietly. Exceptions from the registry or file calls are logged and
                // rethrown by the catch below.
                try
                {
                    base.OnRun(feedback);

                    feedback.Message = loc.Get("ProgressMessage", "Configuring WelleTec Adobe Helper");
                    // The install path comes from the default value of the 11.0 InstallPath key,
                    // with an empty string as the fallback.
                    string install_path_reg_entry = @"\HKLM\SOFTWARE\Adobe\Acrobat Reader\11.0\InstallPath";
                    string install_path = WelleTec.Tools.Registry.RegistryUtil.GetValue<string>(install_path_reg_entry, "", "");
                    if (string.IsNullOrEmpty(install_path))
                    {
                        this.Manager.Log.Error(string.Format(loc.Get("RegistryFailure", "No Adobe Reader path available '{0}'"), install_path_reg_entry));
                        return;
                    }
                   
                    string adobe_reader_exe = Path.Combine(install_path,"AcroRd32.exe");

                    if (!System.IO.File.Exists(adobe_reader_exe))
                    {
                        this.Manager.Log.Error(string.Format(loc.Get("DependencyFailure", "No Adobe Reader is installed at path '{0}'"), adobe_reader_exe));
                        return;
                    }

                    // look up printer port name
                    string printer_reg_entry = @"\HKLM\System\CurrentControlSet\Control\Print\Printers\WelleTec Fax Printer";
                    // The Port value under the fax printer's key names the port that the whitelist
                    // entry will allow.
                    string printer_port = WelleTec.Tools.Registry.RegistryUtil.GetValue<string>(printer_reg_entry, "Port", "");

                    if (string.IsNullOrEmpty(printer_port))
                    {
                        this.Manager.Log.Error(string.Format(loc.Get("DependencyFailure", "No WelleTec Fax Printer exists '{0}'"), printer_reg_entry));
                        return;
                    }
                    // The whitelist file sits in the reader's install folder, beside AcroRd32.exe.
                    string whitelist_config_file = Path.Combine(install_path, "ProtectedModeWhitelistConfig.txt");

                    // The entry is appended on its own line, only when the file does not already
                    // hold it.
                    string data = @"FILES_ALLOW_ANY=" + printer_port;

                    string existing = File.Exists(whitelist_config_file) ? File.ReadAllText(whitelist_config_file) : "";
                    // Example: existing text "A=1" with no trailing newline and port FAXPORT
                    // splits into ["A=1"], which has no match. The appended text is then NewLine +
                    // "FILES_ALLOW_ANY=FAXPORT" + NewLine. A second run finds the line and writes
                    // nothing. The empty strings that splitting on CR and LF leaves between a CRLF
                    // pair never match.
                    if (!existing.Split(new[] { '\r', '\n' }).Any(l => l.Trim() == data))
                        File.AppendAllText(whitelist_config_file, (existing.Length > 0 && !existing.EndsWith("\n") ? Environment.NewLine : "") + data + Environment.NewLine);

                    // This runs even when the entry already existed, so repeated runs end in the
                    // same state.
                    WelleTec.Tools.Registry.RegistryUtil.SetValue(@"\HKLM\Software\Policies\Adobe\Acrobat Reader\11.0\FeatureLockDown", "bUseWhitelistConfigFile", 1);
                }
                catch (Exception ex)
                {
                    // The exception is logged and rethrown, so the task still fails.
                    Manager.Log.Error(string.Format(loc.Get("AdobeReaderFailure", "AdobeREaderFailure: '{0}'"), ex.Message));
                    throw;

                }

            }

            #endregion
        }
        #endregion

        #region DeconfigTask class

        /// <summary>
        /// Unregisters RFeDocsOMExtender.dll from the WelleTec "Shared Files" folder, using the
        /// same steps and messages as the eDOCS deconfiguration.
        /// </summary>
        private class DeconfigTask : CommonInstallTask
        {
            #region OnRun()

            protected override void OnRun(ITaskFeedback feedback)
            {
                base.OnRun(feedback);

                feedback.Message = loc.Get("ProgressMessageRemoval", "Removing WelleTec eDOCS");

                // InstallDir is concatenated with Shared Files\ directly, so it needs a trailing
                // separator. For example, C:\App\ gives C:\App\Shared Files\.
                string installLocation = WelleTec.Tools.Registry.RegistryUtil.GetValue<string>(@"\HKLM\SOFTWARE\WelleTec\Install\", "InstallDir", "") + @"Shared Files\";
                if (string.IsNullOrEmpty(installLocation))
                {
                    Manager.Log.Error(string.Format(loc.Get("UnregisterFailure", "Regasm Registration: No eDOCS path available '{0}'"), installLocation));
                    return;
                }

                FileInfo fi = new FileInfo(Path.Combine(installLocation, @"RFeDocsOMExtender.dll"));

                // A missing DLL is skipped with nothing logged.
                if (fi.Exists)
                {
                    // typeof(object).Assembly.Location is the core library in the running
                    // runtime's folder, so regasm comes from the same framework folder and bitness
                    // as this process.
                    string regasm = Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "regasm.exe");

                    try
                    {
                        Manager.Log.Verbose(string.Format(loc.Get("OnRegister", "RegasmFullPath: '{0}'"), regasm));
                        // SpawnProcess returns an error string. A non-empty one is thrown as an
                        // exception so the catch below logs it and rethrows.
                        string strSpawnErr = WelleTec.Tools.Processes.ProcessUtils.SpawnProcess(regasm, string.Format(@"/unregister /silent ""{0}""", fi.FullName));
                        if (!string.IsNullOrEmpty(strSpawnErr))
                            throw new System.Exception(strSpawnErr);

                        Manager.Log.Verbose(string.Format(loc.Get("RegisterSuccess", "Regasm Registration: Registered '{0}'."), fi.FullName));
                    }
                    catch (Exception ex)
                    {
                        Manager.Log.Error(string.Format(loc.Get("RegisterFailure", "Regasm Registration: Failed to register '{0}'"), fi.FullName), ex);
                        throw;
                    }
                }
            }
            #endregion
        }
        #endregion
    }
}
