namespace WelleTec.Tools.WindowsInstaller
{
	/// <summary>
	/// Values are ordered from not present (0) up to the default location (4). Code may depend on
	/// these numbers, so keep them stable.
	/// </summary>
	public enum MsiFeatureState
	{
        /// <summary>
        /// The feature or component was disabled
        /// </summary>
		Absent = 0,

        /// <summary>
        /// The feature or component was advertised
        /// </summary>
		Advertised = 1,

        /// <summary>
        /// The feature or component was set to run from source
        /// </summary>
		Source = 2,

        /// <summary>
        /// The feature or component was enabled
        /// </summary>
		Local = 3,

        /// <summary>
        /// the feature or component was set to run from the default location
        /// </summary>
		Default = 4,
	}
}
