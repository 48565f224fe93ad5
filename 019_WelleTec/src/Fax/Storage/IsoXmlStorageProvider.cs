using System.IO;
using System.IO.IsolatedStorage;

namespace Fax.Storage
{
	/// <summary>
	/// Provides persistent operations to a data type utilizing <see cref="System.Xml.Serialization.XmlSerializer"/> over IsolatedStorage.
	/// </summary>
	public class IsoXmlStorageProvider : XmlStorageProvider
	{
		/// <summary>
		/// Paths are relative to the per-user, per-application isolated store, not to the file
		/// system.
		/// </summary>
		readonly IsolatedStorageFile store;

		/// <summary>
		/// Initializes a new instance of the <see cref="IsoXmlStorageProvider"/> class.
		/// </summary>
		public IsoXmlStorageProvider()
		{
			this.store = IsolatedStorageFile.GetUserStoreForApplication();
		}

		/// <summary>
		/// Determines whether the specified file exists.
		/// </summary>
		/// <param name="filePath">The file path.</param>
		/// <returns>
		/// 	<c>true</c> if the specified file exists; otherwise, <c>false</c>.
		/// </returns>
		protected override bool OnFileExists(string filePath)
		{
			return this.store.FileExists(filePath);
		}

		/// <summary>
		/// Deletes the specified file.
		/// </summary>
		/// <param name="filePath">The file path.</param>
		protected override void OnDeleteFile(string filePath)
		{
			this.store.DeleteFile(filePath);
		}

		/// <summary>
		/// Opens a file for creation.
		/// </summary>
		/// <param name="filePath">The file path.</param>
		protected override Stream OnCreateFile(string filePath)
		{
			// FileMode.Create overwrites an existing file; directory creation is not attempted
			// here, so EnableDirectoryCreation has no effect in this provider.
			return this.store.OpenFile(filePath, FileMode.Create, FileAccess.ReadWrite);
		}

		/// <summary>
		/// Creates the directory.
		/// </summary>
		/// <param name="directoryPath">The directory path.</param>
		protected override void OnCreateDirectoryIfNeeded(string directoryPath)
		{
			this.store.CreateDirectory(directoryPath);
		}

		/// <summary>
		/// Opens a file for read-only.
		/// </summary>
		/// <param name="filePath">The file path.</param>
		protected override Stream OnOpenFile(string filePath)
		{
			// A missing file throws here, which Load wraps; CanLoad checks existence first through
			// OnFileExists.
			return this.store.OpenFile(filePath, FileMode.Open, FileAccess.Read);
		}
	}
}
