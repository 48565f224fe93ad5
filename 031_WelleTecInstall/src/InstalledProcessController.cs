/*
 * Finds which known WelleTec services exist on the machine, then starts or stops such a collection
 * in order. Each entry is refreshed with the given timeout before its status is read. Only stopped
 * entries are started and only running ones are stopped; any other status is left alone but still
 * logged.
 */
using System;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Services;

namespace WelleTec.Install
{
	public class InstalledProcessController
	{
		#region Static Functions

		public static ProcessInfoCollection GetInstalledServices(string welleTecServerName)
		{
			//Get a collection of all the services that we know about, then filter the
			//collection down to what actually exists on the system
			WelleTecServiceInfos serviceInfos = new WelleTecServiceInfos(welleTecServerName);
			ProcessInfoCollection allServices = serviceInfos.GetAllInstalledServices();
			return allServices.GetExistingServices();
		}

		public static void Start(ProcessInfoCollection processes, TimeSpan timeout, bool restore)
		{
			foreach (ProcessInfo process in processes)
			{
				// Refreshing first means the decision uses the live status, not a value from when
				// the collection was built.
				process.Refresh(timeout);
				if (process.Status == ProcessInfoStatus.Stopped)
				{
					// The "REStarting" wording appears only when restore is set and the service
					// was running before it was stopped. The restore flag itself is passed on
					// unchanged to process.Start.
					if (restore && (process.StatusBeforeStop == ProcessInfoStatus.Running))
					{
						EzTrace.ServiceTrace.Info(string.Format("{0}: REStarting ", process.DisplayName));
					}
					else
					{
						EzTrace.ServiceTrace.Info(string.Format("{0}: Starting. ", process.DisplayName));
					}
					process.Start(restore, timeout);
				}

				EzTrace.ServiceTrace.Verbose(string.Format("{0}: status = {1}", process.DisplayName, process.Status));
			}
		}

		public static void Stop(ProcessInfoCollection processes, TimeSpan timeout)
		{
			foreach (ProcessInfo process in processes)
			{
				process.Refresh(timeout);
				// Entries already stopped, or in any other state, get no stop call.
				if (process.Status == ProcessInfoStatus.Running)
				{
					EzTrace.ServiceTrace.Info(string.Format("{0}: Stoping. ", process.DisplayName));
					process.Stop(timeout);
				}

				EzTrace.ServiceTrace.Verbose(string.Format("{0}: status = {1}", process.DisplayName, process.Status));
			}
		}

		#endregion
	}
}
