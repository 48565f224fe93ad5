namespace Fax.Configuration
{
	using System;
	using System.IO;
	using Fax.Applications;
	using Fax.Localization;

	/// <summary>
	/// Helps access OEM logo (small) related functionality.
	/// </summary>
	public static class OemHelper
	{
		/// <summary>
		/// The name of the sub-folder of the install folder containing OEM logo resources.
		/// </summary>
		public static string OemSubfolder
		{
			get { return "oem"; }
		}

		/// <summary>
		/// The name of the OEM logo (small) resource.
		/// </summary>
		public static string SmallLogoFileName
		{
			get { return "oemlogo.png"; }
		}

		/// <summary>
		/// The path of the OEM logo (small) resource.
		/// </summary>
		public static string SmallLogoFilePath
		{
			// Example: install folder "C:\App" gives "C:\App\oem\oemlogo.png".
			get { return Path.Combine(ApplicationServices.Get<IProductInfoProvider>().Info.InstallFolder, Path.Combine(OemSubfolder, SmallLogoFileName)); }
		}

		/// <summary>
		/// Creates the OEM logo (small) file from resource data.
		/// </summary>
		/// <remarks>
		/// This ensures that a particular resource will be available, where one is expected,
		/// for other software to then use (such as the ControlCenterVisualStudioAddIn, which 
		/// expects the file to be in a specific location).
		/// </remarks>
		/// <exception cref="ApplicationException">Thrown if the OEM logo (small) resource is unavailable.</exception>
		public static void CreateSmallLogoFile()
		{
			// Any previous file is removed first, so an old logo never survives if the new
			// resource is missing.
			TryDeleteSmallLogoFile();

			var info = ApplicationServices.Get<IOemInfoProvider>().Info;
			if (info.SmallLogo.ResourceData == null)
				throw new ApplicationException(new LocalizedString(typeof(OemHelper), "NoOemLogoFound", "No OEM logo was found."));

			var filePath = SmallLogoFilePath;
			var folderPath = Path.GetDirectoryName(filePath);
			if (folderPath != null)
				Directory.CreateDirectory(folderPath);
			File.WriteAllBytes(filePath, info.SmallLogo.ResourceData);
		}

		/// <summary>
		/// Attempts to delete the (small) OEM logo resource created by <see cref="CreateSmallLogoFile"/>.
		/// </summary>
		/// <remarks>
		/// If any IO error occurs, no exception is thrown. This is done to facilitate cleanup routines,
		/// and other implementations that avoid the use of exceptions for flow control.
		/// </remarks>
		public static void TryDeleteSmallLogoFile()
		{
			var filePath = SmallLogoFilePath;
			try
			{
				if (File.Exists(filePath))
				{
					FileAttributes attributes = File.GetAttributes(filePath);
					bool readOnly = (attributes & FileAttributes.ReadOnly) != 0;
					// A read-only file would make File.Delete fail, so the flag is cleared first.
					if (readOnly)
						File.SetAttributes(filePath, attributes & ~(FileAttributes.ReadOnly));
					File.Delete(filePath);
				}

				var folderPath = Path.GetDirectoryName(filePath);
				// Directory.Delete without recursion fails when the folder holds other files. That
				// failure is swallowed, so only an empty oem folder is removed.
				if (folderPath != null && Directory.Exists(folderPath))
					Directory.Delete(folderPath);
			}
			catch (Exception)
			{
			}
		}
	}
}
