/*
 * Static installer helpers for a board driver package and for checking a chosen install folder.
 * The settings and license methods build paths under the install folder and under the native
 * Common Files folder. File work outside the install folder runs inside a DisableWow64Redirect
 * scope, so a 32-bit installer reaches the 64-bit locations. The upgrade step may first start a
 * service and run a configuration tool, then publishes the license folder in an environment
 * variable. ValidateInstallFolder runs an ordered chain of checks and throws an Exception with a
 * localized message at the first failure.
 */
using Microsoft.VisualBasic;
using Microsoft.Win32;
using WelleTec.Tools;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Processes;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Text;
using System;
using System.Diagnostics;
using System.Management;
using System.ServiceProcess;
using System.IO;
using System.Runtime.InteropServices;


namespace WelleTec.Install
{
    /// <summary>
    /// Shared state is limited to the localizer and the disk-space constant, so every method can be
    /// called on its own and in any order.
    /// </summary>
    [ComVisible(false)]
    public static class FileConfig
    {
        /// <summary>
        /// Required free bytes for a full install: 1610612736 + 1610612736 = 3221225472 bytes,
        /// which is 3 GiB; a client-only install needs just one 1610612736-byte share.
        /// </summary>
        private const ulong MinimumDiskSpaceavailable = 1610612736UL + 1610612736UL;
        /// <summary>
        /// Every validation message goes through this localizer, with the English text passed as
        /// the fallback.
        /// </summary>
        private static readonly WelleTec.Tools.Localization.Localizer loc = new WelleTec.Tools.Localization.Localizer();

        /// <summary>
        /// Turns off WOW64 file system redirection for the calling thread on construction and
        /// restores it on Dispose, so it belongs in a using block around the file calls that need
        /// native system paths. On a 32-bit OS the disable call fails, Success stays false and
        /// Dispose does nothing.
        /// </summary>
        [ComVisible(false)]
        public class DisableWow64Redirect : IDisposable
        {
            /// <summary>
            /// Token from the disable call; Wow64RevertWow64FsRedirection needs it to restore the
            /// earlier state.
            /// </summary>
            private readonly IntPtr oldValue;
            private bool success;

            [DllImport("kernel32", EntryPoint = "Wow64DisableWow64FsRedirection")]
            private static extern bool Wow64DisableWow64FsRedirection(out IntPtr oldValue);

            [DllImport("kernel32", EntryPoint = "Wow64RevertWow64FsRedirection")]
            private static extern bool Wow64RevertWow64FsRedirection(IntPtr oldValue);

            public DisableWow64Redirect()
            {
                Success = Wow64DisableWow64FsRedirection(out oldValue);
            }

            [ComVisible(false)]
            public bool Success
            {
                [ComVisible(false)]
                get
                {
                    return success;
                }
                private set
                {
                    success = value;
                }
            }

            [ComVisible(false)]
            public void Dispose()
            {
                // Reverts only when the disable call succeeded. Success then holds the result of
                // the revert.
                if (Success)
                {
                    Success = Wow64RevertWow64FsRedirection(oldValue);
                }
            }
        }


        /// <summary>
        /// Writes the driver's settings.cfg as key=value lines that point into the driver subfolder
        /// of the install folder. For example, with D:\App the file goes to
        /// D:\App\DocTransport\Brooktrout\settings.cfg and firmware_dir is
        /// D:\App\DocTransport\Brooktrout. StreamWriter replaces any existing file, and the folder
        /// must already exist.
        /// </summary>
        [ComVisible(false)]
        public static void CreateBrooktroutSettingsFile(string installFolder, WelleTec.Tools.Diagnostics.EzTrace trace)
        {
            string fileName = Path.Combine(installFolder, @"DocTransport\Brooktrout\settings.cfg");
            string btFolderPath = Path.Combine(installFolder, @"DocTransport\Brooktrout");

            StreamWriter wr = new StreamWriter(fileName);
            // home_dir is written with an empty value, and ip_stack_config below is a fixed
            // literal rather than a path.
            wr.WriteLine("home_dir=");
            wr.WriteLine("inf_source_path={0}", Path.Combine(btFolderPath, @"pnp\trxstream.inf"));
            wr.WriteLine("firmware_dir={0}", btFolderPath);
            wr.WriteLine("protocol_dir={0}", btFolderPath);
            wr.WriteLine("btcall_cfg_path={0}", Path.Combine(btFolderPath, "btcall.cfg"));
            wr.WriteLine("cc_cfg_path={0}", Path.Combine(btFolderPath, "callctrl.cfg"));
            wr.WriteLine("log_cfg_path={0}", Path.Combine(btFolderPath, "configuration.log"));
            wr.WriteLine("lic_mgr_path={0}", Path.Combine(btFolderPath, "brktlicmgr.exe"));
            wr.WriteLine("vb_fname={0}", Path.Combine(btFolderPath, "bostvb.dll"));
            wr.WriteLine("ip_stack_config=none");
            wr.Close();
        }

        /// <summary>
        /// Copies the OEM license file from the install folder into a folder under the native
        /// Common Files folder and overwrites any earlier copy. A missing source file is only a
        /// warning, but copy or folder errors propagate to the caller.
        /// </summary>
        [ComVisible(false)]
        public static void CopyOEMLicenseFile(string installFolder, WelleTec.Tools.Diagnostics.EzTrace trace)
        {
            string oemFile = Path.Combine(installFolder, @"DocTransport\Brooktrout\capoem_new.lic");

            //
            // If the file is not there, we just return. Not an error
            // 
            if (!File.Exists(oemFile))
            {
                trace.Warning("Unable to locate the OEM license file.");
                return;
            }

            using (new DisableWow64Redirect())
            {
                trace.Info("About to copy the OEM license file");

                // CommonProgramW6432 names the 64-bit Common Files folder even inside a 32-bit
                // process. Where it is absent, as on 32-bit Windows, the folder reported for this
                // process is used instead.
                string cpf = Environment.GetEnvironmentVariable("CommonProgramW6432");
                if (string.IsNullOrEmpty(cpf))
                {
                    cpf = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
                }

                string brkFolder = Path.Combine(cpf, "Brooktrout");
                // The folder is created first because File.Copy does not create missing target
                // folders.
                Directory.CreateDirectory(brkFolder);
                System.IO.File.Copy(oemFile, Path.Combine(brkFolder, "capoem_new.lic"), true);
            }
        }

        /// <summary>
        /// Mirror of CopyOEMLicenseFile that deletes the copied license file. It resolves the same
        /// folder the same way and swallows every exception, so uninstall continues even if the
        /// file is locked or the folder is missing.
        /// </summary>
        [ComVisible(false)]
        public static void RemoveOEMLicenseFile(WelleTec.Tools.Diagnostics.EzTrace trace)
        {
            try
            {
                using (new DisableWow64Redirect())
                {
                    trace.Info("About to delete the OEM license file");

                    string cpf = Environment.GetEnvironmentVariable("CommonProgramW6432");
                    if (string.IsNullOrEmpty(cpf))
                    {
                        cpf = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
                    }

                    string brkFolder = Path.Combine(cpf, "Brooktrout");
                    string fileName = Path.Combine(brkFolder, "capoem_new.lic");

                    if (File.Exists(fileName))
                    {
                        System.IO.File.Delete(fileName);
                    }
                }
            }
            catch (Exception)
            {
                // ignore errors
            }

        }

        /// <summary>
        /// When isUpgrade or is64Bit is true, runs the configuration tool first. In every case it
        /// then points BRKTD_LICENSE_FILE at the native Common Files license folder, the same
        /// folder CopyOEMLicenseFile fills.
        /// </summary>
        [ComVisible(false)]
        public static void UpgradeBrooktroutConfigFiles(string installFolder, bool isUpgrade, bool is64Bit, WelleTec.Tools.Diagnostics.EzTrace trace)
        {
            if (isUpgrade | is64Bit)
            {
                LaunchCantataDriverUpgrade(installFolder, is64Bit, trace);
            }
            using (new DisableWow64Redirect())
            {
                string cpf = Environment.GetEnvironmentVariable("CommonProgramW6432");
                if (string.IsNullOrEmpty(cpf))
                {
                    cpf = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
                }
                // The variable is set at three scopes. Machine and User persist it in the
                // registry, and Process lets this installer and any process it starts see it at
                // once, since the other scopes do not update the current environment.
                Environment.SetEnvironmentVariable("BRKTD_LICENSE_FILE", Path.Combine(cpf, "Brooktrout"), EnvironmentVariableTarget.Machine);
                Environment.SetEnvironmentVariable("BRKTD_LICENSE_FILE", Path.Combine(cpf, "Brooktrout"), EnvironmentVariableTarget.User);
                Environment.SetEnvironmentVariable("BRKTD_LICENSE_FILE", Path.Combine(cpf, "Brooktrout"), EnvironmentVariableTarget.Process);
            }
        }

        /// <summary>
        /// Runs exe synchronously and returns its exit code. A waitTime of zero or less means
        /// int.MaxValue milliseconds, an effectively unbounded wait. Any failure, including reading
        /// ExitCode from a process that has not exited when the wait ends, is rethrown as a
        /// ProcessException that carries exe and args.
        /// </summary>
        private static int SpawnCantataProcess(string exe, string args, string workingdirectory, int waitTime)
        {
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
                process.WaitForExit(waitTime);
                return process.ExitCode;
            }
            catch (Exception ex)
            {
                throw new ProcessException("Failed to execute process: " + ex.Message, exe, args);
            }
        }

        /// <summary>
        /// Makes sure the transport service is running, then runs configtool.exe silently with /s
        /// from its own folder and waits without a limit. A service start failure, or the 10000 ms
        /// (10 s) status wait timing out, is only logged, so the tool still runs. The tool's exit
        /// code is only traced; a missing tool is a warning, not an error.
        /// </summary>
        private static void LaunchCantataDriverUpgrade(string installFolder, bool is64Bit, WelleTec.Tools.Diagnostics.EzTrace trace)
        {
            // If DocTransportOEM is not running, start its service before launching the config tool
            int iProcesses = Process.GetProcessesByName("DocTransportOEM").Length;
            trace.Info(string.Format("DocTransportOEM found {0} Processes", iProcesses));
            try
            {
                if (iProcesses == 0)
                {
                    ServiceController RfDocTransportSvc = new ServiceController("RFDOCTRANSOEM");
                    TimeSpan timeout = TimeSpan.FromMilliseconds(10000);
                    RfDocTransportSvc.Start();
                    RfDocTransportSvc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                }
            }
            catch (Exception ex)
            {
                trace.Error(string.Format("DocTransportOEM error starting DocTransportOEM {0}", ex.Message));
            }

            const string configExe = "configtool.exe";
            string path = Path.Combine(installFolder, string.Format(@"DocTransport\Brooktrout\{0}", configExe));

            if (File.Exists(path))
            {
                trace.Info(string.Format("About to call Brooktrout Config Tool"));
                int exitCode = SpawnCantataProcess(path, @"/s", Path.GetDirectoryName(path), 0);
                trace.Info(string.Format("Brooktrout Config Tool {0} returned with exit code {1}.", path, exitCode));
            }
            else
            {
                trace.Warning(string.Format("Brooktrout Config Tool not found."));
            }
        }

        /// <summary>
        /// Reports true only when the hardware component is installed and the registry Enable value
        /// has bit 0 set. -1 is the default for a missing value, and since -1 also has bit 0 set it
        /// is excluded explicitly. Examples: Enable=3 gives true, Enable=2 gives false, and a
        /// missing value gives false.
        /// </summary>
        private static bool IsCantataDriverUpgradeNeeded(WelleTec.Tools.Diagnostics.EzTrace trace)
        {
            bool cantataDriversNeedUpgrading = false;

            //  If CantataDrivers are installed we will always need to reinstall.
            if ((ProductInfo.QueryInstalledComponents(string.Empty) & ProductInfo.WelleTecComponents.Hardware) > 0)
            {
                int iBoardEnabled = RegistryUtil.GetValue<int>(@"\HKCR\WelleTec\Board", "Enable", -1);

                //  Check Enable is prohibit value for AnalogService to be installed
                if (iBoardEnabled != -1 && (iBoardEnabled & 0x01) == 1)
                {
                    cantataDriversNeedUpgrading = true;
                    trace.Info(string.Format("Cantata Drivers installed: check result derived from the \\HKCR\\WelleTec\\Board\\Enable registry value set to 1."));
                }
            }
            return cantataDriversNeedUpgrading;
        }


        /// <summary>
        /// Replaces every [INSTALLDIR] token in the XSL file with the value
        /// PathUtils.ToShortPathName returns for the Production folder, plus a trailing backslash
        /// so text appended to the token forms a path.
        /// </summary>
        [ComVisible(false)]
        public static void ConfigureJavaXML(string installFolder, WelleTec.Tools.Diagnostics.EzTrace trace)
        {
            string prodDir = Path.Combine(installFolder, "Production");
            string xslFile = Path.Combine(prodDir, @"xml\xsl\XML_FAX_SUBMIT.xsl");
            string installDir = PathUtils.ToShortPathName(prodDir);
            installDir += "\\";

            ReplaceInFile(xslFile, "[INSTALLDIR]", installDir);
        }

        [ComVisible(false)]
        public static void ReplaceInFile(string file, string oldValue, string newValue)
        {
            string content = System.IO.File.ReadAllText(file);
            content = content.Replace(oldValue, newValue);
            // Must run before the write, because File.WriteAllText throws
            // UnauthorizedAccessException on a file marked read-only.
            WelleTec.Tools.IO.File.ClearReadOnlyFlag(file);     // make sure we can write to it

            System.IO.File.WriteAllText(file, content);
        }

        /// <summary>
        /// Checks run in this order and the first failure throws. Cheap string checks come first.
        /// Then comes the permission probe, which may briefly create the folder, and last the WMI
        /// free-space query. A null location passes the empty check and then fails in
        /// GetDriveLetter with a NullReferenceException.
        /// </summary>
        [ComVisible(false)]
        public static void ValidateInstallFolder(string location, bool isClientOnlyMsi)
        {
            if (location == string.Empty)
            {
                throw new Exception(loc.Get("InstallLocationCannotBeEmpty", "The installation location cannot be empty."));
            }

            // UNC paths such as \\server\share have no letter at index 0 followed by ':' and are
            // rejected here.
            if (GetDriveLetter(location) == 0)
            {
                throw new Exception(loc.Get("InstallLocationMustHaveDriveLetter", "The installation location must include a drive letter."));
            }

            if (!Path.IsPathRooted(location))
            {
                throw new Exception(loc.Get("InstallLocationMustBeAbsolute", "The installation location must be a complete path, including a drive letter."));
            }

            if (IsRemovable(location))
            {
                throw new Exception(loc.Get("InstallLocationCannotBeRemovable", "The installation location cannot be an optical disc device, such as a CD or DVD-ROM."));
            }

            // Path.GetDirectoryName returns null for a drive root such as C:\, so a bare drive is
            // rejected. C:\App gives C:\ and passes.
            if (String.IsNullOrEmpty(Path.GetDirectoryName(location)))
            {
                throw new Exception(loc.Get("InstallLocationMustHaveFolder", "The installation location must specify a folder name; it cannot be the drive's root folder."));
            }

            // '/' is rejected separately because it is a valid directory separator for the Path
            // methods and so is not among the invalid characters.
            if (location.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || location.Contains("/"))
            {
                throw new Exception(loc.Get("InstallLocationMustNotHaveInvalidPathChars", "The installation location must contain valid characters in the path."));
            }

            CheckDirectoryPermissions(location);
            CheckDiskSpaceAvailable(location, isClientOnlyMsi);
        }

        /// <summary>
        /// Queries WMI for the logical disk of location's root and throws when FreeSpace is below
        /// the required amount. For C:\App\X the root C:\ becomes the device id C:, and the query
        /// path is win32_logicaldisk.deviceid="C:". Client-only installs need 1610612736 bytes; all
        /// others need MinimumDiskSpaceavailable.
        /// </summary>
        [ComVisible(false)]
        public static void CheckDiskSpaceAvailable(string location, bool isClientOnlyMsi)
        {
            string drive = Path.GetPathRoot(location);

            if (drive != null)
            {
                string deviceId = drive.Replace("\\", "");
                string wmistr = string.Format("win32_logicaldisk.deviceid=\"{0}\"", deviceId);
                ManagementObject disk = new ManagementObject(wmistr);
                disk.Get();
                ulong freeSpace = (ulong)disk["FreeSpace"];

                ulong minDiskSpace = isClientOnlyMsi ? 1610612736UL : MinimumDiskSpaceavailable;

                if (freeSpace < minDiskSpace)
                {
                    throw new Exception(loc.Get("InstallLocationMustMoreDiskSpace", string.Format("The installation location does not meet the minimum disk space requirement of {0:}GB free, installation is unable to continue.", 3UL)));
                }
            }
        }

        /// <summary>
        /// Proves the process can create a folder, create a file and delete a file at location by
        /// actually doing so. It then removes the folder again if it created it. The temporary file
        /// name comes from the current tick count, for example 638000000000000000.tmp, which makes
        /// a clash with an existing file unlikely.
        /// </summary>
        [ComVisible(false)]
        public static void CheckDirectoryPermissions(string location)
        {
            bool didCreateFolder = false;

            // if the folder does not exist, attempt to create it.
            if (!Directory.Exists(location))
            {
                try
                {
                    Directory.CreateDirectory(location);
                    didCreateFolder = true;
                }
                catch (Exception)
                {
                    throw new Exception(
                        loc.Get("InstallLocationCannotCreateFolder", "Unable to create the installation folder; this process must have permission to create the specified folder."));
                }
            }

            // check to see if a file can be created in the folder.  If not this installation will never work.
            string directoryString = location;

            string tempFile = Path.Combine(directoryString, DateTime.Now.Ticks + ".tmp");

            try
            {
                using (StreamWriter sr = File.CreateText(tempFile))
                {
                    sr.Close();
                }
            }
            catch (Exception e)
            {
                throw new Exception(string.Format(
                    loc.Get("InstallLocationCannotCreateWritableFile",
                            "Unable to create a writable file in the installation folder; this process must have permission to create writable files in the specified folder."),
                    e.Message));
            }

            // wait, now make sure we can delete it to complete the test
            try
            {
                File.Delete(tempFile);
            }
            catch (Exception e2)
            {
                throw new Exception(string.Format(
                     loc.Get("InstallLocationCannotDeleteFile",
                             "Unable to delete a file in the installation folder; this process must have permission to delete files in the specified folder."),
                     e2.Message));
            }

            // clean up the folder we created, since this routine doesn't imply assumptions, once we are done, don't strand the folder
            if (didCreateFolder)
            {
                try
                {
                    // Non-recursive delete of the leaf folder only. If CreateDirectory also
                    // created missing parent folders, those parents are left in place.
                    Directory.Delete(location);
                }
                catch (Exception e3)
                {
                    throw new Exception(string.Format(
                        loc.Get("InstallLocationCannotDeleteFolder", "Unable to delete the specified folder: {0}"),
                        e3.Message));
                }
            }
        }


        /// <summary>
        /// Only a CD-ROM drive type counts. DriveType.Removable, such as a USB stick, returns
        /// false, and so does a path without a drive letter.
        /// </summary>
        [ComVisible(false)]
        public static bool IsRemovable(string rootedPath)
        {
            bool isRemovable = false;

            char driveLetter = GetDriveLetter(rootedPath);
            if (driveLetter != 0)
            {
                DriveInfo di = new DriveInfo(driveLetter.ToString());
                if (di.DriveType == DriveType.CDRom)
                {
                    isRemovable = true;
                }
            }

            return isRemovable;
        }

        /// <summary>
        /// Returns the character before a ':' at index 1, or '\0' when there is none. C:\App gives
        /// 'C', while a one-character string or \\server gives '\0'. The character is not checked
        /// to be a letter.
        /// </summary>
        [ComVisible(false)]
        public static char GetDriveLetter(string rootedPath)
        {
            char driveLetter = '\0';

            if (rootedPath.Length > 1 && rootedPath[1] == ':')
            {
                driveLetter = rootedPath[0];
            }

            return driveLetter;
        }
    }
}
