/*
 * Data carried by one fax server event through the message queue: its kind, retry count, text,
 * parameters, handles, server, enqueue and dequeue times, and key.
 */
using System;

namespace WelleTec.Server
{
	public class FaxServerEvent : Fax.Messaging.IServerMessage
	{
		public EventRecType Type { get; set; }

		public short Retry { get; set; }

		public string Message { get; set; }

		public int[] Parms { get; set; }

		public uint DocumentHandle { get; set; }

		public uint UserHandle { get; set; }

		public Guid ServerGuid { get; set; }

		public DateTime EnqueueTime { get; set; }

		public DateTime DequeueTime { get; set; }

		public string EventId { get; set; }
	}
}
