#region Using


#endregion Using directive

namespace AlraVia.Orca.P2PDelivery.Utilities.Registry
{
    #region RegistryRootType

    /// <summary>
    /// Represents one of the main branches within the Windows registry hierarchy.
    /// </summary>
    public enum RegistryRootType
    {
        #region Values

        /// <summary>
        /// This entry stores the global Windows configuration settings.
        /// </summary>
        LocalMachine,

        /// <summary>
        /// This entry stores component registration information used by Windows.
        /// </summary>
        ClassRoot,

        /// <summary>
        /// This entry stores the configuration settings specific for the current user.
        /// </summary>
        CurrentUser,

        /// <summary>
        /// This entry stores default configurations for correct use during unplugged operations (when a component is not connected to its network) 
        /// and migration or upgrade state settings.
        /// </summary>
        Users

        #endregion Values
    }

    #endregion RegistryRootType
}
