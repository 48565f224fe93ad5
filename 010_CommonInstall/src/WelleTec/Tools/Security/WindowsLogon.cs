using System;

namespace WelleTec.Tools.Security
{
    /// <summary>
    /// Logon provider used when logging on a Windows user.
    /// </summary>
    public enum WindowsLogonProvider
    {
        /// <summary>
        /// Zero matches the Win32 LOGON32_PROVIDER_DEFAULT value.
        /// </summary>
        Default = 0,
    }

    /// <summary>
    /// Type of logon operation performed for a Windows user.
    /// </summary>
    public enum WindowsLogonType
    {
        /// <summary>
        /// These numbers match the Win32 LOGON32_LOGON_* constants, so keep them as they are; 6 is
        /// not listed here.
        /// </summary>
        Interactive         = 2,
        Network             = 3,
        Batch               = 4,
        Service             = 5,
        Unlock              = 7,
        NetworkCleartext    = 8,
        NewCredentials      = 9,
    }
}
