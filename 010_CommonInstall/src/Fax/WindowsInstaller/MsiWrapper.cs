using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Fax.WindowsInstaller {

	/// <summary>
	///		Wrapper implementation to provide access to the MSI32 Windows 
	///		Installer functions.
	/// </summary>
	/// <remarks>
	/// This wrapper class executes the Windows Installer API functionality in 
	/// the DLL MSI.DLL.  The class corresponds to the API calls in the Platform
	/// SDK and uses the C# enum, ref, out, and various other keywords and
	/// attributes to provide a high level experience for managed code 
	/// developers.
	/// </remarks>
	public static class MsiWrapper
	{
        /// <summary>
        /// Windows Installer returns this code when the caller's buffer is too small and writes the
        /// needed length, in characters and without the terminator, back through the size argument.
        /// </summary>
        private const int ERROR_MORE_DATA = 234;

        #region Windows Installer Enumerations

        /// <summary>
        /// Passed as iInstallLevel to MsiConfigureProduct and MsiConfigureProductEx. Minimum and
        /// Maximum bound the levels used in a package's Feature table.
        /// </summary>
        public enum InstallLevel
        {
            Default = 0,
            Minimum = 1,
            Maximum = 0xffff
        }

		/// <summary>
		/// The negative values are failure results from the query calls, not states a caller can
		/// request.
		/// </summary>
		public enum InstallState
		{
			InvalidArg = -2,
			Unknown = -1,  // The state of the feature or product is unrecognized.
			Advertised = 1, // The feature is advertised.
			Absent = 2, // The feature is not installed.
			Local = 3,// The feature is installed locally.
			Source = 4,// The feature must be run from the source. 
			Default = 5// The feature is installed at its default state.
		}

		public enum InstallType
		{
			/// <summary>
			///		The default source location will not be reset.
			/// </summary>
			Default = 0,

			/// <summary>
			///		The default source location will be reset to the network image location.
			/// </summary>
			NetworkImage = 1,

			/// <summary>
			///		The default source location will be reset to the path to the
			///		original package at the time that it was most recently installed.
			/// </summary>
			SingleInstance = 2
		}

		/// <summary>
		/// Members are single bits, so modes combine with |, for example FileOlderVersion |
		/// MachineData is 4 | 128 = 132.
		/// </summary>
		[Flags]
        public enum ReinstallMode
        {
            None = 0,
            FileMissing = 2,
            FileOlderVersion = 4,
            FileEqualVersion = 8,
            FileExact = 16,
            FileVerify = 32,
            FileReplace = 64,
            MachineData = 128,
            UserData = 256,
            Shortcut = 512,
            Package = 1024,
        }

        /// <summary>
        /// The low values 0 to 5 are a plain level and must not be OR'ed together. Only the
        /// Modifier bits from 0x20 upward may be added to one level.
        /// </summary>
        [Flags]
        public enum UILevel
        {
            NoChange = 0,
            Default = 1,
            None = 2,
            Basic = 3,
            Reduced = 4,
            Full = 5,
            ModifierEndDialog = 0x80,
            ModifierProgressOnly = 0x40,
            ModifierHideCancel = 0x20,
            ModifierSourceResolutionOnly = 0x100,
        }

		/// <summary>
		/// PropertyDump and Progress share the bit 1 &lt;&lt; 10 (1024), so either name sets the
		/// same filter bit. The bit 1 &lt;&lt; 5 is not given a name here.
		/// </summary>
		[Flags]
        public enum LogMode
        {
            None = 0,
            FatalExit = 1 << 0,
            Error = 1 << 1,
            Warning = 1 << 2,
            User = 1 << 3,
            Info = 1 << 4,
            ResolveSource = 1 << 6,
            OutOfDiskSpace = 1 << 7,
            ActionStart = 1 << 8,
            ActionData = 1 << 9,
            CommonData = 1 << 11,
            PropertyDump = 1 << 10,
            Verbose = 1 << 12,
            ExtraDebug = 1 << 13,
            Progress =  1 << 10,
        }

        /// <summary>
        /// Message types sit in the top byte of messageType, so a UIHandler compares (messageType
        /// &amp; 0xFF000000) against these values. FatalExit and None are both zero.
        /// </summary>
        public enum Message
        {
            None = 0,       // 0x00000000L
            FatalExit = 0x00000000,    // 0x00000000L
            Error = 0x01000000,    // 0x01000000L
            Warning = 0x02000000,    // 0x02000000L
            User = 0x03000000,    // 0x03000000L
            Info = 0x04000000,    // 0x04000000L
            FilesInUse = 0x05000000,    // 0x05000000L
            ResolveSource = 0x06000000,    // 0x06000000L
            OutOfDiskSpace = 0x07000000,    // 0x07000000L
            ActionStart = 0x08000000,    // 0x08000000L
            ActionData = 0x09000000,    // 0x09000000L
            Progress = 0x0A000000,    // 0x0A000000L
            CommonData = 0x0B000000,    // 0x0B000000L
            Initialize = 0x0C000000,    // 0x0C000000L
            Terminate = 0x0D000000,    // 0x0D000000L
            ShowDialog = 0x0E000000,
        }

        /// <summary>
        /// Passed to MsiEnableLog. Append adds to an existing log instead of replacing it, and
        /// FlushEachLine writes every line through at once.
        /// </summary>
        [Flags]
        public enum LogAttributes
        {
            None = 0x00000000,    // No MSIDBLOGATTRIBUTES is set.
            Append = 0x00000001,    // Append existing log file.
            FlushEachLine = 0x00000002     // Flush each line to the log file
        }

		#endregion

        #region Windows Installer Methods

        /// <summary>
        /// Delegate used to hook windows installer events when 
        /// using the MsiSetExternalUI method call.
        /// </summary>
        /// <param name="context">
        /// Context passed into MsiSetExternalUI if any.</param>
        /// <param name="messageType">
        /// The combined message type and action code.</param>
        /// <param name="message">
        /// The message text of the event.</param>
        public delegate int UIHandler(IntPtr context, uint messageType, string message);

        /// <summary>
        /// Installs or uninstalls a product.
        /// </summary>
        /// <param name="szPackagePath">
        /// Path to the Windows Installer package (.msi database).</param>
        /// <param name="szCommandLine">
        /// Command line property=value pairs to supply public property values to the installer.
        /// The application name property (PROP=Value) pair is required for install and uninstall.
        /// See main section: Property settings for examples.</param>
        /// <returns>
        /// If successful an enumerated value of <b>ERROR_SUCCESS</b> is returned.
        /// If failure occurs a Windows Installer error code or in the extended user interface setting 
        /// value present in iResult is returned.
        /// </returns>
        [DllImport("Msi.dll")]
        public static extern int MsiInstallProduct(string szPackagePath, string szCommandLine);

        /// <summary>
        /// Installs or uninstalls a patch or removes a patch from an installation.
        /// </summary>
        /// <param name="szPackagePath">
        /// Patch path (DIR\filename.msp).</param>
        /// <param name="szInstallPackage">
        /// Path to the installation package (DIR\filename.msi).</param>
        /// <param name="eInstallType">
        /// Type of default source enum value ("Default", "NetworkImage", "SingleInstance").</param>
        /// <param name="szCommandLine">
        /// Command line property=value pairs to supply additional properties.</param>
        /// <returns>If successful returns 0, otherwise a nonzero value is returned.</returns>
        [DllImport("Msi.dll")]
        public static extern int MsiApplyPatch(
            string szPackagePath,
            string szInstallPackage,
            InstallType eInstallType,
            string szCommandLine);

        /// <summary>
        /// Configures an application at a specified installation level.
        /// </summary>
        /// <param name="szProduct">
        /// Product code of the product. (This is a GUID string.)</param>
        /// <param name="iInstallLevel">
        /// Install level as specified in the database Feature table.</param>
        /// <param name="eInstallState">
        /// The install state of the product (local, source or advertised).</param>
        /// <param name="szCommandLine">
        /// Command line property=value pairs to supply public property values to the installer.</param>
        /// <returns>
        /// If successful an enumerated value of <b>ERROR_SUCCESS</b> is returned.
        /// If failure occurs a Windows Installer error code or in the extended user interface setting value 
        /// present in iResult is returned.
        /// </returns>
        [DllImport("Msi.dll")]
        public static extern int MsiConfigureProductEx(
            string szProduct,
            int iInstallLevel,
            InstallState eInstallState,
            string szCommandLine);

        /// <summary>
        /// Configures an application at a specified installation level.
        /// </summary>
        /// <param name="szProduct">
        /// Product code of the product. (This is a GUID string.)</param>
        /// <param name="iInstallLevel">
        /// Install level as specified in the database Feature table.</param>
        /// <param name="eInstallState">
        /// The install state of the product (local, source or advertised).</param>
        /// <returns>
        /// If successful an enumerated value of <b>ERROR_SUCCESS</b> is returned.
        /// If failure occurs a Windows Installer error code or in the extended user interface setting value 
        /// present in iResult is returned.
        /// </returns>
        [DllImport("Msi.dll")]
        public static extern int MsiConfigureProduct(
            string szProduct,
            int iInstallLevel,
            InstallState eInstallState);

		/// <summary>
		/// Re-installs a product after it has been installed.
		/// </summary>
		/// <param name="szProduct">
		/// Product code of the product. (This is a GUID string.)</param>
		/// <param name="dwReinstallMode">
		/// Bit-wise flags that affect the product reinstallation.</param>
		/// <returns>
		/// If successful an enumerated value of <b>ERROR_SUCCESS</b> is returned.
		/// If failure occurs a Windows Installer error code or in the extended user 
		/// interface setting value present in iResult is returned.
		/// </returns>
        [DllImport("Msi.dll")]
        public static extern int MsiReinstallProduct(
            string szProduct,
            ReinstallMode dwReinstallMode);

        /// <summary>
        /// Kept private so that callers go through the wrapper below, which keeps the delegate
        /// reachable while native code holds a pointer to it.
        /// </summary>
        [DllImport("Msi.dll", EntryPoint = "MsiSetExternalUI")]
        private static extern IntPtr MsiSetExternalUI_Raw(
            IntPtr puiHandler,
            LogMode dwMessageFilter,
            IntPtr context);

        /// <summary>
        /// The delegate is stored in a static field because a function pointer from
        /// GetFunctionPointerForDelegate does not keep its delegate alive. Only the first call
        /// records the handler that was installed before, so a later MsiRestoreExternalUI returns
        /// to the state from before the first call, whatever was set in between.
        /// </summary>
        public static void MsiSetExternalUI(UIHandler puiHandler, LogMode dwMessageFilter, IntPtr context)
        {
            IntPtr ptr = Marshal.GetFunctionPointerForDelegate((Delegate)puiHandler);
            IntPtr original = MsiSetExternalUI_Raw(ptr, dwMessageFilter, context);
            keepReferenceToUIHandlerDelegate = puiHandler;
            if (!gotOriginalUiHandler)
            {
                // Only care about the first time this is called, because originalUiHandler is stored off.
                originalUiHandler = original;
                gotOriginalUiHandler = true;
            }
        }

        /// <summary>
        /// Restores the external UI handler to how it was the first time <see cref="MsiSetExternalUI"/> was called.</summary>
        public static void MsiRestoreExternalUI()
        {
            if (gotOriginalUiHandler)
            {
                // Reinstalls the handler saved on the first call and releases the managed delegate
                // only after native code has stopped using it.
                MsiSetExternalUI_Raw(originalUiHandler, LogMode.None, IntPtr.Zero);
                keepReferenceToUIHandlerDelegate = null;
                gotOriginalUiHandler = false;
            }
        }

        /// <summary>
        /// The two imports bind the same native function with different second parameters, so a
        /// caller can change the level alone or the owner window alone.
        /// </summary>
        [DllImport("Msi.dll", EntryPoint = "MsiSetInternalUI")]
        private static extern UILevel MsiSetInternalUI_LevelOnly(
            UILevel level,
            IntPtr mustBeZero);

        [DllImport("Msi.dll", EntryPoint="MsiSetInternalUI")]
        private static extern UILevel MsiSetInternalUI_OwnerOnly(
            UILevel level,
            [In,Out] ref IntPtr ownerWindowHandle);

        /// <summary>
        /// Passing a zero owner pointer leaves the owner window unchanged. The return value is the
        /// level that was set before, so a caller can restore it later.
        /// </summary>
        public static UILevel MsiSetInternalUILevel(UILevel level)
        {
            return MsiSetInternalUI_LevelOnly(level, IntPtr.Zero);
        }

        /// <summary>
        /// Passing UILevel.NoChange leaves the level as it is. The in/out ref argument carries the
        /// new owner in and returns the previous owner in the same variable.
        /// </summary>
        public static IntPtr MsiSetInternalUIOwner(IntPtr owner)
        {
            // Doing this 2-step to not overwrite the user-interface level.
            IntPtr prev = owner;
            MsiSetInternalUI_OwnerOnly(UILevel.NoChange, ref prev);
            return prev;
        }

        /// <summary>
        /// Enables logging.
        /// </summary>
        /// <param name="dwLogMode">Type of information to be logged.</param>
        /// <param name="szLogFile">Path to the log file.</param>
        /// <param name="dwLogAttributes">Attributes of the log (append etc).</param>
        /// <returns>
        /// If successful an enumerated value of <b>ERROR_SUCCESS</b> is returned.
        /// If failure occurs a Windows Installer error code or in the extended user interface setting 
        /// value present in iResult is returned.
        /// </returns>
        [DllImport("Msi.dll")]
        public static extern int MsiEnableLog(LogMode dwLogMode, string szLogFile, LogAttributes dwLogAttributes);

        /// <summary>
        /// The MsiQueryProductState function determines the current installation state of a product.
        /// </summary>
        /// <param name="productCode">Product code of the product.</param>
        /// <returns>the install state requested.</returns>
        [DllImport("Msi.dll")]
        public static extern InstallState MsiQueryProductState(string productCode);

        /// <summary>
        /// The MsiQueryFeatureState function determines the current installation state for a product feature.
        /// </summary>
        /// <param name="productCode">Product code of the product.</param>
        /// <param name="featureId">Feature that is needed.</param>
        /// <returns>the install state requested.</returns>
        [DllImport("Msi.dll")]
        public static extern InstallState MsiQueryFeatureState(string productCode, string featureId);

        /// <summary>
        /// The MsiConfigureFeature function configures the state for a feature.
        /// </summary>
        /// <param name="productCode">Product code of the product.</param>
        /// <param name="featureId">Feature that is going to be modified.</param>
        /// <param name="desiredState">The desired state for the feature.</param>
        /// <returns>If successful this method returns 0, otherwise it returns a nonzero value.</returns>
        [DllImport("Msi.dll")]
        public static extern int MsiConfigureFeature(string productCode, string featureId, InstallState desiredState);

        /// <summary>
        /// Feature names have a fixed maximum length, so the buffers below are allocated once and
        /// no size argument is passed.
        /// </summary>
        [DllImport("Msi.dll", CharSet = CharSet.Unicode)]
        private static extern int MsiEnumFeatures(string productCode, int iFeatureIndex, StringBuilder lpFeatureBuf, StringBuilder lpParentBuf);

        /// <summary>
        /// Outputs stay null unless the call returns 0. A caller walks featureIndex up from 0 until
        /// the result is nonzero.
        /// </summary>
        public static int MsiEnumFeatures(string productCode, int featureIndex, out string featureName, out string parentName)
        {
            featureName = null;
            parentName = null;

            // A capacity of 39 holds a 38-character name plus its terminator.
            StringBuilder featureNameSb = new StringBuilder(39);
            StringBuilder parentNameSb = new StringBuilder(39);

            int dwResult = MsiEnumFeatures(productCode, featureIndex, featureNameSb, parentNameSb);
            if (dwResult == 0)
            {
                featureName = featureNameSb.ToString();
                parentName = parentNameSb.ToString();
            }
            return dwResult;
        }


        /// <summary>
        /// Marshalled as ANSI, unlike the Unicode MsiEnumFeatures import above.
        /// </summary>
        [DllImport("Msi.dll")]
        private static extern int MsiEnumProducts(
            int iProductIndex,
            [Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpProductBuf);

        public static int MsiEnumProducts(int productIndex, out string productGuid)
        {
            // A braced product code is 38 characters, so 39 leaves room for the terminator.
            StringBuilder productGuidSb = new StringBuilder(39);

            int dwResult = MsiEnumProducts(productIndex, productGuidSb);
            productGuid = dwResult == 0 ? productGuidSb.ToString() : null;
            return dwResult;
        }

        [DllImport("Msi.dll")]
        private static extern int MsiEnumRelatedProducts(
            string upgradeCode,
            int reserved,
            int iProductIndex,
            [Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpProductBuf);

        /// <summary>
        /// Takes the same kind of 39-character buffer as MsiEnumProducts. The reserved argument is
        /// always passed as 0.
        /// </summary>
        public static int MsiEnumRelatedProducts(string upgradeCode, int productIndex, out string productGuid)
        {
            StringBuilder productGuidSb = new StringBuilder(39);

            int dwResult = MsiEnumRelatedProducts(upgradeCode, 0, productIndex, productGuidSb);
            productGuid = dwResult == 0 ? productGuidSb.ToString() : null;
            return dwResult;
        }


        /// <summary>
        /// A handle returned here has to be released with MsiCloseHandle.
        /// </summary>
        [DllImport("Msi.dll")]
        public static extern int MsiOpenProduct(string productCode, out IntPtr productHandle);

        [DllImport("Msi.dll")]
        public static extern int MsiCloseHandle(IntPtr msiHandle);

        [DllImport("Msi.dll")]
        private static extern int MsiGetProductInfo(string productCode, string propertyName, [Out] StringBuilder buffer, ref int bufferSize);

        /// <summary>
        /// Retries once if the first 256-character buffer is too small. The size returned excludes
        /// the terminator, so a value needing 300 characters reports 300 and the buffer grows to
        /// 301.
        /// </summary>
        public static int MsiGetProductInfo(string productCode, string propertyName, out string propertyValue)
        {
            StringBuilder buffer = new StringBuilder(256);
            int sizeSpecified = buffer.Capacity;
            int errorNumber = MsiGetProductInfo(productCode, propertyName, buffer, ref sizeSpecified);
            if (errorNumber == ERROR_MORE_DATA)
            {
                buffer.Capacity = sizeSpecified + 1;
                sizeSpecified = buffer.Capacity;
                errorNumber = MsiGetProductInfo(productCode, propertyName, buffer, ref sizeSpecified);
            }
            propertyValue = (errorNumber == 0) ? buffer.ToString() : null;
            return errorNumber;
        }

        [DllImport("Msi.dll", CharSet=CharSet.Ansi)]
        private static extern int MsiGetProperty(
            IntPtr handle, string propertyName, [Out] StringBuilder buffer, ref int bufferSize);

        public static int MsiGetProperty(IntPtr handle, string propertyName, out string propertyValue)
        {
            // 257 characters of capacity with a size of 256 passed in leaves room for the
            // terminator.
            StringBuilder buffer = new StringBuilder(257);
            int sizeSpecified = buffer.Capacity - 1;
            int errorNumber = MsiGetProperty(handle, propertyName, buffer, ref sizeSpecified);
            if (errorNumber == ERROR_MORE_DATA)
            {
                // Grows the buffer to the reported length plus one for the terminator, then makes
                // a single retry.
                buffer.Capacity = sizeSpecified + 1;
                sizeSpecified = buffer.Capacity;
                errorNumber = MsiGetProperty(handle, propertyName, buffer, ref sizeSpecified);
            }
            propertyValue = (errorNumber == 0) ? buffer.ToString() : null;
            return errorNumber;
        }

        /// <summary>
        /// These fields hold the handler to restore and keep the current delegate alive. They are
        /// written only by MsiSetExternalUI and cleared by MsiRestoreExternalUI.
        /// </summary>
        private static IntPtr originalUiHandler;
        private static bool gotOriginalUiHandler = false;
        private static UIHandler keepReferenceToUIHandlerDelegate;
		
		#endregion

    }
}
