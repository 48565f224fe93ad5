/*
 * Provides static install-time helpers that write a driver settings file, place or remove an OEM
 * license file under the 64-bit common program files folder, run a driver configuration tool,
 * substitute the install path into an XSL template, and validate a chosen install folder. The
 * license and environment steps run inside a DisableWow64Redirect block, which switches file
 * system redirection off for the thread and restores it on dispose. UpgradeBrooktroutConfigFiles
 * may start a Windows service and run the config tool before it publishes the license folder
 * through an environment variable at three scopes. ValidateInstallFolder runs cheap string checks
 * first and then touches the disk. On the disk side it may create and remove the folder and a
 * temporary file, and it queries free space through WMI.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Processes;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Text;

namespace WelleTec.Install
{
    /// <summary>
    /// Static helpers with no shared state other than the localizer field; each method works only
    /// from its arguments and the machine's file system, registry, environment or services.
    /// </summary>
    public static class FileConfig
    {
       
        #region Brooktrout Settings

         /// <summary>
         /// Writes key=value lines that point the driver at files in the same subfolder of
         /// installFolder that holds settings.cfg, replacing any existing settings file. The
         /// subfolder must already exist, or the StreamWriter constructor throws. home_dir is
         /// written with an empty value and ip_stack_config with the literal none.
         /// </summary>
         public static void CreateBrooktroutSettingsFile(string installFolder, EzTrace trace)
        {
            string brooktroutSettingsFile = Path.Combine(installFolder, @"DocTransport\Brooktrout\settings.cfg");
            string brooktroutFolder = Path.Combine(installFolder, @"DocTransport\Brooktrout");

            // write out the brooktrout settings file 
            StreamWriter brooktroutSettings = new StreamWriter(brooktroutSettingsFile);

            brooktroutSettings.WriteLine("home_dir=");
            brooktroutSettings.WriteLine("inf_source_path={0}", Path.Combine(brooktroutFolder, @"pnp\trxstream.inf"));
            brooktroutSettings.WriteLine("firmware_dir={0}", brooktroutFolder);
            brooktroutSettings.WriteLine("protocol_dir={0}", brooktroutFolder);
            brooktroutSettings.WriteLine("btcall_cfg_path={0}", Path.Combine(brooktroutFolder, "btcall.cfg"));
            brooktroutSettings.WriteLine("cc_cfg_path={0}", Path.Combine(brooktroutFolder, "callctrl.cfg"));
            brooktroutSettings.WriteLine("log_cfg_path={0}", Path.Combine(brooktroutFolder, "configuration.log"));
            brooktroutSettings.WriteLine("lic_mgr_path={0}", Path.Combine(brooktroutFolder, "brktlicmgr.exe"));
            brooktroutSettings.WriteLine("vb_fname={0}", Path.Combine(brooktroutFolder, "bostvb.dll"));
            brooktroutSettings.WriteLine("ip_stack_config=none");
            brooktroutSettings.Close();
        }

        #endregion




        #region OEM License File

        /// <summary>
        /// Copy the capoem_new.lic file into [CommonProgramFiles]\Brooktrout\
        /// </summary>
        /// <param name="installFolder">The source WelleTec install folder location which contains our DocTransport subfolder</param>
        /// <param name="trace">Tracing object for debugging</param>
        public static void CopyOEMLicenseFile(string installFolder, EzTrace trace)
        {
            // check for existence of OEM file in the Welletec folder
            string oemLicenseFile = Path.Combine(installFolder, @"DocTransport\Brooktrout\capoem_new.lic");
            // A missing source file is only logged as a warning, so the caller gets no exception
            // and the destination is left as it was.
            if (File.Exists(oemLicenseFile))
            {
                // Redirection stays off for this thread until the using block ends; the folder
                // creation and copy below both run inside it.
                using (new DisableWow64Redirect())
                {
                    trace.Info("About to copy the OEM license file");

                    // CommonProgramW6432 names the 64-bit common program files folder even from a
                    // 32-bit process; where it is absent or empty, as on 32-bit Windows, the
                    // special-folder lookup is used instead. RemoveOEMLicenseFile and
                    // UpgradeBrooktroutConfigFiles repeat the same lookup, so all three agree on
                    // the folder.
                    string commonPFW3264 = Environment.GetEnvironmentVariable("CommonProgramW6432"); //If set to empty lets get it from GetFolderPath
                    if (string.IsNullOrEmpty(commonPFW3264))
                    {
                        commonPFW3264 = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
                    }
                    
                    // destination folder = [CommonProgramFiles]\Brooktrout\
                    string brooktroutFolderInCommonProgramFiles = Path.Combine(commonPFW3264, "Brooktrout");
                    // CreateDirectory does nothing if the folder exists, and the copy overwrites
                    // any earlier license file; failures here propagate to the caller, unlike in
                    // RemoveOEMLicenseFile.
                    Directory.CreateDirectory(brooktroutFolderInCommonProgramFiles);
                    File.Copy(oemLicenseFile, Path.Combine(brooktroutFolderInCommonProgramFiles, "capoem_new.lic"), true);
                }
            }
            else
            {
                trace.Warning("Unable to locate the OEM license file.");
            }
        }

        /// <summary>
        /// Deletes file [CommonProgramFiles]\Brooktrout\capoem_new.lic
        /// </summary>
        /// <param name="trace">Tracing object for debugging</param>
        public static void RemoveOEMLicenseFile(EzTrace trace)
        {
            // The try spans the whole body, so errors from the folder lookup are absorbed as well
            // as errors from the delete, and the method returns normally.
            try
            {
                using (new DisableWow64Redirect())
                {
                    trace.Info("About to delete the OEM license file");

                    string commonPFW3264 = Environment.GetEnvironmentVariable("CommonProgramW6432"); //If set to empty lets get it from GetFolderPath
                    if (string.IsNullOrEmpty(commonPFW3264))
                    {
                        commonPFW3264 = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);                        
                    }

                    // file to delete = [CommonProgramFiles]\Brooktrout\capoem_new.lic
                    string brooktroutFolderInCommonProgramFiles = Path.Combine(commonPFW3264, "Brooktrout");
                    string file = Path.Combine(brooktroutFolderInCommonProgramFiles, "capoem_new.lic");
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                }
            }
            catch (Exception)
            {
                // swallow this on purpose. don't want to block uninstall etc. for any reason.
                // if we encounter it, it will be a read-only or some other access issue where
                // we don't have a remediation anyway.
            }
        }
        #endregion

        #region Wow64 File System Redirection
        /// <summary>
        /// Scoped switch for WOW64 file system redirection on the calling thread: the constructor
        /// turns it off and Dispose restores the saved state, so it belongs in a using block on one
        /// thread.
        /// </summary>
        public class DisableWow64Redirect : IDisposable
        {
            [DllImport("Kernel32", EntryPoint = "Wow64DisableWow64FsRedirection")]
            private static extern bool Wow64DisableWow64FsRedirection(out IntPtr oldValue);

            [DllImport("Kernel32", EntryPoint = "Wow64RevertWow64FsRedirection")]
            private static extern bool Wow64RevertWow64FsRedirection(IntPtr oldValue);

            public DisableWow64Redirect()
            {
                // The previous redirection state comes back in oldValue and is needed for the
                // revert; where the call fails, as on 32-bit Windows, Success stays false.
                Success = Wow64DisableWow64FsRedirection(out oldValue);
            }

            public bool Success { get; private set; }

            private readonly IntPtr oldValue;

            public void Dispose()
            {
                // The revert runs only after a successful disable, so an unset oldValue is never
                // passed back; Success then records whether the revert worked.
                if (Success)
                {
                    Success = Wow64RevertWow64FsRedirection(oldValue);
                }
            }
        }

        #endregion


        #region Cantata Configuration
        public static void UpgradeBrooktroutConfigFiles(string installFolder, bool isUpgrade, bool is64Bit, EzTrace trace)
        {

            // perform Cantata/DOT target-specific steps here
            if (isUpgrade || is64Bit)
            {
                LaunchCantataDriverUpgrade(installFolder, is64Bit, trace);
            }

            using (new DisableWow64Redirect())
            {
                
                string commonPFW3264 = Environment.GetEnvironmentVariable("CommonProgramW6432"); //If set to empty lets get it from GetFolderPath
                if (string.IsNullOrEmpty(commonPFW3264))
                {
                    commonPFW3264 = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);                    
                }
                // The variable holds the license folder that CopyOEMLicenseFile fills, not a file
                // path. The Machine scope needs administrative rights. The Process scope is needed
                // because setting Machine or User does not change this process's own environment;
                // with it, children started afterwards see the value at once.
                Environment.SetEnvironmentVariable("BRKTD_LICENSE_FILE", Path.Combine(commonPFW3264, "Brooktrout"), EnvironmentVariableTarget.Machine);
                Environment.SetEnvironmentVariable("BRKTD_LICENSE_FILE", Path.Combine(commonPFW3264, "Brooktrout"), EnvironmentVariableTarget.User);
                Environment.SetEnvironmentVariable("BRKTD_LICENSE_FILE", Path.Combine(commonPFW3264, "Brooktrout"), EnvironmentVariableTarget.Process);
            }
        }

        private static int SpawnCantataProcess(
            string exe,
            string args,
            string workingdirectory,
            int waitTime)
        {
            // A zero or negative wait means no practical limit: int.MaxValue milliseconds is about
            // 24.8 days.
            if (waitTime <= 0) 
            {
                waitTime = int.MaxValue;
            }

            try
            {                
                Process process = new Process
                {
                    StartInfo =
                    {
                        FileName = exe,
                        Arguments = args,
                        UseShellExecute = false,
                        CreateNoWindow = false
                    }
                };

                if (!string.IsNullOrEmpty(workingdirectory))
                {
                    process.StartInfo.WorkingDirectory = workingdirectory;
                }

                process.Start();             
                // If the wait ends before the process exits, reading ExitCode throws, and the
                // catch turns that into a ProcessException like any start failure.
                process.WaitForExit(waitTime);

                return process.ExitCode;
            }
            catch (Exception ex)
            {
                // Every failure, including a missing exe, is rethrown as ProcessException carrying
                // the exe and arguments, with the inner exception's message in the text.
                throw new ProcessException("Failed to execute process: " + ex.Message, exe, args);
            }
        }

        private static void LaunchCantataDriverUpgrade(string installFolder, bool is64Bit, EzTrace trace)
        {
            int doctransOEM = 0;
            // Counts processes with that exact name on the local machine; only a count of zero
            // leads to starting the service below.
            doctransOEM = Process.GetProcessesByName("DocTransportOEM").Length;
            trace.Info(string.Format("DocTransportOEM found {0} Processes", doctransOEM));

            try
            {
                if (doctransOEM == 0)
                {
                    // Start throws if the service is missing or already running, and WaitForStatus
                    // throws after 10 seconds without reaching Running. Both land in the catch,
                    // which only logs, so the config tool still runs afterwards.
                    ServiceController sc = new ServiceController("RFDOCTRANSOEM");
                    TimeSpan timeout = TimeSpan.FromMilliseconds(10000); //10 seconds

                    sc.Start();
                    sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                }
            }
            catch (Exception ex)
            {
                trace.Error(string.Format("DocTransportOEM error starting DocTransportOEM {0}", ex.Message));
            }

            // grab path to config tool
            string configToolPath = Path.Combine(installFolder, string.Format(@"DocTransport\Brooktrout\{0}", "configtool.exe"));
            if (File.Exists(configToolPath))
            {
                trace.Info(string.Format("About to call Brooktrout Config Tool"));
                // Runs the tool with /s from its own folder and a wait of 0, which
                // SpawnCantataProcess treats as no practical limit. A nonzero exit code is only
                // logged, while a ProcessException propagates to the caller.
                int returnCode = SpawnCantataProcess(configToolPath, "/s", Path.GetDirectoryName(configToolPath), 0);
                trace.Info(string.Format("Brooktrout Config Tool {0} returned with exit code {1}.", configToolPath, returnCode));
            }
            else
            {
                trace.Warning(string.Format("Brooktrout Config Tool not found."));
            }
        }

        /// <summary>
        /// Determines whether there are existing RF Cantata driver
        /// </summary>
        /// <param name="trace">Trace object</param>
        /// <returns>Cantata Drivers exist?</returns>
        private static bool IsCantataDriverUpgradeNeeded(EzTrace trace) 
        {
            bool retVal = false;
            ProductComponent prodComponents;
            // The installed-components flags are cast to int and tested for this single bit; only
            // when it is set is the registry read.
            int cantataOEMProductmask = 0x40000;
            prodComponents = ProductInfo.QueryInstalledComponents(string.Empty);
            if ((((int)prodComponents) & cantataOEMProductmask) > 0)
            {
                // cantata driver installed.
                // now, determine it is active or not by the registry value:
                // \HKEY_CLASSES_ROOT\WelleTec\Board!Enable
                int isItActive = RegistryUtil.GetValue("\\HKCR\\WelleTec\\Board", "Enable", -1);
                // A missing Enable value yields the default -1, which the first test excludes
                // because -1 & 1 is 1. Only bit 0 decides the result: Enable = 3 gives 3 & 1 = 1
                // and true, while Enable = 2 gives 0 and false.
                if ((isItActive != -1) && ((isItActive & 0x01) == 1))
                {
                    retVal = true;
                    trace.Info(string.Format("Cantata Drivers installed: check result derived from the \\HKCR\\WelleTec\\Board\\Enable registry value set to 1."));   
                }
            }

            return retVal;
        }
        #endregion


        /// <summary>
        /// Replaces every [INSTALLDIR] token in the XSL template with the short form of
        /// installFolder\Production plus a trailing backslash, so the token expands to a folder
        /// prefix. The template must already exist at that path.
        /// </summary>
        public static void ConfigureJavaXML(string installFolder, EzTrace trace)
        {
            // point our ApplicationPath to represent the <InstallFolder>\Production path
            string productionFolder = Path.Combine(installFolder, "Production");

            // set filename path to the xsl
            string fileName = Path.Combine(productionFolder, @"xml\xsl\XML_FAX_SUBMIT.xsl");

            // the application path to substitute into the xsl should be in a short (8.3-format) path
            string shortPath = PathUtils.ToShortPathName(productionFolder) + @"\";

            // configure the xsl file
            ReplaceInFile(fileName, "[INSTALLDIR]", shortPath);
        }

        // replaces "oldvalue" with "newvalue" in file "file"
        public static void ReplaceInFile(string file, string oldValue, string newValue)
        {
            // read in the entire file
            string fileData = File.ReadAllText(file);

            // replace "oldvalue" with "newvalue"
            fileData = fileData.Replace(oldValue, newValue);

            // even if the file is read-only, we need to configure it (overwrite it in place)
            WelleTec.Tools.IO.File.ClearReadOnlyFlag(file);

            // write out the file
            File.WriteAllText(file, fileData);
        }


       

        #region Install Folder Tests

        /// <summary>
        /// Shared by the validation methods; each call passes a message key together with English
        /// text for that message.
        /// </summary>
        private static readonly Localizer loc = new Localizer();

        /// <summary>
        /// Checks run cheapest first and stop at the first failure, each throwing a plain Exception
        /// with a localized message; only the last two touch the disk. A null location passes the
        /// empty test and fails inside GetDriveLetter when Length is read.
        /// </summary>
        public static void ValidateInstallFolder ( string location, bool isClientOnlyMsi  )
        {
            if (location == string.Empty)
            {
                throw new Exception(loc.Get("InstallLocationCannotBeEmpty", "The installation location cannot be empty."));
            }

            // is the drive letter specified?
            char driveLetter = GetDriveLetter(location);
            // UNC paths such as \\server\share have no colon at index 1 and are rejected here.
            if (driveLetter == '\0')
            {
                throw new Exception(loc.Get("InstallLocationMustHaveDriveLetter", "The installation location must include a drive letter."));
            }

            // is the path valid?
            if (!Path.IsPathRooted(location))
            {
                throw new Exception(loc.Get("InstallLocationMustBeAbsolute", "The installation location must be a complete path, including a drive letter."));
            }

            // is this path on removable media?
            if (IsRemovable(location))
            {
                throw new Exception(loc.Get("InstallLocationCannotBeRemovable", "The installation location cannot be an optical disc device, such as a CD or DVD-ROM."));
            }

            // is the root path specified (the root folder is not allowed)
            if (string.IsNullOrEmpty(Path.GetDirectoryName(location)))
            {
                // GetDirectoryName returns null for a drive root such as C:\, so that input is
                // rejected here.
                throw new Exception(loc.Get("InstallLocationMustHaveFolder", "The installation location must specify a folder name; it cannot be the drive's root folder."));
            }

            // Check for other chars
            if (location.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || location.Contains("/"))
            {
                // Forward slashes are rejected explicitly because they are not in the
                // invalid-character list, so the path must use backslashes only.
                throw new Exception(loc.Get("InstallLocationMustNotHaveInvalidPathChars", "The installation location must contain valid characters in the path."));
            }

            // The permission test runs before the space check and removes any folder it created,
            // so a later space failure leaves no folder behind from this call.
            CheckDirectoryPermissions(location);
            CheckDiskSpaceAvailable(location, isClientOnlyMsi);
        }

        /// <summary>
        /// Compared with the WMI FreeSpace value, which is in bytes: 3 × 1024³ = 3221225472.
        /// </summary>
        private const ulong MinimumDiskSpaceavailable = 3221225472; // 3 GB

        public static void CheckDiskSpaceAvailable(string location, bool isClientOnlyMsi)
        {
            // For C:\App the root is C:\, and stripping backslashes leaves C:, the DeviceID form
            // win32_logicaldisk uses; a null root skips the check.
            string rootPath = Path.GetPathRoot(location);
            if (rootPath != null)
            {
                // http://msdn2.microsoft.com/en-us/library/system.io.driveinfo.availablefreespace.aspx
                // http://msdn2.microsoft.com/en-us/library/aa394173.aspx
                ManagementObject disk = new ManagementObject(string.Format("win32_logicaldisk.deviceid=\"{0}\"", rootPath.Replace("\\", "")));
               
                // Get loads the instance's properties and throws if no logical disk has that id.
                disk.Get();

                ulong diskSize = (ulong)disk["FreeSpace"];
                // Client-only installs need 1610612736 bytes (1.5 × 1024³) and others need
                // 3221225472. For example, 2 GB free passes a client-only install and fails a full
                // one.
                ulong minSpace = isClientOnlyMsi ? 1610612736UL : MinimumDiskSpaceavailable;
                if (diskSize < minSpace)
                {
                    throw new Exception(
                        loc.Get(
                            "InstallLocationMustMoreDiskSpace",
                            string.Format(
                                "The installation location does not meet the minimum disk space requirement of {0:}GB free, installation is unable to continue.",
                                (ulong)3)));
                }
            }
        }
        public static void CheckDirectoryPermissions(string location)
        {
            // Records whether this call made the folder, so cleanup removes only a folder that did
            // not exist before.
            bool createdFolder = false;

            // create the folder, if it doesn't exist
            if (!Directory.Exists(location))
            {
                try
                {
                    // CreateDirectory also creates any missing parent folders, but only the leaf
                    // folder is removed at the end.
                    Directory.CreateDirectory(location);
                    createdFolder = true;
                }
                catch (Exception)
                {
                    throw new Exception(loc.Get("InstallLocationCannotCreateFolder", "Unable to create the installation folder; this process must have permission to create the specified folder."));
                }
            }

            // create a test file
            string tempFile = Path.Combine(location, DateTime.Now.Ticks + ".tmp");
            try
            {
                // The tick count makes a name unlikely to clash with existing files; the file is
                // created empty and closed at once so the delete step can remove it.
                using (StreamWriter sw = File.CreateText(tempFile))
                {
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(loc.Get("InstallLocationCannotCreateWritableFile", "Unable to create a writable file in the installation folder; this process must have permission to create writable files in the specified folder."), ex.Message));
            }

            // clean up
            try
            {
                File.Delete(tempFile);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(loc.Get("InstallLocationCannotDeleteFile", "Unable to delete a file in the installation folder; this process must have permission to delete files in the specified folder."), ex.Message));
            }
            if (createdFolder)
            {
                try
                {
                    // Without the recursive flag this removes the folder only while it is empty,
                    // which holds once the test file is gone.
                    Directory.Delete(location);
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format(loc.Get("InstallLocationCannotDeleteFolder", "Unable to delete the specified folder: {0}"), ex.Message));
                }
            }
        }

        /// <summary>
        /// Only optical drives count here, so a drive reporting DriveType.Removable returns false,
        /// and so does a path with no drive letter.
        /// </summary>
        public static bool IsRemovable(string rootedPath)
        {
            bool isRemovableDrive = false;

            char driveLetter = GetDriveLetter(rootedPath);
            if (driveLetter != '\0')
            {
                DriveInfo info = new DriveInfo(driveLetter.ToString());
                if (info.DriveType == DriveType.CDRom)
                {
                    isRemovableDrive = true;
                }
            }
            return isRemovableDrive;
        }

        /// <summary>
        /// Gets the drive letter of a rooted path (e.g., used with path names as "C:\path\...").
        /// </summary>
        /// <param name="rootedPath">The rooted drive path.</param>
        /// <returns>The drive letter, or '\0' if the letter could not be determined.</returns>
        public static char GetDriveLetter(string rootedPath)
        {
            char driveLetter = '\0';
            // Index 0 is returned as-is without checking that it is a letter. C:\App gives 'C',
            // \\server\share gives '\0', and a one-character string gives '\0' because of the
            // length test.
            if (rootedPath.Length > 1 && rootedPath[1] == ':') driveLetter = rootedPath[0];
            return driveLetter;
        }
        #endregion

    }
}
