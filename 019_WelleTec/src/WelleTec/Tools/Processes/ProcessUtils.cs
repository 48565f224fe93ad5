/*
 * Launches external programs and reports their failures. ProcessException records the executable
 * and argument string behind a failed launch. SpawnProcessWithDialog runs a program through the
 * shell and waits for it. The string SpawnProcess overloads funnel into the seven-argument
 * overload, which redirects and drains stdout and stderr, optionally feeds stdin and waits up to a
 * time limit; the callers then join the two streams and throw on a non-zero exit unless told to
 * ignore it. StartProcessWithVerb picks a registered shell verb by case-insensitive prefix, and
 * TryFindProcessUsing scans every running process for a module whose path equals a given file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;

namespace WelleTec.Tools.Processes
{
    /// <summary>
    /// ToString puts the recorded values ahead of the base text, e.g. 'Exe: tool.exe\n,Args: -v\n'
    /// followed by the exception type, message and stack.
    /// </summary>
    [Serializable()]
    public class ProcessException : Exception
    {
        private string _exe;
        private string _args;

        public string Exe
        {
            get { return _exe; }
            set { _exe = value; }
        }

        public string Args
        {
            get { return _args; }
            set { _args = value; }
        }

        public ProcessException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) :
            base(info, context)
        {
        }

        public ProcessException(String message, string exe, string args)
            : base(message)
        {
            Exe = exe;
            Args = args;
        }

        /// <summary>
        /// Records an empty argument string rather than null.
        /// </summary>
        public ProcessException(String message, string exe)
            : this(message, exe, "")
        {
        }

        public override string ToString()
        {
            return String.Format("Exe: {0}\n,Args: {1}\n{2}", Exe, Args, base.ToString());
        }
    }

    //http://msdn.microsoft.com/en-us/library/45chyee9(VS.80).aspx
    // http://www.codeproject.com/KB/dotnet/WhoLockMe.aspx
    // for more examples
    public class ProcessUtils
    {
        /// <summary>
        /// Blocks with no timeout. A non-zero exit throws ApplicationException from inside the try,
        /// which passes straight out, because only Win32Exception is caught and re-wrapped as
        /// 'Unable to launch'.
        /// </summary>
        public static void SpawnProcessWithDialog(string exe, string args, string workingDirectory, IntPtr handle)
        {
            try
            {
                Process proc = new Process();
                proc.StartInfo.FileName = exe;
                proc.StartInfo.Arguments = args;
                proc.StartInfo.UseShellExecute = true;
                proc.StartInfo.ErrorDialog = false;
                proc.StartInfo.ErrorDialogParentHandle = handle;
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                proc.StartInfo.WorkingDirectory = workingDirectory;
                proc.Start();
                proc.WaitForExit();
                int exitCode = proc.ExitCode;

                if (exitCode != 0)
                {
                    throw new ApplicationException(string.Format("{0} returned error code {1}", Path.GetFileNameWithoutExtension(exe), exitCode));
                }
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                throw new ApplicationException(string.Format("Unable to launch {0}.\n\n{1}", Path.GetFileNameWithoutExtension(exe), e.Message));
            }
        }

        public static string SpawnProcess(string exe, string args, int iWaitTime, string input)
        {
            return SpawnProcess(exe, args, iWaitTime, input, false);
        }

        /// <summary>
        /// The exit check runs first, so a failing child's output is discarded unless
        /// bIgnoreExitCode is true; otherwise both streams come back as one string, stdout then
        /// stderr, with no separator between them.
        /// </summary>
        public static string SpawnProcess(string exe, string args, int iWaitTime, string input, bool bIgnoreExitCode)
        {
            string output;
            string error;

            int exitCode = SpawnProcess(exe, args, null, iWaitTime, input, out output, out error);

            if (!bIgnoreExitCode && exitCode != 0)
            {
                throw new ApplicationException(string.Format("{0} returned error code {1}", Path.GetFileNameWithoutExtension(exe), exitCode));
            }

            output += error;
            return output;
        }

        public static string SpawnProcess(string exe, string args)
        {
            // A wait of 0 becomes int.MaxValue milliseconds (about 24.8 days) in the
            // seven-argument overload, so this in effect waits for exit and throws on any non-zero
            // code.
            return SpawnProcess(exe, args, 0, String.Empty);
        }

        /// <summary>
        /// Returns the child's exit code, or -1 when waitTime is exactly 1; a waitTime of 0 or less
        /// waits as long as int.MaxValue allows. Every exception, including a launch failure or
        /// reading ExitCode on a child that is still running, is rethrown as ProcessException with
        /// exe and args.
        /// </summary>
        public static int SpawnProcess(string exe, string args, string workingdirectory, int waitTime, string input, out string output, out string error)
        {
            if (waitTime <= 0)
            {
                waitTime = int.MaxValue;
            }

            try
            {
                Process proc = new Process();
                proc.StartInfo.FileName = exe;
                proc.StartInfo.Arguments = args;
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.RedirectStandardError = true;
                proc.StartInfo.CreateNoWindow = true;

                if (!String.IsNullOrEmpty(workingdirectory))
                {
                    proc.StartInfo.WorkingDirectory = workingdirectory;
                }

                // Stdin is redirected only when there is input to send; after Start the input is
                // written with a trailing newline and the writer is closed, so the child then
                // reaches end of input.
                if (!String.IsNullOrEmpty(input))
                {
                    proc.StartInfo.RedirectStandardInput = true;
                }

                proc.Start();

                if (!String.IsNullOrEmpty(input))
                {
                    StreamWriter streamWriter = proc.StandardInput;
                    streamWriter.WriteLine(input);
                    streamWriter.Close();
                }

                output = String.Empty;
                error = String.Empty;
                string outputText = null, errorText = null;
                Thread outputReader = null, errorReader = null;
                // A wait time of exactly 1 skips both reader threads: the pipes are never read,
                // output and error stay empty, and the method returns -1 whatever the child does.
                if (waitTime != 1)
                {
                    // Stdout and stderr are drained on separate threads, so neither pipe can fill
                    // and block the child, and the wait time applies to the exit.
                    outputReader = new Thread(delegate() { outputText = proc.StandardOutput.ReadToEnd(); });
                    errorReader = new Thread(delegate() { errorText = proc.StandardError.ReadToEnd(); });
                    // Background threads cannot keep the application alive if a child never closes
                    // its pipes.
                    outputReader.IsBackground = errorReader.IsBackground = true;
                    outputReader.Start();
                    errorReader.Start();
                }

                bool exited = proc.WaitForExit(waitTime);

                if (waitTime != 1)
                {
                    // Join makes sure both reads have finished before their text is copied; after
                    // a timeout the strings stay empty and the readers keep running.
                    if (exited)
                    {
                        outputReader.Join();
                        errorReader.Join();
                        output = outputText;
                        error = errorText;
                    }
                    // A child still running after the wait time makes ExitCode throw.
                    return proc.ExitCode;
                }

                return -1;
            }
            catch (Exception e)
            {
                throw new ProcessException("Failed to execute process: " + e.Message, exe, args);
            }
        }

        /// <summary>
        /// Reads the verbs registered for the file's type and takes the first one that starts with
        /// the requested text, ignoring case, so asking for 'print' matches 'printto' if that one
        /// is listed first. An empty request uses the default verb; no match returns false without
        /// starting anything, and errors from Process.Start propagate.
        /// </summary>
        public static bool StartProcessWithVerb(string strFilename, string strRequestedVerb)
        {
            bool bRet = false;
            //Get Our Verbs
            ProcessStartInfo psInfo = new ProcessStartInfo(strFilename);
            string strActualVerb = null;
            //Match Our Verb
            if (strRequestedVerb != string.Empty)
            {
                foreach (string strVerb in psInfo.Verbs)
                {
                    if ((strVerb.Length >= strRequestedVerb.Length) &&
                            (string.Compare(strVerb, 0, strRequestedVerb, 0, strRequestedVerb.Length, true) == 0))
                    {
                        strActualVerb = strVerb;
                        break;
                    }
                }
            }
            else
            {
                strActualVerb = "";
            }
            //If We Succeed, Call It
            if (strActualVerb != null)
            {
                psInfo.Verb = strActualVerb;
                Process.Start(psInfo);
                bRet = true;
            }

            return bRet;
        }

        /// <summary>
        /// Tries to find a process using (or being) a module (eg. DLL file) you choose.
        /// </summary>
        /// <param name="targetFile">DLL file path;</param>
        /// <param name="self">Output value. True if the process is running a module file path the same as specified.</param>
        /// <returns>Process affecting the existence, if one has been found.</returns>
        /// <example>
        /// Process locker = TryFindProcessUsing("test.dll", out self);
        /// </example>
        public static Process TryFindProcessUsing(string targetFile, out bool self)
        {
            Process locker = null;
            self = false;
            //
            //Retrieves a list of all processes on this computer
            //
            Process[] processes = new Process[0];
            // If the process list cannot be read, the scan sees no processes and the method
            // returns null.
            try { processes = Process.GetProcesses(); } catch (Exception) { }
            //
            // Seach for a process that is using a given file. 
            //
            foreach (Process process in processes)
            {
                // Processes whose modules cannot be read raise Win32Exception and are skipped;
                // exceptions of other types propagate.
                try
                {
                    //
                    // The main EXE file of the process.
                    //
                    if (IsThisModule(targetFile, process.MainModule))
                    {
                        // A match on the main executable sets self and ends the whole scan.
                        locker = process;
                        self = true;
                        break;
                    }
                    //
                    // Any loaded DLL files of the process.
                    //
                    foreach (ProcessModule module in process.Modules)
                    {
                        // This break leaves only the module loop, so scanning goes on, and a later
                        // process that loads the same file replaces locker while self stays false.
                        if (IsThisModule(targetFile, module))
                        {
                            locker = process;
                            break;
                        }
                    }
                }
                catch (System.ComponentModel.Win32Exception) { }
            } //foreach
            return locker;
        } //TryFindProcessUsing

        /// <summary>
        /// Compares the module path.
        /// </summary>
        private static bool IsThisModule(string targetFile, ProcessModule module)
        {
            //
            // Compare the module path.
            // case-sensitive comparison.
            //
            return String.Compare(module.FileName, targetFile, false
                , System.Globalization.CultureInfo.InvariantCulture) == 0;
        }

    }
}
