/*
 * Installs server roles or features by running the ServerManagerCmd tool. AddServerFeature turns a
 * WindowsServerFeature value into an "-install name" argument. RunServerManagerCmd starts the tool
 * without a shell, waits for it to exit, and returns only the exit codes listed in ExitCodes.
 * AddServerFeature then maps the reboot code to RebootStatus.Required and the other passed codes
 * to NotRequired. A failure to start and any exit code outside ExitCodes both become
 * InvalidOperationException.
 */
using System;
using Fax.Localization;
using System.Diagnostics;

namespace Fax.Configuration
{
    public static class WindowsServerConfiguration
    {
        /// <summary>
        /// Adds a Windows Server 2003/2008 role to an existing installation.
        /// </summary>
        /// <param name="feature">The server feature to add.</param>
        /// <returns>RebootStatus.Required if a reboot is needed, RebootStatus.NotRequired otherwise.</returns>
        public static RebootStatus AddServerFeature(WindowsServerFeature feature)
        {
            // The trailing space separates the switch from the feature name appended below. For
            // example, IsapiExt yields "-install Web-ISAPI-Ext".
            string args = "-install ";

            switch (feature)
            {
                case WindowsServerFeature.Asp:
                    args += "web-asp";
                    break;
                case WindowsServerFeature.AspDotNet:
                    args += "web-asp-net";
                    break;
                case WindowsServerFeature.IsapiExt:
                    args += "Web-ISAPI-Ext";
                    break;
                case WindowsServerFeature.DotNet30:
                    args += "NET-Framework-Core";
                    break;
                // Any value without a case, including an integer cast to the enum, throws before
                // the tool is started.
                default:
                    throw new InvalidOperationException(
                        new LocalizedString(typeof(WindowsServerConfiguration), "WindowsServerFeature.Unknown", "Unknown WindowsServerFeature value '{0}'.", feature));
            }

            int result = RunServerManagerCmd(args); 
            // Exit code 3010 gives Required, while 0 and NoChangesRequired give NotRequired. Every
            // other code has already thrown inside RunServerManagerCmd.
            return (result == (int)ExitCodes.RebootRequired) ? RebootStatus.Required : RebootStatus.NotRequired;
        }

        /// <summary>
        /// Runs the tool with any argument string and returns its exit code only when that code is
        /// one of the three ExitCodes values.
        /// </summary>
        public static int RunServerManagerCmd(string args)
        {
            int exitCode;
            using (Process process = new Process())
            {
                try
                {
                    process.StartInfo.FileName = "ServerManagerCmd";
                    process.StartInfo.Arguments = args;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.Start();
                    // Blocks with no timeout until the tool exits. The exit code is read inside
                    // the using block, before the process object is disposed.
                    process.WaitForExit();
                    exitCode = process.ExitCode;
                }
                catch (Exception ex)
                {
                    // A missing executable or any other failure while starting or waiting ends up
                    // here, wrapped with the original as the inner exception.
                    throw new InvalidOperationException(new LocalizedString(
                        typeof(WindowsServerConfiguration), "ServerManagerCmd.Error", "Error executing ServerManagerCmd.exe."), ex);
                }
            }

            // Exit codes that match no ExitCodes member fall to the default case and throw with
            // the number in the message.
            switch ((ExitCodes)exitCode)
            {
                case ExitCodes.Success:
                case ExitCodes.NoChangesRequired:
                case ExitCodes.RebootRequired:
                    return exitCode;
                default:
                    throw new InvalidOperationException(new LocalizedString(typeof(WindowsServerConfiguration), "ServerManagerCmd.ExitCode",
                                                                                     "ServerManagerCmd.exe returned exit code {0}.", exitCode));
            }
        }

        public enum ExitCodes
        {
            /// <summary>
            /// No reboot required. Feature was successfully installed (or was already installed)
            /// </summary>
            Success = 0,

            /// <summary>
            /// Reboot required to complete installation of feature
            /// </summary>
            RebootRequired = 3010,

            /// <summary>
            /// No changes were required
            /// </summary>
            NoChangesRequired = 0x3eb,
        }
    }
}
