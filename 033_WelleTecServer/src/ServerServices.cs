/*
 * Registers the logging and messaging services the fax server needs in ApplicationServices, which
 * FaxServerEvents later reads. RegisterServices adds standard services, a log listener and then
 * the queueing services, and RegisterQueueing then creates the deferred event queue ahead of time.
 * TryRegisterServices is the non-throwing form, logging the failure and returning false.
 */
using Fax.Messaging;
using Fax.Messaging.Queueing;
using System;
using System.Security;
using Fax.Diagnostics;

namespace WelleTec.Server
{
	public static class ServerServices
	{
		static readonly Log log = new Log("Server Services", "Server Services");

		public static bool TryRegisterServices(string queuesHost)
		{
			try
			{
				RegisterServices(queuesHost);
				return true;
			}
			catch (Exception exception)
			{
				log.Error(LogLevel.Critical, "Unable to initialize required services: {0}", exception);
				return false;
			}
		}

		public static void RegisterServices(string queuesHost)
		{
			Fax.StandardServices.StandardServicesHelper.RegisterStandardServices();
			// Interactive runs log to the console, while runs as a service log to the event log
			// under the server's display name.
			if (Environment.UserInteractive)
				Fax.StandardServices.StandardServicesHelper.RegisterConsoleListener();
			else
				Fax.StandardServices.StandardServicesHelper.RegisterEventLogListener(new WelleTec.Tools.Configuration.WelleTecServiceInfos().WelleTecServer.DisplayName, "WelleTec");

			RegisterQueueing(queuesHost);
		}

		public static void RegisterQueueing(string queuesHost)
		{
			Fax.Applications.ApplicationServices.Register<IMessageQueueFactory>(new MsmqMessageQueueFactory() { QueueHost = queuesHost });
			Fax.Applications.ApplicationServices.Register<IMessageQueueCache>(new MessageQueueCache());
			Fax.Applications.ApplicationServices.Register<IMessageAttachmentsFactory>(new MessageAttachmentsFactory());
			Fax.Applications.ApplicationServices.Register<IMessageEndpoint<FaxServerEvent>>(new FaxServerMessageEndpoint());

			// Must follow the registrations above, since ForceQueueCreation reads the queue cache
			// from ApplicationServices.
			ForceQueueCreation(queuesHost);
		}

		public static void ForceQueueCreation(string queuesHost)
		{
			// trigger defferes queue's creation for client-side code
			((MsmqMessageQueue)Fax.Applications.ApplicationServices.Get<IMessageQueueCache>().Get(typeof(FaxServerEvent), true)).GetDeferredQueue<FaxServerEvent>();
		}
	}
}
