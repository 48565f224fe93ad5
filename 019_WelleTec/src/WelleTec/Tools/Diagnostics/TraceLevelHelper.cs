namespace WelleTec.Tools.Diagnostics {
	/// <summary>
	/// Trace level names and their descriptions for display in combo boxes.
	/// </summary>
	public class TraceLevelHelper {
		/// <summary>
		/// Order matches the numeric TraceLevel values Off=0 through Verbose=4, so an index can be
		/// cast straight to the level.
		/// </summary>
		public static readonly string[] ComboValues         = {"Off", "Error", "Warning", "Info", "Verbose" };
		/// <summary>
		/// Kept parallel to ComboValues; both arrays must stay the same length and order.
		/// </summary>
		public static readonly string[] ComboDescriptions   = {"Nothing", "Errors only", "Errors & warnings", "Errors & warnings & info", "Everything" };
	}
}
