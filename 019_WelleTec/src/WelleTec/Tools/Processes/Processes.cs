/*
 * Runs an installer through the shell from the installer's own folder, waits for it, and turns its
 * exit code into a result. Exit 3010 sets IsRebootRequired, exit 1602 throws
 * UserCancelledException, and any other non-zero code throws unless the caller listed it to be
 * ignored. Launch failures are mapped in LaunchProcess to either UserCancelledException or a
 * wrapped Exception. The static RunInBackground flag decides whether launched windows are hidden.
 */
using System;
using System.Diagnostics;
using static WelleTec.Tools.Diagnostics.EzTrace;
using System.IO;
using WelleTec.Tools.Localization;

namespace WelleTec.Tools.Processes
{
    public class UserCancelledException : Exception
    {
        /// <summary>
        /// The default message is looked up once, when the type is first initialized, through this
        /// static Localizer.
        /// </summary>
        private static readonly Localizer loc = new Localizer();

        private static readonly string DefaultMessage =
            loc.Get("DefaultMessage", "The operation was cancelled by the user.");

        public UserCancelledException()
            : base(DefaultMessage)
        {
        }

        public UserCancelledException(string message)
            : base(message)
        {
        }
    }

    public class Processes
    {
        private static readonly Localizer loc = new Localizer();
        /// <summary>
        /// Static, so it is shared by every instance; SetRunInBackground is an instance method but
        /// changes it for all of them.
        /// </summary>
        public static bool RunInBackground = false;

        public void SetRunInBackground(bool val)
        {
            Processes.RunInBackground = val;
        }

        /// <summary>
        /// Set only by LaunchInstall on exit 3010 and never cleared here, so it stays true across
        /// later installs on the same instance.
        /// </summary>
        public bool IsRebootRequired;

        public void LaunchInstall(string exe, string args, params int[] exitCodesToIgnore)
        {
            int exitCode = Launch(exe, args);
            ProcessTrace.Verbose(String.Format("Launch {0} returned {1}", exe, exitCode));

            if (exitCode == 3010)       //  ERROR_SUCCESS_REBOOT_REQUIRED
            {
                IsRebootRequired = true;
            }
            else if (exitCode == 1602) // ERROR_INSTALL_USEREXIT
            {
                string msg = loc.Get("InstallCancelled", "The {0} install was cancelled by the user.");
                msg = String.Format(msg, exe);
                throw new UserCancelledException(msg);
            }
            else if (exitCode != 0)
            {
                bool error = true;

                // Example: LaunchInstall("setup.exe", "/q", 42) treats exit 42 as success; 3010
                // and 1602 are handled before this list and cannot be ignored through it.
                foreach (int ex in exitCodesToIgnore)
                {
                    if (ex == exitCode)
                    {
                        error = false;
                        break;
                    }
                }

                if (error)
                {
                    string msg = loc.Get("InstallError", "An error occurred during the '{0}' install (exit code was {1}).");
                    msg = String.Format(msg, exe, exitCode);
                    throw new Exception(msg);
                }
            }
        }

        private static int Launch(string exe, string args)
        {
            int exitCode = 0;

            // Splits C:\Setup\setup.exe into the working directory C:\Setup and the file name
            // setup.exe; a bare name falls back to the current directory. With shell execute, the
            // bare name is looked up in that working directory.
            string workingDirectory = Path.GetDirectoryName(exe);
            workingDirectory = String.IsNullOrEmpty(workingDirectory) ? Environment.CurrentDirectory : workingDirectory;

            exe = Path.GetFileName(exe);

            string commandline = String.Format("Working Directory:\n\t{0}\n\nExecutable Path:\n\t{1}\n\nCommand Line Arguments:\n\t{2}",
                workingDirectory, exe, args);

            exitCode = LaunchProcess(exe, workingDirectory, args);

            return exitCode;
        }

        private static int LaunchProcess(string exe, string workingDirectory, string args)
        {
            bool waitForExit = true;

            Process process = new Process();
            try
            {
                process.StartInfo.FileName = exe;
                process.StartInfo.Arguments = args;
                process.StartInfo.UseShellExecute = true;
                if (RunInBackground)
                {
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                }
                // With the error dialog off, a launch failure reaches the catch below as an
                // exception rather than as a shell message box.
                process.StartInfo.ErrorDialog = false;
                process.StartInfo.WorkingDirectory = workingDirectory;
                process.Start();

                if (waitForExit)
                {
                    process.WaitForExit();

                    return process.ExitCode;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                // A Win32Exception with native code 1223 becomes UserCancelledException; any other
                // failure is wrapped, with the original as the inner exception, in a message
                // naming the working directory combined with the file name.
                if (e is System.ComponentModel.Win32Exception && ((System.ComponentModel.Win32Exception)e).NativeErrorCode == 1223)
                {
                    string msg = loc.Get("AppLaunchCancelled", "The user cancelled the launch of '{0}'.");
                    msg = String.Format(msg, exe);
                    throw new UserCancelledException(msg);
                }
                else
                {
                    string msg = loc.Get("AppFailedToLaunch", "Unable to launch '{0}' from '{1}'.");
                    string fileSpecGuess = Path.Combine(workingDirectory, exe);
                    msg = String.Format(msg, exe, fileSpecGuess);
                    throw new Exception(msg, e);
                }
            }
            finally
            {
                // Runs on every path, including after ExitCode has been read for the return value,
                // to release the Process object's resources.
                process.Close();
            }
        }
    }
}
