/*
 * Writes the OEM small logo bytes from the registered IOemInfoProvider to a file under the install
 * folder, and removes that file and its folder again. Both operations resolve the same
 * SmallLogoFilePath through ApplicationServices, so the providers must be registered before either
 * is called.
 */
using System;
using System.IO;
using Fax.Applications;
using Fax.Localization;

namespace Fax.Configuration
{
	public static class OemHelper
	{
		public static string OemSubfolder { get { return "oem"; } }

		public static string SmallLogoFileName { get { return "oemlogo.png"; } }

		/// <summary>
		/// Resolves to the install folder plus "oem\oemlogo.png", and the provider is looked up
		/// again on each read.
		/// </summary>
		public static string SmallLogoFilePath { get { return Path.Combine(ApplicationServices.Get<IProductInfoProvider>().Info.InstallFolder, Path.Combine(OemSubfolder, SmallLogoFileName)); } }

		public static void CreateSmallLogoFile()
		{
			// The old file is removed before the null check, so a missing logo still leaves no
			// stale file behind.
			TryDeleteSmallLogoFile();
			var oemInfo = ApplicationServices.Get<IOemInfoProvider>().Info;
			if (oemInfo.SmallLogo.ResourceData == null)
				throw new ApplicationException(new LocalizedString(typeof(OemHelper), "NoOemLogoFound", "No OEM logo was found."));
			string smallLogoFilePath = SmallLogoFilePath;
			string directoryName = Path.GetDirectoryName(smallLogoFilePath);
			if (directoryName != null) Directory.CreateDirectory(directoryName);
			File.WriteAllBytes(smallLogoFilePath, oemInfo.SmallLogo.ResourceData);
		}

		/// <summary>
		/// Best effort: every exception is swallowed. The folder goes only when it is empty,
		/// because Directory.Delete without recursion throws on a non-empty folder.
		/// </summary>
		public static void TryDeleteSmallLogoFile()
		{
			string filePath = SmallLogoFilePath;
			try
			{
				if (File.Exists(filePath))
				{
					var attributes = File.GetAttributes(filePath);
					// Clearing the read-only flag first lets File.Delete succeed on a read-only
					// copy.
					if ((attributes & FileAttributes.ReadOnly) != 0)
						File.SetAttributes(filePath, attributes & ~FileAttributes.ReadOnly);
					File.Delete(filePath);
				}
				string directoryName = Path.GetDirectoryName(filePath);
				if (directoryName != null && Directory.Exists(directoryName))
					Directory.Delete(directoryName);
			}
			catch (Exception)
			{
			}
		}
	}
}
