/*
 * Controls the IIS web publishing service by running the iisreset command-line tool, with a
 * timeout. Stop records the status the service had before stopping. A later Start with restore set
 * uses that status to decide whether to start it again. Both methods trace when the step begins,
 * ends or fails, and rethrow any exception.
 */
using System;
using System.Diagnostics;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Diagnostics;

namespace WelleTec.Tools.Web
{
    public class IisServiceInfo : ServiceInfo
    {
        /// <summary>
        /// Descriptor shared by every instance and handed to the base class. It names the W3SVC
        /// service with its display name and description.
        /// </summary>
        static readonly ProcessDescriptor MyDescriptor = new ProcessDescriptor
            (
                "",
                "World Wide Web Publishing Service",
                "Microsoft",
                "W3SVC",
                10,
                10,
                ProductInfo.Service.None,
                ProcessInfoType.Service,
                1,
                System.ServiceProcess.ServiceStartMode.Automatic,
                "Provides Web connectivity and administration through the Internet Information Services Manager",
                null
            );

        /// <summary>
        /// A null computer is passed on to the base class as is.
        /// </summary>
        public IisServiceInfo() : this(null) { }
        public IisServiceInfo(string computer)
            : base(
            MyDescriptor,
            0,
            computer
            )
        { }

        public override bool Start(bool restore, TimeSpan maxTime)
        {
            try
            {
                EzTrace.ProcessTrace.Verbose(string.Format("Starting {0}", this.DisplayName));
                bool bStarted = false;
                // With restore false the start always runs. With restore true it runs only if
                // StatusBeforeStop, recorded by Stop, was Running. Otherwise nothing is run and
                // false is returned.
                if (!restore || this.StatusBeforeStop == ProcessInfoStatus.Running)
                {
                    bStarted = this.IisReset("/start", maxTime);
                    if (bStarted)
                    {
                        // Status changes only on success, so a failed or timed-out reset leaves it
                        // as it was.
                        this.Status = ProcessInfoStatus.Running;
                    }

                }
                EzTrace.ProcessTrace.Verbose(string.Format("Started {0}", this.DisplayName));
                return bStarted;
            }
            catch (Exception)
            {
                EzTrace.ProcessTrace.Verbose(string.Format("Failed to start {0}", this.DisplayName));
                throw;
            }
        }

        public override void Stop(TimeSpan maxTime)
        {
            try
            {
                EzTrace.ProcessTrace.Verbose(string.Format("Stopping {0}", this.DisplayName));
                // Saved before the reset so that Start with restore set can tell whether to
                // restart.
                this.StatusBeforeStop = this.Status;
                // The result of the reset is not checked, so Status becomes Stopped even when
                // iisreset times out or exits with a nonzero code.
                IisReset("/stop", maxTime);

                this.Status = ProcessInfoStatus.Stopped;
                EzTrace.ProcessTrace.Verbose(string.Format("Stopped {0}", this.DisplayName));
            }
            catch (Exception)
            {
                EzTrace.ProcessTrace.Verbose(string.Format("Failed to stop {0}", this.DisplayName));
                throw;
            }
        }


        private bool IisReset(string args, TimeSpan maxTime)
        {
            Process iisrProcess = new Process();

            iisrProcess.StartInfo.Arguments = args;
            iisrProcess.StartInfo.CreateNoWindow = true;
            iisrProcess.StartInfo.ErrorDialog = false;
            iisrProcess.StartInfo.FileName = "iisreset";
            iisrProcess.StartInfo.UseShellExecute = false;

            // If iisreset cannot be launched, Process.Start throws, and the exception reaches the
            // catch in Start or Stop.
            iisrProcess.Start();
            // If the timeout passes first, the reset counts as failed. TotalMilliseconds above int
            // range overflows when cast.
            if (!iisrProcess.WaitForExit((int)maxTime.TotalMilliseconds))
            {
                return false;
            }


            // Only exit code 0 counts as success. For example, a zero code after "/start" makes
            // Start report true.
            return iisrProcess.ExitCode == 0;
        }
    }
}
