/*
 * Represents the IIS web publishing service as a ServiceInfo that starts and stops it by running
 * the iisreset command. Stop records the status first. Start with restore set only starts IIS if
 * it was running before that stop. Both update Status and log progress through the process trace.
 */
using System;
using System.ServiceProcess;
using WelleTec.Tools.Diagnostics;
using System.Diagnostics;

namespace WelleTec.Tools
{
  public class IisServiceInfo : ServiceInfo
  {
    /// <summary>
    /// One descriptor shared by all instances, naming the W3SVC service.
    /// </summary>
    private static readonly ProcessDescriptor MyDescriptor =
        new ProcessDescriptor(
            "",
            "World Wide Web Publishing Service",
            "Microsoft",
            "W3SVC",
            10,
            10,
            ProductInfo.Service.None,
            ProcessInfoType.Service,
            1,
            ServiceStartMode.Automatic,
            "Provides Web connectivity and administration through the Internet Information Services Manager", // description
            null // subname
        );

    public IisServiceInfo() :
      this(null)
    {
    }

    public IisServiceInfo(string computer) :
      base(MyDescriptor, 0, computer)
    {
    }

    public override bool Start(bool restore, TimeSpan maxTime)
    {
      try
      {
        EzTrace.ProcessTrace.Verbose(string.Format("Starting {0}", DisplayName));

        bool fSucceeded = false;

        // With restore true and IIS not running before the last Stop, nothing runs and false is
        // returned.
        if (restore == false || StatusBeforeStop == ProcessInfoStatus.Running)
        {
          fSucceeded = IisReset("/start", maxTime);
          if (fSucceeded)
          {
            Status = ProcessInfoStatus.Running;
          }
        }

        EzTrace.ProcessTrace.Verbose(string.Format("Started {0}", DisplayName));
        return fSucceeded;
      }
      catch (Exception)
      {
        EzTrace.ProcessTrace.Verbose(string.Format("Failed to start {0}", DisplayName));
        throw;
      }
    }

    public override void Stop(TimeSpan maxTime)
    {
      try
      {
        EzTrace.ProcessTrace.Verbose(string.Format("Stopping {0}", DisplayName));

        // Remembered so a later Start with restore set can decide whether to bring IIS back.
        StatusBeforeStop = Status;

        IisReset("/stop", maxTime);

        Status = ProcessInfoStatus.Stopped;

        EzTrace.ProcessTrace.Verbose(string.Format("Stopped {0}", DisplayName));
      }
      catch (Exception)
      {
        EzTrace.ProcessTrace.Verbose(string.Format("Failed to stop {0}", DisplayName));
        throw;
      }
    }

    /// <summary>
    /// Runs iisreset with the given switch and no window, and waits at most maxTime. On timeout it
    /// returns false without ending the process; otherwise it returns true only for exit code 0.
    /// </summary>
    private bool IisReset(string args, TimeSpan maxTime)
    {
      Process  p = new Process();
      p.StartInfo.Arguments = args;
      p.StartInfo.CreateNoWindow = true;
      p.StartInfo.ErrorDialog = false;
      p.StartInfo.FileName = "iisreset";

      // Shell execute must be off for CreateNoWindow to take effect.
      p.StartInfo.UseShellExecute = false;

      p.Start();
      if (!p.WaitForExit((int)maxTime.TotalMilliseconds))
      {
        return false;
      }

      return p.ExitCode == 0;
    }
  }
}
