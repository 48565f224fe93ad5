using System;

namespace WelleTec.Tools.Machine
{

    /// <summary>
    /// Shutdown options for table restart machine.
    /// </summary>
    /// <remarks>
    /// This utility class
    /// deliberately provides a subset of the options and reasons available in the platform APIs as the
    /// intended use of this framework is to support a subset of the command line options of the shutdown
    /// utility.
    /// 
    /// <para>For planned shutdowns see:
    /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa376884(v=vs.85).aspx</para>
    /// </remarks>
    [CLSCompliant(false)]
    public enum WindowsShutdownOptions : uint
    {
        /// <summary>
        /// No special sequence.
        /// </summary>
        None            = 0x0000000,
        /// <summary>
        /// Kill/flush applications that failed to respond after wait interval.
        /// </summary>
        Force           = 0x0000004,
        /// <summary>
        /// Kill/flush hung application when bit is 1.
        /// </summary>
        ForceIfHung     = 0x0000010,
    }

    /// <summary>
    /// Shutdown major reasons for table restart machine.
    /// </summary>
    /// <remarks>
    /// This utility class
    /// deliberately provides a subset of the options and reasons available in the platform APIs as the
    /// intended use of this framework is to support a subset of the command line options of the shutdown
    /// utility.
    /// 
    /// <para>For planned shutdowns see:
    /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa376884(v=vs.85).aspx</para>
    /// </remarks>
    [CLSCompliant(false)]
    public enum WindowsShutdownMajorReason : uint
    {
        /// <summary>
        /// Application issue, the reason code can be SHTDN_REASON_MINOR_MAINTENANCE
        /// or SHTDN_REASON_MINOR_INSTALLATION.
        /// </summary>
        Application     = 0x00040000,
        /// <summary>
        /// Hardware issue, the reason code must be SHTDN_REASON_MINOR_HUNG.
        /// </summary>
        Hardware        = 0x00010000,
        /// <summary>
        /// Application issue.
        /// </summary>
        LegacyApi       = 0x00070000,
        /// <summary>
        /// Operating System issue.
        /// </summary>
        OperatingSystem = 0x00020000,
        /// <summary>
        /// Other issue, the reason code can be SHTDN_REASON_MINOR_OTHER.
        /// </summary>
        Other           = 0x00000000,
        /// <summary>
        /// Power failure issue, the reason code must be SHTDN_REASON_MINOR_HUNG.
        /// </summary>
        Power           = 0x00060000,
        /// <summary>
        /// Software issue.
        /// </summary>
        Software        = 0x00030000,
        /// <summary>
        /// System issue.
        /// </summary>
        System          = 0x00050000,
    }

    /// <summary>
    /// Shutdown minor reasons for table restart machine.
    /// </summary>
    /// <remarks>
    /// This utility class
    /// deliberately provides a subset of the options and reasons available in the platform APIs as the
    /// intended use of this framework is to support a subset of the command line options of the shutdown
    /// utility.
    /// 
    /// <para>For planned shutdowns see:
    /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa376884(v=vs.85).aspx</para>
    /// </remarks>
    [CLSCompliant(false)]
    public enum WindowsShutdownMinorReason : uint
    {
        /// <summary>
        /// Blue screen crash event.
        /// </summary>
        BlueScreen                      = 0x0000000f,
        /// <summary>
        /// Computer unplugged from the network.
        /// </summary>
        CordUnplugged                   = 0x0000000b,
        /// <summary>
        /// Disk drive issue.
        /// </summary>
        Disk                            = 0x00000007,
        /// <summary>
        /// Software environment issue.
        /// </summary>
        Environment                     = 0x0000000c,
        /// <summary>
        /// Hardware driver issue.
        /// </summary>
        HardwareDriver                  = 0x0000000d,
        /// <summary>
        /// System update issue.
        /// </summary>
        Hotfix                          = 0x00000011,
        /// <summary>
        /// Unresponsive issue.
        /// </summary>
        Hung                            = 0x00000005,
        /// <summary>
        /// Application installation issue.
        /// </summary>
        Installation                    = 0x00000002,
        /// <summary>
        /// Maintenance issue.
        /// </summary>
        Maintenance                     = 0x00000001,
        /// <summary>
        /// MMC issue.
        /// </summary>
        MMC                             = 0x00000019,
        /// <summary>
        /// Network connectivity issue.
        /// </summary>
        NetworkConnectivity             = 0x00000014,
        /// <summary>
        /// Network card issue.
        /// </summary>
        NetworkCard                     = 0x00000009,
        /// <summary>
        /// Other issue.
        /// </summary>
        Other                           = 0x00000000,
        /// <summary>
        /// Other driver event.
        /// </summary>
        OtherDriver                     = 0x0000000e,
        /// <summary>
        /// Power supply issue.
        /// </summary>
        PowerSupply                     = 0x0000000a,
        /// <summary>
        /// Processor issue.
        /// </summary>
        Processor                       = 0x00000008,
        /// <summary>
        /// Hardware maintenance event.
        /// </summary>
        Reconfig                        = 0x00000004,
        /// <summary>
        /// Security issue.
        /// </summary>
        Security                        = 0x00000013,
        /// <summary>
        /// Security issue fix.
        /// </summary>
        SecurityFix                     = 0x00000012,
        /// <summary>
        /// Security issue uninstalled.
        /// </summary>
        SecurityFixUninstall            = 0x00000018,
        /// <summary>
        /// Service pack removed.
        /// </summary>
        ServicePack                     = 0x00000010,
        /// <summary>
        /// Service pack remove issue.
        /// </summary>
        ServicePackUninstall            = 0x00000016,
        /// <summary>
        /// Terminal service session ended.
        /// </summary>
        TermSrv                         = 0x00000020,
        /// <summary>
        /// Unstable issue.
        /// </summary>
        Unstable                        = 0x00000006,
        /// <summary>
        /// Computer restarted for an application upgrade event.
        /// </summary>
        Upgrade                         = 0x00000003,
        /// <summary>
        /// WiDows management instrumentation issue.
        /// </summary>
        WMI                             = 0x00000015,
    }

    /// <summary>
    /// Shutdown type for table restart machine.
    /// </summary>
    /// <remarks>
    /// This utility class
    /// deliberately provides a subset of the options and reasons available in the platform APIs as the
    /// intended use of this framework is to support a subset of the command line options of the shutdown
    /// utility.
    /// 
    /// <para>For planned shutdowns see:
    /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa376884(v=vs.85).aspx</para>
    /// </remarks>
    [CLSCompliant(false)]
    public enum WindowsShutdownType : uint
    {
        /// <summary>
        /// The machine is restarted rather than shutsdown.
        /// </summary>
        Reboot = 0x00000002,

        /// <summary>
        /// The machine shutdown and powered off, if supported.
        /// </summary>
        PowerOff = 0x00000008,
    }
}
