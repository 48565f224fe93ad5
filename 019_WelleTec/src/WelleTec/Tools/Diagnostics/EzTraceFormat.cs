/*
 * Combinable flags naming extra trace fields: timestamp, category, thread name and thread ID.
 */
using System;

namespace WelleTec.Tools.Diagnostics
{
	[Flags]
	public enum EzTraceFormat
	{
		None = 0x00,
		Timestamp = 0x01,
		Category = 0x02,
		ThreadName = 0x04,
		ThreadID = 0x08,
	}
}
