using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace WelleTec.Tools.UI
{
    /// <summary>
    /// Specify what information about an assembly to collect
    /// prior to opening an <see cref="AboutBox"/>. The text
    /// preserves the order of the assembly information as 
    /// specified in this enumeration.
    /// </summary>
    [Flags()]
    public enum AboutAssemblyInfo
    {
        /// <summary>
        /// No information about the assembly is retrieved.
        /// </summary>
        None                = 0x00,

        /// <summary>
        /// Include the assembly title attribute.
        /// </summary>
        Title               = 0x01,
        /// <summary>
        /// Include the assembly description attribute.
        /// </summary>
        Description         = 0x02,
        /// <summary>
        /// Include the assembly company attribute.
        /// </summary>
        Company             = 0x04,
        /// <summary>
        /// Include the assembly product attribute.
        /// </summary>
        Product             = 0x08,
        /// <summary>
        /// Include the assembly copyright attribute.
        /// </summary>
        Copyright           = 0x10,
        /// <summary>
        /// Include the assembly trademakr attribute.
        /// </summary>
        Trademark           = 0x20,
        /// <summary>
        /// Include the assembly culture attribute.
        /// </summary>
        Culture             = 0x40,
        /// <summary>
        /// Include the assembly file version attribute.
        /// </summary>
        FileVersion         = 0x80,
        /// <summary>
        /// Include the current user's culture.
        /// </summary>
        CurrentCulture      = 0x0100,
        /// <summary>
        /// Include the current user's UI culture.
        /// </summary>
        CurrentUICulture    = 0x0200,
        /// <summary>
        /// Include all of the supported information.
        /// </summary>
        All                 = 0x03ff,
    }

    /// <summary>
    /// How to display the progress.
    /// </summary>
    public enum BackgroundWorkerProgressMode
    {
        /// <summary>
        /// ProgressChangedEvents is 0, the default when no mode is set.
        /// </summary>
        ProgressChangedEvents,
        RealTime,
    }

    /// <summary>
    /// None is 0, the default style.
    /// </summary>
    public enum ExpandablePanelExpansionStyle
    {
        None,
        Button,
        Link,
        ClickableText,
        ClickableImage,
    }

    /// <summary>
    /// Provides help text associated with controls.
    /// </summary>
    public interface IHelpProvider
    {
        string GetHelpText(Control control);
        void SetHelpText(Control control, string helpText);
    }

    /// <summary>
    /// Shows a message box with up to three custom button captions.
    /// </summary>
    public delegate DialogResult MessageBoxShowDelegate(IWin32Window owner, string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultbutton, string button1, string button2, string button3);

    /// <summary>
    /// PenStyles used to draw the media change markers.
    /// </summary>
    public enum PenStyles
    {
        /// <summary>
        /// Solid line.
        /// </summary>
        PS_SOLID,
        /// <summary>
        /// Dashes.
        /// </summary>
        PS_DASH,
        /// <summary>
        /// Dots.
        /// </summary>
        PS_DOT,
        /// <summary>
        /// Alternating dots and dashes.
        /// </summary>
        PS_DASHDOT,
        /// <summary>
        /// Alternating dots and dashes.
        /// </summary>
        PS_DASHDOTDOT
    }

    /// <summary>
    /// Actions that can be performed on a process.
    /// </summary>
    public enum ProcessOperation
    {
        /// <summary>
        /// Stop is 0, so an unset operation means Stop, not a no-op; set the value explicitly
        /// before relying on it.
        /// </summary>
        Stop,
        Start,
        Restart,
    }

    /// <summary>
    /// Absolute is 0, the default mode.
    /// </summary>
    public enum ProgressTimeMode
    {
        Absolute,
        HalfLife,
    }

    /// <summary>
    /// The tracker that raised the event is passed as the only argument.
    /// </summary>
    public delegate void ProgressTrackerEventHandler(ProgressTracker tracker);

    /// <summary>
    /// Manual is 0, so the default start mode is Manual.
    /// </summary>
    public enum ProgressTrackerStartMode
    {
        Manual,
        Automatic
    }

    [CLSCompliant(false)]
    [Flags()]
    public enum WindowsObjectPickerCheckbox : uint
    {
        /// <summary>
        /// These bits sit at 0x40 to 0x200 and do not overlap WindowsObjectPickerPathFormat (0x2 to
        /// 0x20), so values from both can be OR-ed into the same scope flag word. They match the
        /// object picker's DSOP_SCOPE_FLAG_DEFAULT_FILTER_* values.
        /// </summary>
        Users       = 0x00000040,
        Groups      = 0x00000080,
        Computers   = 0x00000100,
        Contacts    = 0x00000200,

        /// <summary>
        /// 0x40 | 0x80 | 0x100 | 0x200 = 0x3C0.
        /// </summary>
        All         = WindowsObjectPickerCheckbox.Users |
                        WindowsObjectPickerCheckbox.Groups |
                        WindowsObjectPickerCheckbox.Computers |
                        WindowsObjectPickerCheckbox.Contacts,
    }

    [CLSCompliant(false)]
    public enum WindowsObjectPickerDownlevelFilter : uint
    {
        /// <summary>
        /// Every value keeps the high bit 0x80000000, which marks a downlevel filter for the object
        /// picker. OR-ing several still keeps it, e.g. Users | LocalGroups = 0x80000003. The enum
        /// has no [Flags], so ToString of such a mix prints only the number.
        /// </summary>
        Users               = 0x80000001,
        LocalGroups         = 0x80000002,
        GlobalGroups        = 0x80000004,
        Computers           = 0x80000008,
        World               = 0x80000010,
        AuthenticatedUser   = 0x80000020,
        Anonymous           = 0x80000040,
        Batch               = 0x80000080,
        CreatorOwner        = 0x80000100,
        CreatorGroup        = 0x80000200,
        Dialoup             = 0x80000400,
        Interactive         = 0x80000800,
        Network             = 0x80001000,
        Service             = 0x80002000,
        System              = 0x80004000,
        ExcludeBuiltinGroups  = 0x80008000,
        TerminalServer      = 0x80010000,
        AllWellknownSids    = 0x80020000,
        LocalService        = 0x80040000,
        NetworkService      = 0x80080000,
        RemoteLogon         = 0x80100000
    }

    [CLSCompliant(false)]
    [Flags()]
    public enum WindowsObjectPickerPathFormat : uint
    {
        /// <summary>
        /// Path format bits for the object picker's scope flags. Each asks for the returned paths
        /// in one provider form, matching the DSOP_SCOPE_FLAG_WANT_* values.
        /// </summary>
        WinNT   = 0x00000002,
        LDAP    = 0x00000004,
        GC      = 0x00000008,
        SID     = 0x00000010,
        DownlevelBuiltinPath    = 0x00000020
    }

    /// <summary>
    /// Values match the object picker's DSOP_SCOPE_TYPE_* bits. Several can be OR-ed to build one
    /// scope that covers more than one location type.
    /// </summary>
    [CLSCompliant(false)]
    [Flags()]
    public enum WindowsObjectPickerScopeType : uint
    {
        /// <summary>
        /// Target computer
        /// </summary>
        TargetComputer      = 0x00000001,

        /// <summary>
        /// Uplevel joined domain
        /// </summary>
        UplevelJoinedDomain = 0x00000002,

        /// <summary>
        /// Downlevel joined domain
        /// </summary>
        DownlevelJoinedDomain = 0x00000004,

        /// <summary>
        /// Enterprise domain
        /// </summary>
        EnterpriseDomain    = 0x00000008,

        /// <summary>
        /// Global catalog
        /// </summary>
        GlobalCatalog       = 0x00000010,

        /// <summary>
        /// External uplevel domain
        /// </summary>
        ExternalUplevelDomain = 0x00000020,

        /// <summary>
        /// External downlevel domain
        /// </summary>
        ExternalDownlevelDomain = 0x00000040,

        /// <summary>
        /// Workgroup
        /// </summary>
        Workgroup           = 0x00000080,

        /// <summary>
        /// User entered uplevel scope
        /// </summary>
        UserEnteredUplevelScope = 0x00000100,

        /// <summary>
        /// User entered downlevel scope
        /// </summary>
        UserEnteredDownlevelScope = 0x00000200
    }


    /// <summary>
    /// Values match the object picker's DSOP_FILTER_* bits for uplevel scopes. The DL and SE pairs
    /// select the distribution and security variants of each group kind, so both must be set to
    /// show every group of that kind.
    /// </summary>
    [CLSCompliant(false)]
    [Flags()]
    public enum WindowsObjectPickerUplevelFilter : uint
    {
        AdvancedView            = 0x00000001,
        Users                   = 0x00000002,
        BuiltinGroups           = 0x00000004,
        WellKnownPrincipals     = 0x00000008,
        UniversalGroupsDL       = 0x00000010,
        UniversalGroupsSE       = 0x00000020,
        GlobalGroupsDL          = 0x00000040,
        GlobalGroupsSE          = 0x00000080,
        DomainLocalGroupsDL     = 0x00000100,
        DomainLocalGroupsSE     = 0x00000200,
        Contacts                = 0x00000400,
        Computers               = 0x00000800,
    }

    /// <summary>
    /// The WorkMonitor will reevaluate the argument and reexecute
    /// the library if this delegate returns true.
    /// </summary>
    public delegate TResult WorkMonitorDelegate<TArgument, TResult>(TArgument argument);

    /// <summary>
    /// Indicate what features are supported while executing a work
    /// delegate within the context of the GUI.
    /// </summary>
    [Flags()]
    public enum WorkMonitorFeatures
    {
        /// <summary>
        /// Don't display controls on the monitor.
        /// </summary>
        None                = 0x00,
        /// <summary>
        /// Display a progress bar on the monitor.
        /// </summary>
        ProgressBar         = 0x01,
        /// <summary>
        /// Display an error/status area.
        /// </summary>
        ErrorMessage        = 0x02,

        /// <summary>
        /// Display an error message if the WorkDelegate returns true
        /// via a modal message box owned by the monitor form.
        /// </summary>
        ThrowException      = 0x4, //feature to issue a modal message box by the monitor form. Internal only at this time.
            //otherwise we need to take an explicit Exception argument to pass to the caller.

    }

    /// <summary>
    /// Same signature as .NET, used to override MessageBoxs.
    /// </summary>
    public delegate DialogResult WorkMonitorMessageBox(Form owner, string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon);
}
