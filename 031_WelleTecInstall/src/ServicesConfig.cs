/*
 * Starts, stops or removes the services installed on a named server. StartAll builds a list of
 * services, narrows it to installed ones that still have registry entries, and starts them within
 * a time limit. RemoveAll makes two passes through BringServicesUpDown: one that stops every
 * service the process controller lists, then one that deletes each of them that is still
 * registered. In every branch an exception is logged and rethrown, which ends the pass and skips
 * the services after it.
 */
using System;
using System.Collections.Generic;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Diagnostics;
using System.ServiceProcess;


namespace WelleTec.Install {
	/// <summary>
	/// Starts, stops or removes the WelleTec services on the named server.
	/// </summary>
	public class ServicesConfig {
		private enum ServiceAction {
			BringServicesUp=0,
			BringServicesDown=1,
			RemoveServices=2,
		}

		public static void StartAll(
				string welleTecServerName, TimeSpan maxOperationTime, EzTrace traceLog) {

			// work with a list of services that are currently
			//  installed (and the name is correct in the registry)
			WelleTecServiceInfos allServices = new WelleTecServiceInfos(welleTecServerName);
			WelleTecServiceInfos existingServices = allServices.GetAllInstalledServices().GetExistingServices();

			existingServices.Start(maxOperationTime);
		}

		public static void RemoveAll(
				string welleTecServerName, TimeSpan maxOperationTime, EzTrace traceLog) {

			// Every service is stopped before any is deleted. If a stop throws, the exception
			// leaves RemoveAll here, so the removal pass never runs and all services stay
			// installed.
			BringServicesUpDown(welleTecServerName, ServiceAction.BringServicesDown, maxOperationTime, traceLog);
			BringServicesUpDown(welleTecServerName, ServiceAction.RemoveServices, maxOperationTime, traceLog);

		}

		private static void BringServicesUpDown(
				string welleTecServerName, ServiceAction action, TimeSpan maximumOperationTime, EzTrace traceLog) {

			// The list is fetched again on each pass, so the removal pass sees the services as
			// they stand after being stopped.
			List<ProcessInfo> installedServices = InstalledProcessController.GetInstalledServices(welleTecServerName);

			foreach(ProcessInfo svl in installedServices)
			{
				// Each action branch ends with continue, so each service goes through exactly one
				// branch.
				if (action == ServiceAction.BringServicesUp)
				{
					try
					{
						// A false result is only logged as "Not started". Only an exception stops
						// the pass.
						bool bRet = svl.Start(false, maximumOperationTime);
						traceLog.Verbose(string.Format("Service {0} status = {1}",
							svl.DisplayName,
							(bRet==true?"Started":"Not started")
							));
					}
					catch (Exception)
					{
						traceLog.Error("Unable to start service: " + svl.DisplayName);
						throw;
					}
					continue;
				}

				if (action == ServiceAction.BringServicesDown)
				{
					try
					{
						svl.Stop(maximumOperationTime);
						traceLog.Verbose(string.Format("Service {0} status = stopped", svl.DisplayName ));
					}
					catch (Exception)
					{
						traceLog.Error("Unable to stop service: " + svl.DisplayName);
						throw;
					}
					continue;
				}

				if (action == ServiceAction.RemoveServices)
				{
					try
					{
						// The check and the deletion run against the named server. A service that is
						// listed but no longer registered is logged and skipped.
						if( ServiceInfo.DoesServiceExist(welleTecServerName, svl.ServiceName) == true)
						{
							traceLog.Verbose(string.Format("Remove Service {0} '{1}' ", svl.ServiceName, svl.DisplayName));
							// A false result from DeleteService is logged as "Not removed" and the
							// loop goes on to the next service.
							bool bRet = ServiceInfo.DeleteService(welleTecServerName, svl.ServiceName);
							traceLog.Verbose(string.Format(
								"Service {0} status = {1}",
								svl.DisplayName,
								(bRet == true ? "Removed" : "Not removed")
								));

						}
						else
						{
							traceLog.Verbose(string.Format("Service {0} does not exist.", svl.DisplayName));
						}
					}
					catch (Exception e)
					{
						traceLog.Error(string.Format("Unable to remove service: '{0}' failed with: {1}", svl.DisplayName, e.Message));
						throw;
					}
					continue;
				}
			}
		}

	}
}
