namespace WelleTec.Tools.WindowsInstaller
{
    /// <summary>
    /// Identifies the possible installation state of the product.
    /// </summary>
    public enum MsiProductState
    {
        /// <summary>
        /// Product is installed for another user
        /// </summary>
        InstalledForAnotherUser = 2,

        /// <summary>
        /// Product is advertised but not installed.
        /// </summary>
        Advertised = 1,

        /// <summary>
        /// Product is installed for the current user.
        /// </summary>
        InstalledForCurrentUser = 5,

        /// <summary>
        /// Installation status unknown or unrecognized.
        /// </summary>
        NotInstalled = -1,
    }
}
