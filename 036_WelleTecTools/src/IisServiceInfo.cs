/*
 * Describes the IIS web publishing service on a computer and starts or stops it by running the
 * iisreset command rather than through the service controller. Stop records the prior status in
 * StatusBeforeStop, and Start with restore set reads it, so a Stop then Start(true, ...) pair
 * brings IIS back only if it was running before.
 */
using System;
using System.Diagnostics;
using WelleTec.Tools.Diagnostics;
using System.ServiceProcess;


namespace WelleTec.Tools
{
	/// <summary>
	/// Summary description for IisServiceInfo.
	/// </summary>
	public class IisServiceInfo : ServiceInfo
	{
		static readonly ProcessDescriptor MyDescriptor = new ProcessDescriptor(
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
			"Provides Web connectivity and administration through the Internet Information Services Manager",
			null
			);

		public IisServiceInfo () : this(null) {}
		public IisServiceInfo(string computer) : base(MyDescriptor,  0, computer) 
		{}

		public override bool Start(bool restore, TimeSpan maxTime)
		{
			try
			{
				EzTrace.ProcessTrace.Verbose(string.Format("Starting {0}", DisplayName));
				bool success = false;
				// With restore true and a prior status other than Running, nothing is run and
				// false is returned, though the "Started" trace below is still written.
				if (!restore || StatusBeforeStop == ProcessInfoStatus.Running)
				{
					success = IisReset("/start", maxTime);
					if (success)
					{
						Status = ProcessInfoStatus.Running;
					}
				}

				EzTrace.ProcessTrace.Verbose(string.Format("Started {0}", DisplayName));
				return success;
			}
			catch(Exception)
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
				// Saved first so a later restoring Start can read it; the iisreset result is not
				// checked, so Status becomes Stopped whenever no exception is thrown.
				StatusBeforeStop = Status;
				IisReset("/stop", maxTime);
				Status = ProcessInfoStatus.Stopped;
				EzTrace.ProcessTrace.Verbose(string.Format("Stopped {0}", DisplayName));
			}
			catch(Exception)
			{
				EzTrace.ProcessTrace.Verbose(string.Format("Failed to stop {0}", DisplayName));
				throw;
			}
		}

		bool IisReset(string args, TimeSpan maxTime)
		{
			Process p = new Process();
			p.StartInfo = new ProcessStartInfo();
			p.StartInfo.Arguments = args;
			p.StartInfo.CreateNoWindow = true;
			p.StartInfo.ErrorDialog = false;
			p.StartInfo.FileName = @"iisreset";
			p.StartInfo.UseShellExecute = false;

			p.Start();
			// Waits at most maxTime (30 seconds gives 30000 ms); on timeout false is returned,
			// otherwise only exit code 0 counts as success.
			if (!p.WaitForExit((int)maxTime.TotalMilliseconds))
			{
				return false;
			}
			return p.ExitCode == 0;
		}
	}
}
