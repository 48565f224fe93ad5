using System;

namespace Fax.Configuration
{

    /// <summary>
    /// Provides IInfo classes via properties having getters only
    /// </summary>
    [CLSCompliant(true)]
    public interface IConfigurationInfoProvider<out T> where T : class
    {
        #region Properties

        /// <summary>
        /// The Info property getter returns the IInfo class
        /// </summary>
        T Info { get; }

        /// <summary>
        /// The SafeInfo property is used in ExceptionHandler antecedents;
        /// no exception is allowed to escape the getter.
        /// </summary>
        T SafeInfo { get; }

        /// <summary>
        /// The AlreadyGotInfo property getter returns whether an internal cache exists.
        /// </summary>
        bool AlreadyGotInfo { get; }
        #endregion Properties

        #region Methods

        /// <summary>
        /// The ClearCache method removes an internal cache if one exists.
        /// </summary>
        void ClearCache();
        #endregion Methods
    }
}
