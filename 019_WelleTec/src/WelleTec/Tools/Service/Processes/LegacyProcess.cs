/*
 * Runs an external executable as the body of a service process. Starting creates a worker thread
 * that builds a command line from the subclass's ServiceDesc and the manager settings, then
 * launches the program through SpawnProcess. That thread waits for the program to exit, logs its
 * output and then polls CheckStopAndPause until a stop is reported. Stopping aborts and joins the
 * thread. Service-level pause and resume are only logged, while PauseService and ResumeService map
 * to stop and start. m_desc and m_threadWorker are shared between the control calls and the
 * worker, which clears both as it exits.
 */
using System;
using System.IO;
using System.ServiceProcess;
using System.Diagnostics;
using System.Collections;
using System.Threading;

using WelleTec.Tools.Diagnostics;

namespace WelleTec.Tools.Service.Processes
{
    [CLSCompliant(false)]
    public abstract class LegacyProcess : ServiceProcess
    {
        /// <summary>
        /// Names the executable to launch, which may contain %WelleTec% and environment variables,
        /// and an optional instance passed as -s; a null instance leaves that switch out.
        /// </summary>
        public class ServiceDesc
        {
            private string m_strInstance = null;
            private string m_strFileName = "";

            public ServiceDesc(string strFileName, string strInstance)
            {
                m_strFileName = strFileName;
                m_strInstance = strInstance;
            }

            public string FileName
            {
                get { return m_strFileName; }
            }

            public string Instance
            {
                get { return m_strInstance; }
            }
        }

        /// <summary>
        /// Static, so it is shared by every LegacyProcess subclass.
        /// </summary>
        public static WelleTec.Tools.Diagnostics.EzTrace trace = new WelleTec.Tools.Diagnostics.EzTrace("LegacyProcess", "Legacy Process");

        private ServiceDesc m_desc = null;
        protected Thread m_threadWorker = null;

        /// <summary>
        /// Called on each StartService. A null result makes StartService throw when it derives a
        /// process name, or makes the worker throw ArgumentNullException when a name is already
        /// set.
        /// </summary>
        public abstract ServiceDesc GetServiceDesc();

        protected override bool OnStart()
        {
            bool bEnabled = true;

            if (bEnabled)
            {
                trace.Info(string.Format("{0} starting.", strProcessName));

                base.OnStart();
                StartService();

                trace.Info(string.Format("{0} started successfully.", strProcessName));
            }
            else
            {
                trace.Info(string.Format("{0}: is currently disabled.", Manager.ServiceDisplayName));
            }


            return bEnabled;
        }

        /// <summary>
        /// Only logs; the worker and its child program keep running.
        /// </summary>
        protected override void OnPause()
        {
            trace.Warning(string.Format("Pause/Resume not supported.  {0} is still running.", strProcessName));

        }

        protected override void OnResume()
        {
            trace.Warning(string.Format("Pause/Resume not supported.  {0} was not paused.", strProcessName));
        }

        protected override void OnStop()
        {
            trace.Info(string.Format("{0} stopping.", strProcessName));

            StopService();
            base.OnStop();

            trace.Info(string.Format("{0} stopped successfully.", strProcessName));
        }

        /// <summary>
        /// Logs the formatted exception with the message and returns an ApplicationException
        /// wrapping it, for the caller to throw.
        /// </summary>
        private Exception TraceAndRepackage(string strMsg, Exception exSrc)
        {
            trace.Error(EzTrace.FormatException(strMsg, exSrc, true));
            return new ApplicationException(strMsg, exSrc);
        }

        private string ExpandMacros(string strExpand)
        {
            // first macro %WelleTec% replaces with the path to the WelleTec installation
            string strExpanded = strExpand.Replace("%WelleTec%", this.Manager.ServiceFolder + @"\..\");
            // With service folder C:\S, "%WelleTec%bin\app.exe" becomes C:\S\..\bin\app.exe before
            // %VAR% references are expanded.
            return Environment.ExpandEnvironmentVariables(strExpanded);
        }

        private void Worker()
        {
            try
            {
                if (m_desc != null)
                {
                    // For server name SRV, instance "2" and diagnostics mode, the arguments become
                    // "-f:SRV -D -s:2".
                    string strArgs = string.Format("-f:{0}", this.Manager.Settings.WelleTecServerName);

                    if (this.Manager.State.Diagnostics)
                        strArgs += " -D";
                    if (m_desc.Instance != null)
                        strArgs += string.Format(" -s:{0}", m_desc.Instance);

                    string strExe = ExpandMacros(m_desc.FileName);

                    trace.Verbose(string.Format("Launching legacy process with command line:\n{0} {1}", strExe, strArgs));

                    string strOut = "";
                    string strErr = "";
                    // A wait time of -1 waits for exit with no timeout. The window is hidden
                    // unless in diagnostics mode. The empty input string still redirects stdin,
                    // which is then closed.
                    SpawnProcess(strExe, strArgs, -1, ref strOut, ref strErr, "", !Manager.State.Diagnostics);

                    if (strOut.Length > 0)
                        trace.Verbose(string.Format("Output from legacy process:\n{0}", strOut));

                    if (strErr.Length > 0)
                        trace.Error(string.Format("Error from legacy process:\n{0}", strErr));

                    // After the program exits, the thread stays alive, polling until
                    // CheckStopAndPause reports a stop.
                    bool bStop = false;
                    while (!bStop)
                        bStop = CheckStopAndPause();
                }
                else
                    throw new ArgumentNullException("m_desc", "Legacy process description is null");
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown, so the thread ends. An abort from
                // StopService also passes through here and through the finally block.
                trace.Error("Worker thread", ex);
            }
            finally
            {
                trace.Info(string.Format("Worker thread {0} exited", Thread.CurrentThread.Name));

                // Clearing both fields lets a later StopService find no worker to abort.
                m_desc = null;
                m_threadWorker = null;
            }
        
        }

        /// <summary>
        /// Returns 0 when the program ran to exit and wrote nothing to stderr. It returns -2 on a
        /// timeout, on any stderr text, or when starting threw, because the catch text also reaches
        /// the error check below. iWaitTime is in milliseconds: -1 waits indefinitely, and -2 skips
        /// WaitForExit, though the joins still block until both streams close.
        /// </summary>
        public static int SpawnProcess(string strExe,
                                string strArgs,
                                int iWaitTime,
                                ref string strOutput,
                                ref string strError,
                                string strInput,
                                bool bHide)
        {
            int iRetVal = 0; // assume success
            strOutput = "";
            strError = "";

            try
            {
                ProcessStartInfo procInfo = new ProcessStartInfo(strExe, strArgs);
                procInfo.UseShellExecute = false;
                procInfo.RedirectStandardOutput = true;
                procInfo.RedirectStandardError = true;
                procInfo.CreateNoWindow = bHide;
                // An empty string still redirects stdin; only null leaves it alone.
                if (strInput != null)
                    procInfo.RedirectStandardInput = true;

                Process p = Process.Start(procInfo);
                if (strInput != null)
                {
                    p.StandardInput.Write(strInput);
                    // Closing stdin signals end of input to the child.
                    p.StandardInput.Close();
                }

                // Stdout and stderr are read on separate threads, so neither pipe can fill and
                // block both processes, and the wait time applies to the exit.
                string strOutRead = "", strErrRead = "";
                Thread threadOut = new Thread(delegate() { strOutRead = p.StandardOutput.ReadToEnd(); });
                Thread threadErr = new Thread(delegate() { strErrRead = p.StandardError.ReadToEnd(); });
                threadOut.IsBackground = threadErr.IsBackground = true;
                threadOut.Start();
                threadErr.Start();

                if (iWaitTime != -2)
                {
                    if (iWaitTime == -1)
                        p.WaitForExit();
                    else
                        if (!p.WaitForExit(iWaitTime))
                            iRetVal = -2;
                }

                // After a timeout the child's output is not collected.
                if (iRetVal == 0)
                {
                    // Both reader threads must finish before their strings are copied into the out
                    // parameters.
                    threadOut.Join();
                    threadErr.Join();
                    strOutput = strOutRead;
                    strError = strErrRead;
                }

            }
            catch (Exception ex)
            {
                ArrayList list = new ArrayList();
                list.Add(strExe);
                list.Add(strArgs);

                strError = string.Format("SpawnProcess: The script failed to start the process: ",
                    list, ex.ToString());
                trace.Error(strError, ex);

                iRetVal = -1; // Failed to start the process
            }

            // Any error text, including the one set in the catch block, turns the result into -2,
            // which also replaces the -1 set there.
            if (strError.Length > 0)
            {
                trace.Error(string.Format("Error information returned launching {0} {1}: {2}", strExe, strArgs, strError));

                // This is not necessarily a fatal error
                iRetVal = -2;
            }

            return iRetVal;

        }

        /// <summary>
        /// Stops any running worker first, so there is one worker thread at a time. It then asks
        /// the subclass for a fresh description and starts a new thread. Failures are logged and
        /// rethrown as ApplicationException.
        /// </summary>
        public void StartService()
        {
            StopService();

            try
            {
                m_desc = GetServiceDesc();

                // An unset name is derived from the executable, so "%WelleTec%bin\Mailer.exe"
                // gives "Legacy Mailer Process".
                if (strProcessName == string.Empty)
                    strProcessName = string.Format("Legacy {0} Process", Path.GetFileNameWithoutExtension(m_desc.FileName));

                m_threadWorker = new Thread(new ThreadStart(Worker));
                m_threadWorker.Name = strProcessName + " Worker ";

                m_threadWorker.Start();
            }
            catch (Exception ex)
            {
                string strMsg = "Error starting service";
                throw TraceAndRepackage(strMsg, ex);
            }
        }

        public void PauseService()
        {
            StopService();
        }

        public void ResumeService()
        {
            StartService();
        }

        public void StopService()
        {
            try
            {
                // Yes, this almost certainly leaves things in a bad state.
                Thread threadWorker = m_threadWorker;
                // The field is copied first because the worker's finally block sets it to null as
                // it exits. Join waits for that block to finish before StopService returns.
                if (threadWorker != null)
                {
                    threadWorker.Abort();
                    threadWorker.Join();
                }
            }
            catch (Exception ex)
            {
                string strMsg = "Error stopping service";
                throw TraceAndRepackage(strMsg, ex);
            }

        }
    }
}
