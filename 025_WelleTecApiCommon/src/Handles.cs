namespace WelleTec.Api.Common
{
	/// <summary>
	/// Type codes of generic history records (HistoryGeneric.GenType); the localized texts are
	/// keyed by the same numbers ("100.ShortMsg", ...).
	/// </summary>
	public static class Handles
	{
		public const int HISTORY_GENERIC_VIEW_RECORD = 100;
		public const int HISTORY_GENERIC_FORWARD_RECORD = 101;
		public const int HISTORY_GENERIC_COMBINE_RECORD = 102;
		public const int HISTORY_GENERIC_SPLIT_RECORD = 103;
		public const int HISTORY_GENERIC_SMS = 104;
		public const int HISTORY_GENERIC_FOIP = 105;
		public const int HISTORY_GENERIC_EDOCS_CONNECTOR = 109;
		public const int HISTORY_GENERIC_SCHEDULER_RECORD = 110;
		public const int HISTORY_GENERIC_GATEWAY_ROUTED_RECORD = 111;
		public const int HISTORY_GENERIC_GATEWAY_FAILED_RECORD = 112;
		public const int HISTORY_GENERIC_ANNOTATE_GRAPHIC_RECORD = 113;
		public const int HISTORY_GENERIC_ANNOTATE_TEXT_RECORD = 114;
		public const int HISTORY_GENERIC_IMPORT_RECORD = 115;
	}

	/// <summary>
	/// Result codes of the fax boards that the transmission history reads; the expiry code is the
	/// library's own, outside the boards' ranges.
	/// </summary>
	public static class BrookTrout
	{
		public enum FaxResult { CR_FAX_NOT_VALID_UNTIL_DELIVERED = 9999 }
	}

	public static class GammaLink
	{
		public enum Errors { FAX_NOT_VALID_UNTIL_DELIVERED = 9999 }
	}
}
