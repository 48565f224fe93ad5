/*
 * Installs Windows Server roles and features by running ServerManagerCmd with an -install argument
 * and turning its exit code into a reboot status. RunServerManagerCmd starts the tool and waits
 * for it, accepting only the three codes in ExitCodes. Any other code, or a failure to start,
 * becomes InvalidOperationException, so AddServerFeature only ever sees accepted codes.
 */
using System;
using System.Diagnostics;
using Fax.Localization;

namespace Fax.Configuration
{
    public static class WindowsServerConfiguration
    {
        /// <summary>
        /// Exit codes that RunServerManagerCmd accepts; every other value is treated as a failure.
        /// </summary>
        public enum ExitCodes : int
        {
            Success = 0,
            RebootRequired = 3010,
            NoChangesRequired = 1003
        }

        /// <summary>
        /// Each supported feature maps to one role name appended to "-install ", so AspDotNet gives
        /// "-install web-asp-net". Unlisted values throw before any process starts.
        /// </summary>
        public static RebootStatus AddServerFeature(WindowsServerFeature feature)
        {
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

                default:
                    throw new InvalidOperationException(new LocalizedString(typeof(WindowsServerConfiguration),
                        "WindowsServerFeature.Unknown",
                        "Unknown WindowsServerFeature value '{0}'.", feature));
            }

            int exitCode = RunServerManagerCmd(args);
            // Only 3010 means a reboot is needed; 0 and 1003 both map to NotRequired.
            return (RebootStatus) (exitCode == (int) ExitCodes.RebootRequired
                ? RebootStatus.Required
                : RebootStatus.NotRequired);
        }

        public static int RunServerManagerCmd(string args)
        {
            int exitCode;
            Process process = null;
            try
            {
                process = new Process();
                // Started by file name only, so the tool is located through the normal executable
                // search rather than a fixed path.
                process.StartInfo.FileName = "ServerManagerCmd";
                process.StartInfo.Arguments = args;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.Start();
                // Waits without a timeout, so the call does not return until the tool exits.
                process.WaitForExit();
                // Read before the finally block disposes the process, because the exit code can no
                // longer be read after disposal.
                exitCode = process.ExitCode;
            }
            catch (Exception error)
            {
                throw new InvalidOperationException(new LocalizedString(typeof (WindowsServerConfiguration),
                    "ServerManagerCmd.Error",
                    "Error executing ServerManagerCmd.exe."), error);
            }
            finally
            {
                if (process != null)
                    process.Dispose();
            }

            // Casting an unlisted code to ExitCodes is allowed and simply falls through the switch
            // to the throw below; for example, exit code 1 is reported as an error showing that
            // value.
            switch ((ExitCodes) exitCode)
            {
                case ExitCodes.Success:
                case ExitCodes.NoChangesRequired:
                case ExitCodes.RebootRequired:
                    return exitCode;
            }

            throw new InvalidOperationException(new LocalizedString(typeof (WindowsServerConfiguration),
                "ServerManagerCmd.ExitCode",
                "ServerManagerCmd.exe returned exit code {0}.", exitCode));
        }
    }
}
