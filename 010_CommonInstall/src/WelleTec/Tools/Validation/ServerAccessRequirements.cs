using System;

namespace WelleTec.Tools.Validation
{
    /// <summary>
    /// A set of requirements used to validate applications variously running on
    /// client and server of the WelleTec computer system.
    /// </summary>
    [Flags()]
    public enum ServerAccessRequirements
    {
        /// <summary>
        /// No special access or conditions are required to run.
        /// </summary>
        None = 0x0000,
        /// <summary>
        /// Application must access WelleTec registry key.
        /// </summary>
        RegistryReadAccess = 0x0001,
        /// <summary>
        /// Application must write into WelleTec registry key.
        /// </summary>
        RegistryWriteAccess = 0x0002,
        /// <summary>
        /// Application must read from WelleTec Program directory.
        /// </summary>
        ShareReadAccess = 0x0004,
        /// <summary>
        /// Application must write into WelleTec Program directory.
        /// </summary>
        ShareWriteAccess = 0x0008,
        /// <summary>
        /// Application must delete from WelleTec Program directory.
        /// </summary>
        ShareDeleteAccess = 0x0010,
        /// <summary>
        /// Application must have http://computer/faximages readwrite.
        /// </summary>
        ImageAllAccess = 0x0020,
        /// <summary>
        /// Application must have http://computer/outgoing readwrite.
        /// </summary>
        OutgoingAllAccess = 0x0040,
        /// <summary>
        /// Application must have http://computer/faximages readwrite.
        /// </summary>
        SpecificImageAccess = 0x0080,
        /// <summary>
        /// All access is required.
        /// </summary>
        All = ShareReadAccess | ShareWriteAccess | ShareDeleteAccess |
                RegistryReadAccess | RegistryWriteAccess | ImageAllAccess | OutgoingAllAccess
    }
}
