/*
 * Drives the installed server services of a named server through start, stop and removal. StartAll
 * builds a service list from the server name, narrows it in two chained steps and starts what is
 * left within the given time limit. RemoveAll makes two passes over the list from
 * InstalledProcessController: a stop pass, then a delete pass. BringServicesUpDown runs one action
 * per pass and logs each service's outcome. It rethrows the first failure after logging it, so
 * later services in that pass are not touched.
 */
using System;
using System.Runtime.InteropServices;

using WelleTec.Tools.Configuration;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Processes;

namespace WelleTec.Install
{
	/// <summary>
	/// Operations on all supported WelleTec server processes, including start, stop and remove.
	///
	/// </summary>
	[ComVisible(false)]
	public class ServicesConfig
	{
		/// <summary>
		/// Selects which single branch BringServicesUpDown runs for every service in its pass.
		/// </summary>
		private enum ServiceAction
		{
			[ComVisible(false)]
			BringServicesUp,
			[ComVisible(false)]
			BringServicesDown,
			[ComVisible(false)]
			RemoveServices
		};

		#region Start all processes
		/// <summary>
		/// Starts all installed services.
		/// </summary>
		/// <remarks>
		/// Starts all WelleTec Server Services listed in the installation and no more.
		/// </remarks>
		[ComVisible(false)]
		public static void StartAll(string welleTecServerName, TimeSpan maxOperationTime, EzTrace traceLog)
		{
			WelleTecServiceInfos services = new WelleTecServiceInfos(welleTecServerName);
			// The list is narrowed in order, first to installed and then to existing services,
			// before Start receives the time limit.
			services.GetAllInstalledServices()
				.GetExistingServices()
				.Start(maxOperationTime);
		}

		[ComVisible(false)]
		public static void RemoveAll(string welleTecServerName, TimeSpan maxOperationTime, EzTrace traceLog)
		{
			// The stop pass finishes before any removal starts, and a stop failure throws out of
			// RemoveAll before any service is deleted.
			BringServicesUpDown(welleTecServerName, ServiceAction.BringServicesDown, maxOperationTime, traceLog);
			BringServicesUpDown(welleTecServerName, ServiceAction.RemoveServices, maxOperationTime, traceLog);

		}
		#endregion Start all processes

		private static void BringServicesUpDown(string welleTecServerName, ServiceAction action, TimeSpan maxOperationTime, EzTrace traceLog)
		{
			// The service list is fetched again on each call, so the removal pass re-reads it
			// after the stop pass.
			foreach (ProcessInfo process in InstalledProcessController.GetInstalledServices(welleTecServerName))
			{
				if (action == ServiceAction.BringServicesUp)
				{
					try
					{
						bool status = process.Start(false, maxOperationTime);
						traceLog.Verbose(string.Format("Service {0} status = {1}", process.DisplayName, status ? "Started" : "Not started"));
						// Skips the remaining action checks for this service.
						continue;
					}
					catch (Exception)
					{
						traceLog.Error("Unable to start service: " + process.DisplayName);
						// A bare throw keeps the original stack trace and ends the loop, so later
						// services are not started.
						throw;
					}
				}
				if (action == ServiceAction.BringServicesDown)
				{
					try
					{
						{
							process.Stop(maxOperationTime);
							traceLog.Verbose(string.Format("Service {0} status = stopped", process.DisplayName));
							continue;
						}
					}
					catch (Exception)
					{
						traceLog.Error("Unable to stop service: " + process.DisplayName);
						throw;
					}
				}
				if (action == ServiceAction.RemoveServices)
				{
					try
					{
						// A service that is already gone is only logged and is not treated as an
						// error.
						if (ServiceInfo.DoesServiceExist(welleTecServerName, process.ServiceName))
						{
							traceLog.Verbose(string.Format("Remove Service {0} '{1}' ", process.ServiceName, process.DisplayName));
							// A false result from DeleteService is logged as "Not removed" but
							// does not stop the pass.
							bool status = ServiceInfo.DeleteService(welleTecServerName, process.ServiceName);
							traceLog.Verbose(string.Format("Service {0} status = {1}", process.DisplayName, status ? "Removed" : "Not removed"));
						}
						else
						{
							traceLog.Verbose(string.Format("Service {0} does not exist.", process.DisplayName));
						}
					}
					catch (Exception ex)
					{
						traceLog.Error(string.Format("Unable to remove service: '{0}' failed with: {1}",
								  process.DisplayName, ex.Message));
						throw;
					}
				}
			}
		}
	}
}
