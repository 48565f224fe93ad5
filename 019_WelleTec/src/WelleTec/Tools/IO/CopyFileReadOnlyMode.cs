namespace WelleTec.Tools.IO
{
	public enum CopyFileReadOnlyMode
	{
		/// <summary>
		/// The read-only attributes of the destination are set to the 
		/// read-only attributes of the source; the destination file is created
		/// if it does not exist.
		/// </summary>
		CopySource,

		/// <summary>
		/// The read-Only attributes of the destination are cleared to
		/// write-enabled; the destination file is created if it does not
		/// exist
		/// </summary>
		KeepDestinationOrClear,

		/// <summary>
		/// The read-only attributes of the destination are set to
		/// read-only; the destination file is created if it does not
		/// exist
		/// </summary>
		KeepDestinationOrSet,

		/// <summary>
		/// The read-only attributes of an existing destination are
		/// unchanged; if the destination does not exist, the file
		/// is copied and the read-only attributes of the source
		/// are copied to the destination.
		/// </summary>
		KeepDestinationOrSource,

		/// <summary>
		/// The read-only attributes are always set to read-only
		/// </summary>
		AlwaysSet,

		/// <summary>
		/// The read-only attributes are always cleared to write-enabled.
		/// </summary>
		AlwaysClear,
	}
}
