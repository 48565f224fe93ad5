using System;
using System.Runtime.InteropServices;
using System.Text;

#pragma warning disable 1591 // MSI is already fully documented by Microsoft
namespace Fax.WindowsInstaller
{
	/// <summary>Functions from msi.dll wrapped for C# execution.</summary>
	public static class MsiWrapper
	{
		private const int ERROR_MORE_DATA = 234;

		#region Msi.dll DllImport definitions

		/// <summary>
		/// Installs or uninstalls a product.
		/// </summary>
		/// <param name="szPackagePath">Path to the package.</param>
		/// <param name="szCommandLine">Command line arguments.</param>
		/// <returns>If the function succeeds, the return value is zero.</returns>
		[DllImport("msi.dll")]
		public static extern int MsiInstallProduct(String szPackagePath, String szCommandLine);

		[DllImport("msi.dll")]
		public static extern int MsiApplyPatch(string szPackagePath, string szInstallPackage, InstallType eInstallType, string szCommandLine);

		[DllImport("msi.dll")]
		public static extern int MsiConfigureProductEx(string szProduct, int iInstallLevel, InstallState eInstallState, string szCommandLine);

		[DllImport("msi.dll")]
		public static extern int MsiConfigureProduct(string szProduct, int iInstallLevel, InstallState eInstallState);

		[DllImport("msi.dll")]
		public static extern int MsiReinstallProduct(string szProduct, ReinstallMode dwReinstallMode);

		[DllImport("msi.dll", EntryPoint = "MsiSetExternalUI")]
		private static extern IntPtr MsiSetExternalUI_Raw(
			IntPtr puiHandler, LogMode dwMessageFilter, IntPtr context);

		[DllImport("msi.dll", EntryPoint = "MsiSetInternalUI")]
		private static extern UILevel MsiSetInternalUI_LevelOnly(UILevel level, IntPtr mustBeZero);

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

		#endregion


		private static IntPtr originalUiHandler;
		private static bool gotOriginalUiHandler;

		public static void MsiSetExternalUI(
			UIHandler puiHandler, LogMode dwMessageFilter, IntPtr context)
		{
			// Convert the delegate to a function pointer that can be passed to unmanaged code.
			IntPtr ptrPuiHandler = Marshal.GetFunctionPointerForDelegate(puiHandler);

			// Call the API.
			IntPtr ptrRet = MsiSetExternalUI_Raw(ptrPuiHandler, dwMessageFilter, context);

			// Only the handler returned by the first call is kept, so a restore always goes back
			// to the handler in place before this class first changed it.
			// Ensure our delegates don't get garbage collected before it gets called again.
			keepReferenceToUIHandlerDelegate = puiHandler;

			if (!gotOriginalUiHandler)
			{
				// This needs to be retrieved so we can restore it later.  
				// But MsiSetExternalUI can only be called once, so don't get it twice.
                
				originalUiHandler = ptrRet;

				gotOriginalUiHandler = true;
			}
		}

		// Need to make sure our delegates don't get garbage collected before MSI calls them.
		private static UIHandler keepReferenceToUIHandlerDelegate;

		public static void MsiRestoreExternalUI()
		{
			if (gotOriginalUiHandler)
			{
				// Passing LogMode.None with the saved pointer puts back the earlier handler; after
				// this the next set call records a fresh original.
				MsiSetExternalUI_Raw(originalUiHandler, LogMode.None, IntPtr.Zero);
				keepReferenceToUIHandlerDelegate = null;
				gotOriginalUiHandler = false;
			}
		}

		public static UILevel MsiSetInternalUILevel(UILevel level)
		{
			return MsiSetInternalUI_LevelOnly(level, IntPtr.Zero);
		}

		public static IntPtr MsiSetInternalUIOwner(IntPtr owner)
		{
			IntPtr newOwner = owner;
			// The owner is passed by reference so the native call can hand back the previous owner
			// window, which is returned in its place.
			MsiSetInternalUI_OwnerOnly(UILevel.NoChange, ref newOwner);
			return newOwner;
		}

		public static int MsiEnumFeatures(string productCode, int featureIndex, out string featureName, out string parentName)
		{
			featureName = null;
			parentName = null;
			
			// Both buffers hold 39 characters, which is 38 for a braced GUID plus the null
			// terminator.
			var featureData = new StringBuilder(39); // Size for GUID enough for any feature name.
			var parentData = new StringBuilder(39); // Size for GUID enough for any feature name.
			int result = MsiEnumFeatures(productCode, featureIndex, featureData, parentData);
			if (result == 0)
			{
				featureName = featureData.ToString();
				parentName = parentData.ToString();
			}
			return result;
		}

		public static int MsiEnumProducts(int productIndex, out string productGuid)
		{
			var productData = new StringBuilder(39); // Size for GUID.
			int result = MsiEnumProducts(productIndex, productData);
			// The out value is null on any non-zero result, such as the end of the list.
			productGuid = (result == 0) ? productData.ToString() : null;
			return result;
		}

		/// <summary>
		/// Returns information about a product's upgrades.
		/// </summary>
		/// <param name="upgradeCode">
		/// Upgrade code, in GUID form, whose related products will be enumerated.
		/// </param>
		/// <param name="productIndex">Zero-based index value into the upgrades.</param>
		/// <param name="productGuid">
		/// String returned referring to a specific related product.
		/// </param>
		/// <returns>ERROR_NO_MORE_ITEMS (259) if end of the list is reached.</returns>
		public static int MsiEnumRelatedProducts(string upgradeCode, int productIndex, out string productGuid)
		{
			var productData = new StringBuilder(39); // Size for GUID.
			int result = MsiEnumRelatedProducts(upgradeCode, 0, productIndex, productData);
			productGuid = (result == 0) ? productData.ToString() : null;
			return result;
		}

		public static int MsiGetProductInfo(string productCode, string propertyName, out string propertyValue)
		{
			var productData = new StringBuilder(256); // Starting size for maximum summary information text.
			int size = productData.Capacity;
			int result = MsiGetProductInfo(productCode, propertyName, productData, ref size);
			// On ERROR_MORE_DATA the size holds the needed length without the terminator, so the
			// buffer is grown by one and the call is made once more.
			if (result == ERROR_MORE_DATA)
			{
				size++; // + 1 for null termination.
				productData.Capacity = size;
				result = MsiGetProductInfo(productCode, propertyName, productData, ref size);
			}
			propertyValue = (result == 0) ? productData.ToString() : null;
			return result;
		}

		public static int MsiGetProperty(IntPtr handle, string propertyName, out string propertyValue)
		{
			var productData = new StringBuilder(257); // Maximum summary information text + 1 for null termination.
			// The size passed in leaves room for the terminator, so a 257 capacity reports 256
			// characters.
			int size = productData.Capacity - 1; // don't include null termination.
			int result = MsiGetProperty(handle, propertyName, productData, ref size);
			if (result == ERROR_MORE_DATA)
			{
				size++; // + 1 for null termination.
				productData.Capacity = size;
				result = MsiGetProperty(handle, propertyName, productData, ref size);
			}
			propertyValue = (result == 0) ? productData.ToString() : null;
			return result;
		}

		public enum InstallLevel
		{
			Default = 0,
			Minimum = 1,
			Maximum = 65535
		}

		public enum InstallState
		{
			Absent = 2,
			Advertised = 1,
			Default = 5,
			InvalidArg = -2,
			Local = 3,
			Source = 4,
			Unknown = -1
		}

		public enum InstallType
		{
			Default = 0,
			NetworkImage = 1,
			SingleInstance = 2
		}

		[Flags]
		public enum LogAttributes
		{
			None = 0,
			Append = 1,
			FlushEachLine = 2
		}

		[Flags]
		public enum LogMode
		{
			None = 0,
			FatalExit = 1,
			Error = 2,
			Warning = 4,
			User = 8,
			Info = 16,
			ResolveSource = 64,
			OutOfDiskSpace = 128,
			ActionStart = 256,
			ActionData = 512,
			CommonData = 2048,
			/// <summary>
			/// PropertyDump and Progress share 1024, so combining either with the other gives the
			/// same flag.
			/// </summary>
			PropertyDump = 1024,
			Verbose = 4096,
			ExtraDebug = 8192,
			Progress = 1024
		}

		public enum Message
		{
			None = 0,
			/// <summary>
			/// FatalExit has the same value as None, so the two cannot be told apart by value.
			/// </summary>
			FatalExit = 0,
			Error = 16777216,
			Warning = 33554432,
			User = 50331648,
			Info = 67108864,
			FilesInUse = 83886080,
			ResolveSource = 100663296,
			OutOfDiskSpace = 117440512,
			ActionStart = 134217728,
			ActionData = 150994944,
			Progress = 167772160,
			CommonData = 184549376,
			Initialize = 201326592,
			Terminate = 218103808,
			ShowDialog = 234881024
		}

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
			Package = 1024
		}

		/// <summary>
		/// The message type packs the message kind in its high byte, matching the values in
		/// Message, with flag bits in the lower bytes.
		/// </summary>
		public delegate int UIHandler(IntPtr context, uint messageType, string message);

		[Flags]
		public enum UILevel
		{
			NoChange = 0,
			Default = 1,
			None = 2,
			Basic = 3,
			Reduced = 4,
			Full = 5,
			ModifierEndDialog = 128,
			ModifierProgressOnly = 64,
			ModifierHideCancel = 32,
			ModifierSourceResolutionOnly = 256
		}
	}
}
