/*
 * Exposes msi.dll Windows Installer functions through P/Invoke, with managed wrappers for calls
 * that need callback lifetime handling or string buffers, or that hand back a previous value.
 * Static fields track the external UI handler. MsiSetExternalUI records the handler that was
 * active before its first call and keeps the managed delegate referenced, and MsiRestoreExternalUI
 * puts that original back and releases the delegate. Nested enums supply the flag and state values
 * these calls take and return.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Fax.WindowsInstaller
{
	public static class MsiWrapper
	{
		/// <summary>
		/// Handler that was active before the first MsiSetExternalUI call; it only has meaning
		/// while gotOriginalUiHandler is true.
		/// </summary>
		private static IntPtr originalUiHandler;
		private static bool gotOriginalUiHandler;
		/// <summary>
		/// Holds the delegate so the garbage collector cannot reclaim it while native code still
		/// has its function pointer; a collected delegate would fault on the next callback.
		/// </summary>
		private static UIHandler keepReferenceToUIHandlerDelegate;

		[DllImport("msi.dll")]
		public static extern int MsiInstallProduct(string szPackagePath, string szCommandLine);

		[DllImport("msi.dll")]
		public static extern int MsiApplyPatch(string szPackagePath, string szInstallPackage, InstallType eInstallType, string szCommandLine);

		[DllImport("msi.dll")]
		public static extern int MsiConfigureProductEx(string szProduct, int iInstallLevel, InstallState eInstallState, string szCommandLine);

		[DllImport("msi.dll")]
		public static extern int MsiConfigureProduct(string szProduct, int iInstallLevel, InstallState eInstallState);

		[DllImport("msi.dll")]
		public static extern int MsiReinstallProduct(string szProduct, ReinstallMode dwReinstallMode);

		[DllImport("msi.dll", EntryPoint = "MsiSetExternalUI")]
		private static extern IntPtr MsiSetExternalUI_Raw(IntPtr puiHandler, LogMode dwMessageFilter, IntPtr context);

		[DllImport("msi.dll", EntryPoint = "MsiSetInternalUI")]
		private static extern UILevel MsiSetInternalUI_LevelOnly(UILevel level, IntPtr mustBeZero);

		/// <summary>
		/// Imports the same native function as the declaration above. One form passes a zero owner
		/// pointer; this one passes the window handle by reference so the previous owner can be
		/// read back.
		/// </summary>
		[DllImport("msi.dll", EntryPoint = "MsiSetInternalUI")]
		private static extern UILevel MsiSetInternalUI_OwnerOnly(UILevel level, [In, Out] ref IntPtr ownerWindowHandle);

		[DllImport("msi.dll")]
		public static extern int MsiEnableLog(LogMode dwLogMode, string szLogFile, LogAttributes dwLogAttributes);

		[DllImport("msi.dll")]
		public static extern InstallState MsiQueryProductState(string productCode);

		[DllImport("msi.dll")]
		public static extern InstallState MsiQueryFeatureState(string productCode, string featureId);

		[DllImport("msi.dll")]
		public static extern int MsiConfigureFeature(string productCode, string featureId, InstallState desiredState);

		/// <summary>
		/// CharSet.Unicode binds the wide entry point and marshals UTF-16 text; imports with no
		/// CharSet use the ANSI default.
		/// </summary>
		[DllImport("msi.dll", CharSet = CharSet.Unicode)]
		private static extern int MsiEnumFeatures(string productCode, int iFeatureIndex, StringBuilder lpFeatureBuf, StringBuilder lpParentBuf);

		[DllImport("msi.dll")]
		private static extern int MsiEnumProducts(int iProductIndex, [Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpProductBuf);

		[DllImport("msi.dll")]
		private static extern int MsiEnumRelatedProducts(string upgradeCode, int reserved, int iProductIndex, [Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpProductBuf);

		[DllImport("msi.dll")]
		public static extern int MsiOpenProduct(string productCode, out IntPtr productHandle);

		[DllImport("msi.dll")]
		public static extern int MsiCloseHandle(IntPtr msiHandle);

		[DllImport("msi.dll")]
		private static extern int MsiGetProductInfo(string productCode, string propertyName, [Out] StringBuilder buffer, ref int bufferSize);

		[DllImport("msi.dll", CharSet = CharSet.Ansi)]
		private static extern int MsiGetProperty(IntPtr handle, string propertyName, [Out] StringBuilder buffer, ref int bufferSize);

		/// <summary>
		/// Converts the delegate to a native function pointer and installs it. Only the first call
		/// since start-up or since the last restore records the previous handler, so repeated calls
		/// keep the true original for MsiRestoreExternalUI.
		/// </summary>
		public static void MsiSetExternalUI(UIHandler puiHandler, LogMode dwMessageFilter, IntPtr context)
		{
			IntPtr handlerAsIntPtr = Marshal.GetFunctionPointerForDelegate(puiHandler);
			IntPtr previousUiHandlerAsIntPtr = MsiSetExternalUI_Raw(handlerAsIntPtr, dwMessageFilter, context);
			// The delegate last installed is kept alive until MsiRestoreExternalUI.
			keepReferenceToUIHandlerDelegate = puiHandler;
			if (!gotOriginalUiHandler)
			{
				originalUiHandler = previousUiHandlerAsIntPtr;
				gotOriginalUiHandler = true;
			}
		}

		public static void MsiRestoreExternalUI()
		{
			// Does nothing unless a handler was set. The native handler is swapped back, with an
			// empty filter, before the delegate reference is dropped, so the delegate stays alive
			// as long as native code holds it.
			if (gotOriginalUiHandler)
			{
				MsiSetExternalUI_Raw(originalUiHandler, LogMode.None, IntPtr.Zero);
				keepReferenceToUIHandlerDelegate = null;
				gotOriginalUiHandler = false;
			}
		}

		/// <summary>
		/// Returns the UI level that was in effect before this call.
		/// </summary>
		public static UILevel MsiSetInternalUILevel(UILevel level)
		{
			UILevel installLevel = MsiSetInternalUI_LevelOnly(level, IntPtr.Zero);
			return (installLevel);
		}

		/// <summary>
		/// Passes NoChange so that only the owner window is replaced; the native call writes the
		/// previous owner into result, which is returned.
		/// </summary>
		public static IntPtr MsiSetInternalUIOwner(IntPtr owner)
		{
			IntPtr result = owner;
			MsiSetInternalUI_OwnerOnly(UILevel.NoChange, ref result);
			return (result);
		}

		public static int MsiEnumFeatures(string productCode, int featureIndex, out string featureName, out string parentName)
		{
			featureName = null;
			parentName = null;
			// Uses fixed 39-character buffers and makes the call once; both outputs stay null
			// unless it succeeds. Walk featureIndex upward from 0 until NoMoreItems is returned.
			StringBuilder featureNameBuffer = new StringBuilder(39);
			StringBuilder parentNameBuffer = new StringBuilder(39);
			int result = MsiEnumFeatures(productCode, featureIndex, featureNameBuffer, parentNameBuffer);
			if (result == (int)MsiCommonExitCode.Success)
			{
				featureName = featureNameBuffer.ToString();
				parentName = parentNameBuffer.ToString();
			}
			return (result);
		}

		public static int MsiEnumProducts(int productIndex, out string productGuid)
		{
			StringBuilder productNameBuffer = new StringBuilder(39);
			int result = MsiEnumProducts(productIndex, productNameBuffer);
			// productGuid is null for any code other than success, including NoMoreItems at the
			// end of an index walk.
			productGuid = result == (int)MsiCommonExitCode.Success ? productNameBuffer.ToString() : null;
			return (result);
		}

		public static int MsiEnumRelatedProducts(string upgradeCode, int productIndex, out string productGuid)
		{
			StringBuilder productNameBuffer = new StringBuilder(39);
			// Passes 0 for the reserved argument; as in MsiEnumProducts, productGuid is null
			// unless the call succeeds.
			int result = MsiEnumRelatedProducts(upgradeCode, 0, productIndex, productNameBuffer);
			productGuid = result == (int)MsiCommonExitCode.Success ? productNameBuffer.ToString() : null;
			return (result);
		}

		public static int MsiGetProductInfo(string productCode, string propertyName, out string propertyValue)
		{
			StringBuilder propertyNameBuffer = new StringBuilder(256);
			// The full 256-character capacity is passed in. On MoreData the native call reports
			// the needed length without the terminator, so the buffer grows to length + 1 and the
			// call is retried once: a 300-character value gives capacity 301 and a second call
			// with 301.
			int propertyLength = propertyNameBuffer.Capacity;
			int result = MsiGetProductInfo(productCode, propertyName, propertyNameBuffer, ref propertyLength);
			if (result == (int)MsiCommonExitCode.MoreData)
			{
				propertyNameBuffer.Capacity = propertyLength + 1;
				propertyLength++;
				result = MsiGetProductInfo(productCode, propertyName, propertyNameBuffer, ref propertyLength);
			}
			propertyValue = result == (int)MsiCommonExitCode.Success ? propertyNameBuffer.ToString() : null;
			return (result);
		}

		public static int MsiGetProperty(IntPtr handle, string propertyName, out string propertyValue)
		{
			StringBuilder propertyNameBuffer = new StringBuilder(257);
			// Unlike MsiGetProductInfo, this passes one less than capacity, 256 of 257; the
			// MoreData retry then grows the buffer the same way.
			int propertyLength = propertyNameBuffer.Capacity - 1;
			int result = MsiGetProperty(handle, propertyName, propertyNameBuffer, ref propertyLength);
			if (result == (int)MsiCommonExitCode.MoreData)
			{
				propertyNameBuffer.Capacity = propertyLength + 1;
				propertyLength++;
				result = MsiGetProperty(handle, propertyName, propertyNameBuffer, ref propertyLength);
			}
			propertyValue = result == (int)MsiCommonExitCode.Success ? propertyNameBuffer.ToString() : null;
			return (result);
		}

		/// <summary>
		/// Cast to int for the iInstallLevel argument of MsiConfigureProduct and
		/// MsiConfigureProductEx.
		/// </summary>
		public enum InstallLevel
		{
			Default = 0,
			Minimum = 1,
			Maximum = 65535,
		}

		/// <summary>
		/// Returned by MsiQueryProductState and MsiQueryFeatureState; the negative values Unknown
		/// and InvalidArg are not real install states.
		/// </summary>
		public enum InstallState
		{
			Absent = 2,
			Advertised = 1,
			Default = 5,
			InvalidArg = -2,
			Local = 3,
			Source = 4,
			Unknown = -1,
		}

		public enum InstallType
		{
			Default = 0,
			NetworkImage = 1,
			SingleInstance = 2,
		}

		[Flags]
		public enum LogAttributes
		{
			None = 0,
			Append = 1,
			FlushEachLine = 2,
		}

		/// <summary>
		/// Bit n matches the Message value n &lt;&lt; 24; ActionStart is 1 &lt;&lt; 8 here and
		/// 0x08000000 in Message. PropertyDump and Progress share bit 10, so one cannot be set
		/// without the other.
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
			Progress = 1 << 10,
		}

		/// <summary>
		/// Message types use only the top byte, so a UIHandler messageType is masked with
		/// 0xFF000000 before it is compared with these values. None and FatalExit are both 0.
		/// </summary>
		public enum Message
		{
			None = 0,
			FatalExit = 0,
			Error = 0x01000000,
			Warning = 0x02000000,
			User = 0x03000000,
			Info = 0x04000000,
			FilesInUse = 0x05000000,
			ResolveSource = 0x06000000,
			OutOfDiskSpace = 0x07000000,
			ActionStart = 0x08000000,
			ActionData = 0x09000000,
			Progress = 0x0A000000,
			CommonData = 0x0B000000,
			Initialize = 0x0C000000,
			Terminate = 0x0D000000,
			ShowDialog = 0x0E000000,
		}

		/// <summary>
		/// Flags start at bit 1; no member uses bit 0.
		/// </summary>
		[Flags]
		public enum ReinstallMode
		{
			None = 0,
			FileMissing = 1 << 1,
			FileOlderVersion = 1 << 2,
			FileEqualVersion = 1 << 3,
			FileExact = 1 << 4,
			FileVerify = 1 << 5,
			FileReplace = 1 << 6,
			MachineData = 1 << 7,
			UserData = 1 << 8,
			Shortcut = 1 << 9,
			Package = 1 << 10,
		}

		/// <summary>
		/// Matches the native callback signature that MsiSetExternalUI installs; any instance must
		/// stay referenced while it is installed, as that method ensures.
		/// </summary>
		public delegate int UIHandler(IntPtr context, uint messageType, string message);

		/// <summary>
		/// Base levels 1–5 fill the low three bits and combine with modifier bits 5–8; NoChange (0)
		/// leaves the level as it is, which MsiSetInternalUIOwner relies on.
		/// </summary>
		[Flags]
		public enum UILevel
		{
			NoChange = 0,
			Default = 1 << 0,
			None = 1 << 1,
			Basic = 1 << 1 | 1 << 0,
			Reduced = 1 << 2,
			Full = 1 << 2 | 1 << 0,
			ModifierEndDialog = 1 << 7,
			ModifierProgressOnly = 1 << 6,
			ModifierHideCancel = 1 << 5,
			ModifierSourceResolutionOnly = 1 << 8,
		}
	}
}
