/*
 * Lets the endpoint find queued fax server events by their EventId.
 */
using Fax.Messaging;

namespace WelleTec.Server
{
	class FaxServerMessageEndpoint : MessageEndpoint<FaxServerEvent, string>
	{
		protected override string OnGetMessageKey(FaxServerEvent messageBody)
		{
			return messageBody.EventId;
		}
	}
}
