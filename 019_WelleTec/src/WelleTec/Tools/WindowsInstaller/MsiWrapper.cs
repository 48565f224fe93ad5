using System;
using System.Runtime.InteropServices;
using System.Text;

namespace WelleTec.Tools.WindowsInstaller
{
    /// <summary>
    /// Provides static methods for using the MSI API
    /// </summary>
    /// <remarks>
    /// This class is based directly on the MSI API, not on a helper library like Microsoft.Deployment.WindowsInstaller.
    /// </remarks>
    public static class MsiWrapper
    {
        #region Public Methods

        /// <summary>
        /// Installs the product.
        /// </summary>
        /// <param name="szPackagePath">The path to the .msi file representing the product.</param>
        /// <param name="szCommandLine">The command line for the installation.</param>
        [DllImport("msi.dll")]
        public static extern int MsiInstallProduct(string szPackagePath,
                                                   string szCommandLine);


        /// <summary>
        /// Installs or configures a product.
        /// </summary>
        /// <param name="szProduct">The product code of the package to install or configure. Use this function with caution.</param>
        /// <param name="iInstallLevel">The installation level to be used to determine feature installation states. </param>
        /// <param name="eInstallState">The feature installation state for the product's features.</param>
        /// <param name="szCommandLine">A null-terminated string that specifies the command line properties that should be set during installation. This parameter can be null.</param>
        [DllImport("msi.dll")]
        public static extern int MsiConfigureProductEx(string szProduct,
                                                       int iInstallLevel,
                                                       InstallState eInstallState,
                                                       string szCommandLine);
        /// <summary>
        /// Installs or configures a product.
        /// </summary>
        /// <param name="szProduct">The product code of the package to install or configure. Use this function with caution.</param>
        /// <param name="iInstallLevel">The installation level to be used to determine feature installation states. </param>
        /// <param name="eInstallState">The feature installation state for the product's features.</param>
        [DllImport("msi.dll")]
        public static extern int MsiConfigureProduct(string szProduct,
                                                     int iInstallLevel,
                                                     InstallState eInstallState);

        /// <summary>
        /// Reinstalls a product.
        /// </summary>
        /// <param name="szProduct">The product code of the package to reinstall.</param>
        /// <param name="dwReinstallMode">A combination of bits that specify the reinstallation mode to perform.</param>
        [DllImport("msi.dll")]
        public static extern int MsiReinstallProduct(string szProduct,
                                                     ReinstallMode dwReinstallMode);
        /// <summary>
        /// Enables an external handler that will be called to display the user interface and progress for an installation session. 
        /// </summary>
        /// <param name="puiHandler">A pointer to a function to handle data from the Microsoft Windows Installer.</param>
        /// <param name="dwMessageFilter">Specifies which types of messages will be sent to the external UI handler.</param>
        /// <param name="context">A context value that will be passed, uninterpreted, to the external UI handler.</param>
        [DllImport("msi.dll", EntryPoint = "MsiSetExternalUI")]
        private static extern IntPtr MsiSetExternalUI_Raw(IntPtr puiHandler,
                                                          LogMode dwMessageFilter,
                                                          IntPtr context);


        /// <summary>
        /// Sets the user interface level for the current installation session.
        /// </summary>
        /// <param name="level">The user interface level for the current installation session.</param>
        /// <param name="mustBeZero">This value must be zero.</param>
        [DllImport("msi.dll", EntryPoint = "MsiSetInternalUI")]
        private static extern UILevel MsiSetInternalUI_LevelOnly(UILevel level,
                                                                 IntPtr mustBeZero);

        /// <summary>
        /// Sets the user interface level for the current installation session.
        /// </summary>
        /// <param name="level">The user interface level for the current installation session.</param>
        /// <param name="ownerWindowHandle">Handle to the owner window of the user interface.</param>
        [DllImport("msi.dll", EntryPoint = "MsiSetInternalUI")]
        private static extern UILevel MsiSetInternalUI_OwnerOnly(UILevel level,
                                                                 [In, Out] ref IntPtr ownerWindowHandle);
        /// <summary>
        /// Enables logging.
        /// </summary>
        /// <param name="dwLogMode">A combination of bits that specify the logging mode.</param>
        /// <param name="szLogFile">The path to the log file to use. This can contain environment variables (such as %TEMP%).</param>
        /// <param name="dwLogAttributes">A combination of bits that specify how the log file will be opened.</param>
        [DllImport("msi.dll")]
        public static extern int MsiEnableLog(LogMode dwLogMode,
                                              string szLogFile,
                                              LogAttributes dwLogAttributes);

        /// <summary>
        /// Gets the state of an installed product.
        /// </summary>
        /// <param name="productCode">The product's GUID</param>
        [DllImport("msi.dll")]
        public static extern InstallState MsiQueryProductState(string productCode);

        /// <summary>
        /// Gets the installation state of a product's feature.
        /// </summary>
        /// <param name="productCode">The product's GUID</param>
        /// <param name="featureID"></param>
        [DllImport("msi.dll")]
        public static extern InstallState MsiQueryFeatureState(string productCode,
                                                                string featureID);
        /// <summary>
        /// Configures a feature.
        /// </summary>
        [DllImport("msi.dll")]
        public static extern int MsiConfigureFeature(string productCode, 
                                                     string featureID,
                                                     InstallState desiredState);
        /// <summary>
        /// Returns a specified feature in a product.
        /// </summary>
        /// <param name="productCode"></param>
        /// <param name="iFeatureIndex"></param>
        /// <param name="lpFeatureBuf"></param>
        /// <param name="lpParentBuf"></param>
        [DllImport("msi.dll")]
        private static extern int MsiEnumFeatures(string productCode,
                                                  int iFeatureIndex,
                                                  [Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpFeatureBuf,
                                                  [Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpParentBuf);
        /// <summary>
        /// Enables an external handler that will be called to display the user interface and progress for an installation session. 
        /// </summary>
        /// <param name="puiHandler">A pointer to a function to handle data from the Microsoft Windows Installer.</param>
        /// <param name="dwMessageFilter">Specifies which types of messages will be sent to the external UI handler.</param>
        /// <param name="context">A context value that will be passed, uninterpreted, to the external UI handler.</param>
        [CLSCompliant(false)]
        public static void MsiSetExternalUI(UIHandler puiHandler, LogMode dwMessageFilter, IntPtr context)
        {
            // The function pointer does not keep the delegate alive. A reference to the delegate
            // is held in a static field below.
            IntPtr handlerFunction = Marshal.GetFunctionPointerForDelegate(puiHandler);
            // The call returns the handler that was installed before this one.
            IntPtr origHandler = MsiSetExternalUI_Raw(handlerFunction, dwMessageFilter, context);

            keepReferenceToUIHandlerDelegate = puiHandler;

            // Keep the original handler in our back pocket. Restore if needed.
            if (!gotOriginalUiHandler)
            {
                // Only the first call saves the previous handler, so a restore always goes back to
                // the handler that was active before any call here.
                originalUiHandler = origHandler;
                gotOriginalUiHandler = true;
            }
        }


        /// <summary>
        /// Restore the original external handler.
        /// </summary>
        public static void MsiRestoreExternalUI()
        {
            if (gotOriginalUiHandler)
            {
                // Reinstalls the saved handler with no message filter.
                MsiSetExternalUI_Raw(originalUiHandler, LogMode.None, IntPtr.Zero);
                // The delegate reference can be released once msi.dll no longer points at it.
                keepReferenceToUIHandlerDelegate = null;
                gotOriginalUiHandler = false;
            }
        }


        /// <summary>
        /// Sets the user interface level for the current installation session.
        /// </summary>
        /// <param name="level"></param>
        public static UILevel MsiSetInternalUILevel(UILevel level)
        {
            // MsiSetInternalUI requires the second argument to be zero when only the level is set.
            return MsiSetInternalUI_LevelOnly(level, IntPtr.Zero);
        }

        /// <summary>
        /// Sets the owner window of the user interface for the current installation session.
        /// </summary>
        /// <param name="owner">Handle to the owner window of the user interface.</param>
        public static IntPtr MsiSetInternalUIOwner(IntPtr owner)
        {
            // The handle goes in as the new owner and comes back holding the previous owner.
            IntPtr newHandle = owner;
            // NoChange keeps the current UI level, so only the owner window changes.
            MsiSetInternalUI_OwnerOnly(UILevel.NoChange, ref newHandle);
            return newHandle;
        }

        /// <summary>
        /// Returns the feature at a desired index in a product.
        /// </summary>
        /// <param name="productCode">The product code for the package.</param>
        /// <param name="featureIndex">The index of the feature to enumerate. To enumerate feature #1, set iFeatureIndex to 0.</param>
        /// <param name="featureName">The name of the feature</param>
        /// <param name="parentName">The name of the feature's parent, or null.</param>
        public static int MsiEnumFeatures(string productCode, int featureIndex,
                                          out string featureName, out string parentName)
        {
            // Windows Installer limits feature names to 38 characters, so 39 holds the longest
            // name plus its terminator.
            StringBuilder nameBuf = new StringBuilder(39);  // GUID size is 39 chars.
            StringBuilder parentBuf = new StringBuilder(39);

            int result = MsiEnumFeatures(productCode, featureIndex,
                                         nameBuf, parentBuf);

            // Any other code, including the end-of-enumeration code, sets both outputs to null.
            if (result == 0)  // ERROR_SUCCESS
            {
                featureName = nameBuf.ToString();
                parentName = parentBuf.ToString();
            }
            else
            {
                featureName = null;
                parentName = null;
            }
            return result;
        }

        #endregion
        /// <summary>
        /// Passed to MsiInstallProduct in szCommandLine when you want default setup
        /// </summary>
        public enum InstallLevel
        {
            /// <summary>
            /// Default INSTALLLEVEL, typically 1
            /// </summary>
            Default = 0,

            /// <summary>
            /// Minimum INSTALLLEVEL value = 1
            /// </summary>
            Minimum = 1,

            /// <summary>
            /// Maximum INSTALLLEVEL value = 65535
            /// </summary>
            Maximum = UInt16.MaxValue
        }

        /// <summary>
        /// Used for CONFIGUREPRODUCT for specifying which features should be installed
        /// </summary>
        public enum InstallState
        {
            /// <summary>
            /// Not yet installed; only advertised.
            /// </summary>
            Advertised = 1,

            /// <summary>
            /// The feature should not be installed.
            /// </summary>
            Absent = 2,

            /// <summary>
            /// The feature should be installed so it is run locally.
            /// </summary>
            Local = 3,

            /// <summary>
            /// The feature should be installed so that it is run from the source.
            /// </summary>
            Source = 4,


            /// <summary>
            /// The default requested state is used.
            /// </summary>
            Default = 5,

            /// <summary>
            /// Unknown product code.
            /// </summary>
            Unknown = -1,

            /// <summary>
            /// Invalid argument.
            /// </summary>
            InvalidArg = -2,
        }

        /// <summary>
        /// Used to specify that you wish to receive a callback for the associated message.
        /// </summary>
        [Flags()]
        public enum LogMode
        {
            /// <summary>
            /// Disables the external user interface.
            /// </summary>

            None = 0,

            /// <summary>
            /// Low-level termination message (expect 3010s or 1603).
            /// </summary>
            FatalExit = (1 << 0),

            /// <summary>
            /// A message representing an error.
            /// </summary>
            Error = (1 << 1),

            /// <summary>
            /// A message representing a warning.
            /// </summary>
            Warning = (1 << 2),

            /// <summary>
            /// A user request message.
            /// </summary>
            User = (1 << 3),

            /// <summary>
            /// An informative message that is not used.
            /// </summary>
            Info = (1 << 4),

            /// <summary>
            /// Enables resolution of source (on multiple source installations) to occur without UI if LOGMODE_SOURCERESOLUTION is not enabled.
            /// </summary>
            ResolveSource = (1 << 6),

            /// <summary>
            /// Out of disk space.
            /// If LOGMODE_USEREXIT or LOGMODE_CANCEL is not enabled, the user will not be informed.
            /// Instead, an error message that contains this information will be sent to the log instead.
            /// </summary>
            OutOfDiskSpace = (1 << 7),

            /// <summary>
            /// An action start message.
            /// </summary>
            ActionStart = (1 << 8),

            /// <summary>
            /// Contains data describing an action the installer is performing (used in conjunction with the LOGMODE_ACTIONSTART flag).
            /// </summary>
            ActionData = (1 << 9),

            /// <summary>
            /// A common data message.
            /// </summary>
            CommonData = (1 << 11),

            /// <summary>
            /// A message containing dumps of all of the properties at the start of an installation.
            /// </summary>
            PropertyDump = (1 << 10),

            /// <summary>
            /// Enables logging of additional verbose information in the log file. By default, this flag is not set.
            /// </summary>
            Verbose = (1 << 12),

            /// <summary>
            /// Enables logging of extra information beyond that specified in LOGMODE_VERBOSE.
            /// Using this flag requires the following logging flags: LOGMODE_ERROR, LOGMODE_WARNING, LOGMODE_INFO, LOGMODE_USER, and LOGMODE_DEBUG.
            /// </summary>
            ExtraDebug = (1 << 13),

            /// <summary>
            /// Enables progress bar information to be passed to the external UI handler. This flag allows an installation package that uses the default user interface to pass progress information to an external callback that was set with MsiSetExternalUI.
            /// </summary>
            Progress = (1 << 10)
        }

        /// <summary>
        /// Used with LOGMODE to indicate which subset of message types to receive callbacks for.
        /// </summary>
        public enum Message
        {
            /// <summary>
            /// No message.
            /// </summary>
            None = 0,

            /// <summary>
            /// Low-level termination message (expect 3010s or 1603).
            /// </summary>
            /// <remarks>Both None and FatalExit have a value of 0</remarks>
            FatalExit = 0,

            /// <summary>
            /// A message representing an error.
            /// </summary>
            Error = 0x01000000,

            /// <summary>
            /// A message representing a warning.
            /// </summary>
            Warning = 0x02000000,

            /// <summary>
            /// A user request message.
            /// </summary>
            User = 0x03000000,

            /// <summary>
            /// An informative message that is not used.
            /// </summary>
            Info = 0x04000000,

            /// <summary>
            /// Used to tell the user that a source file cannot be accessed because it is in use.
            /// This is not used. Instead, Windows Installer displays the standard UI.
            /// </summary>
            FilesInUse = 0x05000000,

            /// <summary>
            /// Enables resolution of source (on multiple source installations) to occur without UI if LOGMODE_SOURCERESOLUTION is not enabled.
            /// </summary>
            ResolveSource = 0x06000000,

            /// <summary>
            /// Contains disk size data
            /// </summary>
            /// <remarks>Out of disk space.
            /// If LOGMODE_USEREXIT or LOGMODE_CANCEL is not enabled, the user will not be informed.
            /// Instead, an error message that contains this information will be sent to the log instead.</remarks>
            OutOfDiskSpace = 0x07000000,

            /// <summary>
            /// An action start message.
            /// </summary>
            ActionStart = 0x08000000,

            /// <summary>
            /// Contains data describing an action the installer is performing (used in conjunction with the LOGMODE_ACTIONSTART flag).
            /// </summary>
            ActionData = 0x09000000,

            /// <summary>
            /// Steps completed.
            /// </summary>
            Progress = 0x0A000000,

            /// <summary>
            /// A common data message.
            /// </summary>
            CommonData = 0x0B000000,

            /// <summary>
            /// Initialize UI.
            /// </summary>
            Initialize = 0x0C000000,

            /// <summary>
            /// Terminate UI.
            /// </summary>
            Terminate = 0x0D000000,

            /// <summary>
            /// Show modal dialog.
            /// </summary>
            ShowDialog = 0x0E000000
        }

        /// <summary>
        /// Used for filtering, for use with <see cref="T:Message"/>.
        /// </summary>
        [Flags()]
        public enum LogAttributes
        {
            /// <summary>
            /// No log attributes.
            /// </summary>
            None = 0,

            /// <summary>
            /// Append to existing log file.
            /// </summary>
            Append = 1,

            /// <summary>
            /// Flush each line to the log.
            /// </summary>
            FlushEachLine = 2
        }

        /// <summary>
        /// Used by MsiReinstallProduct
        /// </summary>
        [System.Flags()]
        public enum ReinstallMode
        {
            /// <summary>
            /// No reinstall mode
            /// </summary>
            None = 0,

            /// <summary>
            /// Reinstall only if file is missing.
            /// </summary>
            FileMissing = (1 << 1),

            /// <summary>
            /// Reinstall if file is missing or an older version exists.
            /// </summary>
            FileOlderVersion = (1 << 2),

            /// <summary>
            /// Reinstall if file is missing or an equal or older version exists.
            /// </summary>
            FileEqualVersion = (1 << 3),

            /// <summary>
            /// Reinstall if file is missing or not the exact version.
            /// </summary>
            FileExact = (1 << 4),

            /// <summary>
            /// Verify file integrity and reinstall those that are corrupt.
            /// </summary>
            FileVerify = (1 << 5),

            /// <summary>
            /// Replaces all files, regardless of existence or version.
            /// </summary>
            FileReplace = (1 << 6),

            /// <summary>
            /// Replaces all registry entries for the machine with the values from the advertised installation.
            /// </summary>
            MachineData = (1 << 7),

            /// <summary>
            /// Replaces all necessary registry entries for the current user with the values from the advertised installation.
            /// </summary>
            UserData = (1 << 8),

            /// <summary>
            /// Recreates all shortcuts.
            /// </summary>
            Shortcut = (1 << 9),

            /// <summary>
            /// Caches the <c>.msi</c> file in the package cache.
            /// </summary>
            Package = (1 << 10)
        }

        /// <summary>
        /// This is the function definition for your callback for progress, messages, or any other calls from Msi.dll.
        /// </summary>
        /// <param name="context">A user value passed to MsiSetExternalUI. This value will be passed back to you in the call.</param>
        /// <param name="messageType">The type of the message. The low byte specifies the message box style.</param>
        /// <param name="message"> The message text. If this is NULL, the Msi.dll will display the standard Windows Installer dialog. This would happen for INSTALLMESSAGE_ERROR or INSTALLMESSAGE_WARNING messages. All other values should have a message string.</param>
        /// <returns>One of the values from ClickResult.</returns>
        [CLSCompliant(false)]
        public delegate int UIHandler(IntPtr context,
                                      uint messageType,
                                      [MarshalAs(UnmanagedType.LPStr)] string message);

        /// <summary>
        /// Used with MsiSetInternalUI.
        /// </summary>
        [Flags()]
        public enum UILevel
        {
            /// <summary>
            /// Do not change the UI level.
            /// </summary>
            NoChange = 0,

            /// <summary>
            /// Uses the default user interface.
            /// </summary>
            Default = 1,

            /// <summary>
            /// No user interface.
            /// </summary>
            None = 2,

            /// <summary>
            /// Use the basic user interface.
            /// </summary>
            Basic = 3,

            /// <summary>
            /// Use a reduced version of the full user interface.
            /// </summary>
            Reduced = 4,

            /// <summary>
            /// Use the full user interface (authored with the full UI option in Orca).
            /// </summary>
            Full = 5,

            /// <summary>
            /// When combined with INSTALLUILEVEL_NONE or INSTALLUILEVEL_REDUCED, this flag specifies that when the installation completes it should display a dialog box reporting the final installation status. This flag is ignored for instances of INSTALLUILEVEL_BASIC or INSTALLUILEVEL_FULL.
            /// </summary>
            ModifierEndDialog = 1 << 7,

            /// <summary>
            /// When combined with INSTALLUILEVEL_NONE, this flag specifies that progress windows are enabled in the user interface. In minimal user interface settings, it displays with a cancel button, but may not display the source of installation.
            /// </summary>
            ModifierProgressOnly = 1 << 6,

            /// <summary>
            /// The "Cancel" button is disabled when this flag is combined with INSTALLUILEVEL_REDUCED or INSTALLUILEVEL_BASIC.
            /// </summary>
            ModifierHideCancel = 1 << 5,

            /// <summary>
            /// Displays only the dialog boxes used for source resolution.
            /// </summary>
            ModifierSourceResolutionOnly = 1 << 8,
        }

        /// <summary>
        /// Holds IntPtr.Zero until the first call to MsiSetExternalUI saves the previous handler.
        /// </summary>
        private static IntPtr originalUiHandler;
        /// <summary>
        /// Cleared by MsiRestoreExternalUI, so the next MsiSetExternalUI saves the handler active
        /// at that time.
        /// </summary>
        private static bool gotOriginalUiHandler;

        // To ensure the GC knows that our UIHandler delegate is still alive,
        // we need to keep a reference around.
        private static UIHandler keepReferenceToUIHandlerDelegate;


    }
}
