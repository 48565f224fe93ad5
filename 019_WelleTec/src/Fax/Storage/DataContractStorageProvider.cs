using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace Fax.Storage
{
	/// <summary>
	/// Provides persistent operations to a data type utilizing <see cref="DataContractSerializer"/> over the filesystem.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("URI={URI}, CanLoad={CanLoad}")]
	public class DataContractStorageProvider : StorageProvider
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DataContractStorageProvider"/> class.
		/// </summary>
		public DataContractStorageProvider()
		{
			this.EnableDirectoryCreation = true;
			this.ExtraTypes = new List<Type>();
		}

		/// <summary>
		/// Gets a value indicating whether this instance can load.
		/// </summary>
		/// <value><c>true</c> if this instance can load; otherwise, <c>false</c>.</value>
		public override bool CanLoad
		{
			get
			{
				try
				{
					// The instance argument is ignored; existence depends only on the file at URI.
					return this.OnExists(null);
				}
				catch (Exception)
				{
					// permission issue
					return false;
				}
			}
		}

		/// <summary>
		/// Gets or sets the URI.
		/// </summary>
		/// <value>The URI.</value>
		public string URI { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this provider should create directories if they are needed (ie; saving to a file path in a non-existing directory).
		/// </summary>
		/// <value><c>true</c> if enable directory creation; otherwise, <c>false</c>.</value>
		public bool EnableDirectoryCreation { get; set; }

		/// <summary>
		/// Called when a <see cref="StorageProvider.Exists(object)"/> is executed.
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <returns><c>true</c> if the given instance exists; otherwise, <c>false</c>.</returns>
		/// <exception cref="System.ArgumentNullException"><paramref name="instance"/> is null.</exception>
		protected override bool OnExists(object instance)
		{
			return this.OnFileExists(URI);
		}

		/// <summary>
		/// Gets the extra types that will need to be included with the serializer when saving/loading.
		/// </summary>
		/// <value>The extra types.</value>
		public List<Type> ExtraTypes { get; set; }

		/// <summary>
		/// Called when a <see cref="Delete(object)"/> is executed.
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="instance"/> is null.</exception>
		protected override void OnDelete(object instance)
		{
			this.OnDeleteFile(this.URI);
		}

		/// <summary>
		/// Deletes the specified file.
		/// </summary>
		/// <param name="filePath">The file path.</param>
		protected virtual void OnDeleteFile(string filePath)
		{
			// File.Delete does not throw when the file is already absent, so deleting twice
			// succeeds.
			File.Delete(filePath);
		}

		/// <summary>
		/// Determines whether the specified file exists.
		/// </summary>
		/// <param name="filePath">The file path.</param>
		/// <returns>
		/// 	<c>true</c> if the specified file exists; otherwise, <c>false</c>.
		/// </returns>
		protected virtual bool OnFileExists(string filePath)
		{
			return File.Exists(filePath);
		}

		/// <summary>
		/// Called when a <see cref="Save"/> is executed.
		/// </summary>
		/// <param name="filePath">The file path.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="filePath"/> is null.</exception>
		protected virtual Stream OnCreateFile(string filePath)
		{
			if (this.EnableDirectoryCreation)
			{
				var directoryPath = Path.GetDirectoryName(filePath);

				// A bare file name has an empty directory part, which is skipped because
				// CreateDirectory rejects empty paths.
				if (!String.IsNullOrEmpty(directoryPath))
				{
					this.OnCreateDirectoryIfNeeded(directoryPath);
				}
			}

			// File.Create truncates an existing file, so a failed serialization leaves a partly
			// written or empty file behind.
			return File.Create(filePath);
		}

		/// <summary>
		/// Called when a <see cref="OnCreateFile(string)"/> is done for a file path that has a directory that could likely not exist (ie; relative...).
		/// </summary>
		/// <param name="directoryPath">The directory path.</param>
		/// <exception cref="System.ArgumentNullException">A null directory path was passed.</exception>
		/// <exception cref="System.ArgumentException"><paramref name="directoryPath"/> is empty path.</exception>
		/// <remarks>If the directoryPath doesn't exist, only the last directory will be created.</remarks>
		protected virtual void OnCreateDirectoryIfNeeded(string directoryPath)
		{
			Directory.CreateDirectory(directoryPath);
		}

		/// <summary>
		/// Called when a <see cref="Load"/> is executed.
		/// </summary>
		/// <param name="filePath">The file path.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="filePath"/> is null.</exception>
		protected virtual Stream OnOpenFile(string filePath)
		{
			return File.OpenRead(filePath);
		}

		/// <summary>
		/// Called when a <see cref="Load"/> is executed.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="type"/> is null.</exception>
		protected override object OnLoad(Type type)
		{
			var serializer = new DataContractSerializer(type, this.ExtraTypes);

			// This opens the file directly rather than through OnOpenFile, so overrides of
			// OnOpenFile do not affect loading.
			using (var fs = File.OpenRead(this.URI))
			using (var xmlReader = XmlReader.Create(fs))
			{
				return serializer.ReadObject(xmlReader);
			}
		}

		/// <summary>
		/// Called when a <see cref="Save"/> is executed.
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <exception cref="System.ArgumentNullException">OnSave(null) isn't supported.</exception>
		protected override void OnSave(object instance)
		{
			var type = instance.GetType();
			// ExtraTypes must list any derived types reachable from the object graph or
			// DataContractSerializer rejects them on write and read.
			var serializer = new DataContractSerializer(type, this.ExtraTypes);

			using (Stream fs = this.OnCreateFile(URI))
			{
				var settings = new XmlWriterSettings
								{
									Indent = true
								};

				// The XML writer is disposed before the stream flush so its buffered output
				// reaches the stream first.
				using (var xmlWriter = XmlWriter.Create(fs, settings))
				{
					serializer.WriteObject(xmlWriter, instance);
				}

				fs.Flush();

				fs.Close();
			}
		}
	}
}
