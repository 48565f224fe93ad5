using System;

namespace WelleTec.Api.Client
{
	/// <summary>
	/// Bits of a transmission history record's Flags.
	/// </summary>
	[Flags]
	public enum HistoryFlags
	{
		RECEIVED = 0x1,
		USED_REMOTE_CHANNEL = 0x2,
		ANI_INIT = 0x4,
		CALL_INFO_INIT = 0x8,
		RESUMED = 0x10
	}
}
