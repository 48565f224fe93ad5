/*
 * Posts, fetches, removes and re-posts fax server events on the FaxServerEvent queue, reached
 * through ApplicationServices once ServerServices has registered the queue cache and endpoint.
 * Timed posts are deferred until DequeueTime, and lookups by EventId scan the main queue and then
 * the deferred one. Each public method logs exceptions and returns false or null instead of
 * throwing.
 */
using Fax.Messaging;
using Fax.Messaging.Queueing;
using System;
using Fax.Diagnostics;

namespace WelleTec.Server
{
	public static class FaxServerEvents
	{
		public static bool PostEvent(FaxServerEvent eventRec, int priority)
		{
			try
			{
				var message = new Message(eventRec, eventRec.EventId);

				var queue = Fax.Applications.ApplicationServices.Get<IMessageQueueCache>().Get(typeof(FaxServerEvent), true);
				queue.Enqueue(message);

				return true;
			}
			catch (Exception exception)
			{
				log.Warning(LogLevel.Critical, "Unable to post fax server event: {0}", exception);
				return false;
			}
		}

		public static bool PostTimedEvent(FaxServerEvent eventRec, int priority)
		{
			try
			{
				var message = new Message(eventRec, eventRec.EventId);

				var queue = Fax.Applications.ApplicationServices.Get<IMessageQueueCache>().Get(typeof(FaxServerEvent), true);
				// The delay is DequeueTime minus the current UTC time, so DequeueTime must be UTC;
				// e.g. a DequeueTime of 10:05 UTC posted at 10:00 UTC defers by five minutes, and
				// a past DequeueTime gives a negative span.
				var timeOut = eventRec.DequeueTime - DateTime.UtcNow;
				queue.DeferredEnqueue(message, timeOut);

				return true;
			}
			catch (Exception exception)
			{
				log.Warning(LogLevel.Critical, "Unable to post timed fax server event: {0}", exception);
				return false;
			}
		}

		static readonly Log log = new Log("Fax Server Events", "Fax Server Events");

		public static FaxServerEvent GetNextEvent(TimeSpan autoReleaseTimeOut, TimeSpan waitTimeOut)
		{
			try
			{
				// Dequeues through the endpoint in Acid transaction mode, passing both timeouts
				// through unchanged; any exception yields null.
				FaxServerEvent result = Fax.Applications.ApplicationServices
					.Get<IMessageEndpoint<FaxServerEvent>>()
					.Dequeue(autoReleaseTimeOut, waitTimeOut, Fax.Messaging.Queueing.TransactionMode.Acid, false);

				return result;
			}
			catch (Exception exception)
			{
				log.Warning(LogLevel.Critical, "Unable to retrieve next event: {0}", exception);
				return null;
			}
		}

		public static bool DeleteEvent(String eventId)
		{
			try
			{
				// Only EventId is set because FaxServerMessageEndpoint keys events by EventId, so
				// this stub identifies the queued event to delete.
				FaxServerEvent serverEvent = new FaxServerEvent() { EventId = eventId };

				return Fax.Applications.ApplicationServices
					.Get<IMessageEndpoint<FaxServerEvent>>()
					.Delete(serverEvent);
			}
			catch (Exception exception)
			{
				log.Warning(LogLevel.Critical, "Unable to delete event {0}: {1}", eventId, exception);
				return false;
			}
		}

		public static bool RequeueEvent(String eventId)
		{
			try
			{
				// Uses the same EventId-only stub as DeleteEvent; true means only that Requeue
				// threw no exception.
				FaxServerEvent serverEvent = new FaxServerEvent() { EventId = eventId };

				Fax.Applications.ApplicationServices
					.Get<IMessageEndpoint<FaxServerEvent>>()
					.Requeue(serverEvent);
				return true;
			}
			catch (Exception exception)
			{
				log.Warning(LogLevel.Critical, "Unable to requeue event {0}: {1}", eventId, exception);
				return false;
			}
		}

		static string GetEventMessageId(MsmqAccessor queue, String eventId)
		{
			// Linear scan in queue order that returns the transport id of the first message whose
			// body has this EventId, or null when none match.
			foreach (var info in queue.Iterator<SerializableMessage>())
				if (((FaxServerEvent)info.Message.Body).EventId == eventId)
					return info.Id;

			return null;
		}
		
		static FaxServerEvent DequeueByMessageId(MsmqAccessor queue, String eventId)
		{
			string id = GetEventMessageId(queue, eventId);
			if (id == null)
				return null;

			return (FaxServerEvent)queue.Dequeue<SerializableMessage>(id, TimeSpan.Zero).Body;
		}

		static FaxServerEvent PeekByMessageId(MsmqAccessor queue, String eventId)
		{
			string id = GetEventMessageId(queue, eventId);
			if (id == null)
				return null;

			return (FaxServerEvent)queue.Peek<SerializableMessage>(id, TimeSpan.Zero).Body;
		}

		public static FaxServerEvent GetEvent(string eventId)
		{
			try
			{
				var mqQueue = (MsmqMessageQueue)Fax.Applications.ApplicationServices.Get<IMessageQueueCache>().Get(typeof(FaxServerEvent), false);
				// Searches the main queue first and the deferred queue only when the main queue
				// has no match; the event found is removed from its queue.
				return DequeueByMessageId(mqQueue.GetQueue(), eventId) ?? DequeueByMessageId(mqQueue.GetDeferredQueue<FaxServerEvent>(), eventId);
			}
			catch (Exception exception)
			{
				log.Warning(LogLevel.Critical, "Unable to retrieve next event: {0}", exception);
				return null;
			}
		}

		public static FaxServerEvent PeekEvent(string eventId)
		{
			try
			{
				var mqQueue = (MsmqMessageQueue)Fax.Applications.ApplicationServices.Get<IMessageQueueCache>().Get(typeof(FaxServerEvent), false);
				return PeekByMessageId(mqQueue.GetQueue(), eventId) ?? PeekByMessageId(mqQueue.GetDeferredQueue<FaxServerEvent>(), eventId);
			}
			catch (Exception exception)
			{
				log.Warning(LogLevel.Critical, "Unable to retrieve next event: {0}", exception);
				return null;
			}
		}
		public static bool KickEvent(string eventId)
		{
			// GetEvent removes the event, even from the deferred queue, and PostEvent puts it on
			// the main queue so it runs without waiting for DequeueTime; returns false when no
			// event has that id.
			FaxServerEvent serverEvent = GetEvent(eventId);
			if (serverEvent == null)
				return false;

			return PostEvent(serverEvent, 1);
		}
	}

	public enum EventRecType
	{
		SendFax,
		SendFax2,
		SendMsg,
		CheckXmit,
		CheckQueue,
		CheckActLog,
		CheckMail2,
		CheckLooked,
		Convert,
		CheckSched,
		ShrinkActLog,
		CheckSharedMem,
		SyncFod,
		Shutdown,
		Diagnostic,
		AdminAlert,
		SlowCheckXmit,
		CheckNewDoc,
		AgingPurging,
		OrphanRemoval,
		DocRecovery
	}
}
