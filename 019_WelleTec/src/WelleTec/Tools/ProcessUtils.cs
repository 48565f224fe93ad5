/*
 * Runs external programs. SpawnProcessWithDialog launches through the shell and waits with no
 * timeout. The SpawnProcess overloads run a program without a window, can send one line of
 * standard input, and capture standard output and error; they all chain down to the seven-argument
 * version, which does the work and reports failures as ProcessException. The string-returning
 * overloads turn a nonzero exit code into ApplicationException unless told to ignore it.
 * StartProcessWithVerb opens a file through a shell verb chosen by prefix.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace WelleTec.Tools
{
    public class ProcessUtils
    {
        /// <summary>
        /// A nonzero exit code and a Win32Exception from starting both become ApplicationException,
        /// and other exceptions pass through. With ErrorDialog off, a failed launch shows no system
        /// dialog and surfaces only as the exception.
        /// </summary>
        public static void SpawnProcessWithDialog(string exe,
                                                  string args,
                                                  string workingDirectory,
                                                  IntPtr handle)
        {
            try
            {
                Process p = new Process();
                p.StartInfo.FileName = exe;
                p.StartInfo.Arguments = args;
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.ErrorDialog = false;
                p.StartInfo.ErrorDialogParentHandle = handle;
                p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                p.StartInfo.WorkingDirectory = workingDirectory;
                p.Start();
                p.WaitForExit();
                int retCode = p.ExitCode;
                if (retCode != 0)
                    throw new ApplicationException(string.Format("{0} returned error code {1}",
                                                                 Path.GetFileNameWithoutExtension(exe),
                                                                 retCode));
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                throw new ApplicationException(string.Format("Unable to launch {0}.\n\n{1}",
                                                             Path.GetFileNameWithoutExtension(exe),
                                                             ex.Message));
            }
        }
        public static string SpawnProcess(string exe,
                                          string args,
                                          int iWaitTime,
                                          string input)
        {
            return SpawnProcess(exe, args, iWaitTime, input, false);
        }

        public static string SpawnProcess(string exe,
                                            string args,
                                            int iWaitTime,
                                            string input,
                                            bool bIgnoreExitCode)
        {
            string strOutput;
            string strError;
            int retCode =
                ProcessUtils.SpawnProcess(exe, args, null, iWaitTime,
                                                input, out strOutput, out strError);

            // If the process is not found, we get non-zero retCode
            // sometimes when another exceptions is thrown. Don't set in
            // to IgnoreReturnCode mode.
            if (!bIgnoreExitCode && retCode != 0)
                throw new ApplicationException(string.Format("{0} returned error code {1}",
                                                         Path.GetFileNameWithoutExtension(exe),
                                                         retCode));
            // Standard error is appended straight after standard output, with nothing between
            // them.
            strOutput += strError;
            return strOutput;
        }

        /// <summary>
        /// A wait time of 0 becomes int.MaxValue below, so this waits without limit and sends no
        /// input.
        /// </summary>
        public static string SpawnProcess(string exe, 
                                          string args)
        {
            return SpawnProcess(exe, args, 0, string.Empty);
        }

        public static int SpawnProcess(string exe,
                                         string args,
                                         string workingdirectory,
                                         int waitTime, 
                                         string input,
                                         out string output, 
                                         out string error)
        {
            // Zero or negative means no limit: int.MaxValue milliseconds is about 24.8 days.
            if (waitTime <= 0)
                waitTime = int.MaxValue;

            try
            {
                Process p = new Process();
                p.StartInfo.FileName = exe;
                p.StartInfo.Arguments = args;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.CreateNoWindow = true;
                if (!string.IsNullOrEmpty(workingdirectory))
                {
                    p.StartInfo.WorkingDirectory = workingdirectory;
                }
                if (!string.IsNullOrEmpty(input))
                    p.StartInfo.RedirectStandardInput = true;

                p.Start();

                // Closing the writer after the single line gives the child end of input.
                if (!string.IsNullOrEmpty(input))
                {
                    StreamWriter sw = p.StandardInput;
                    sw.WriteLine(input);
                    sw.Close();
                } 
                
                // Dump out the output
                Task<string> outputTask = null;
                Task<string> errorTask = null;
                output = string.Empty;
                error = string.Empty;
                // A wait time of exactly 1 is special. No output is read, output and error stay
                // empty, and the method returns -1 after the 1 ms wait whether or not the process
                // has ended.
                if (waitTime != 1)
                {
                    // Reads stdout and stderr concurrently while the wait time applies to the exit.
                    outputTask = Task.Factory.StartNew(() => p.StandardOutput.ReadToEnd());
                    errorTask = Task.Factory.StartNew(() => p.StandardError.ReadToEnd());
                }

                // Output is collected only if the process exits within the wait. Otherwise output
                // and error stay empty, and reading ExitCode on a running process throws
                // InvalidOperationException, which the catch wraps as ProcessException.
                bool exited = p.WaitForExit(waitTime);
                if (waitTime != 1)
                {
                    if (exited)
                    {
                        output = outputTask.Result;
                        error = errorTask.Result;
                    }
                    return p.ExitCode;
                }
                return -1;
            }
            catch (Exception ex)
            {
                // Every failure here, including a missing executable, becomes ProcessException
                // with exe and args attached. The original exception is not kept as
                // InnerException.
                throw new ProcessException("Failed to execute process: " + ex.Message, exe, args);
            }
        }

        /// <summary>
        /// Matches the requested verb as a case-insensitive prefix of the verbs the shell lists for
        /// the file and takes the first match in list order; "print" selects "Print" or "printto",
        /// whichever is listed first. An empty request uses the default verb. When nothing matches,
        /// the method returns false without starting anything.
        /// </summary>
        public static bool StartProcessWithVerb(string strFilename,
                                                string strRequestedVerb)
        {
            bool bStarted = false;
            ProcessStartInfo psi = new ProcessStartInfo(strFilename);
            string strSelectedVerb = null;

            if (strRequestedVerb != string.Empty)
            {
                foreach (string strVerb in psi.Verbs)
                    if (strVerb.Length >= strRequestedVerb.Length &&
                        string.Compare(strVerb,
                                       0,
                                       strRequestedVerb,
                                       0,
                                       strRequestedVerb.Length,
                                       true) == 0)
                    {
                        strSelectedVerb = strVerb;
                        break;
                    }
            }
            else
                strSelectedVerb = "";

            if (strSelectedVerb != null)
            {
                psi.Verb = strSelectedVerb;
                Process.Start(psi);
                bStarted = true;
            }

            return bStarted;
        }
    }
}
