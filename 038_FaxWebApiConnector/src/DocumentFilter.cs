/*
 * Document filter values, serialized by member name through DataContract; None is the zero default
 * and is a separate member from All.
 */
using System.Runtime.Serialization;

namespace Fax.WebApi.Connector
{
	[DataContract]
	public enum DocumentFilter
	{
		[EnumMember]
		None,
		[EnumMember]
		All,
		[EnumMember]
		Inbox,
		[EnumMember]
		Outbox,
		[EnumMember]
		Sent,
		[EnumMember]
		Trash,
		[EnumMember]
		Dump,
		[EnumMember]
		SystemInbox,
		[EnumMember]
		Received,
		[EnumMember]
		Job,
		[EnumMember]
		JobProcessing,
		[EnumMember]
		JobSucceeded,
		[EnumMember]
		JobFailed,
        [EnumMember]
        GlobalInbox,
        [EnumMember]
        GlobalOutbox
    }
}
