namespace Fax.Storage
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Runtime.Serialization;
	using System.Xml;
	using Fax.Diagnostics;
	using Fax.Error;
	using Fax.IO;

	/// <summary>
	/// Allows for storage of one serialized object of a particular type in an XML file.
	/// </summary>
	/// <typeparam name="TItem">The type of the item stored in the XML file.</typeparam>
	public partial class XmlStore<TItem> : IStore<TItem> where TItem : class
	{
		/// <summary>
		/// One log per closed generic type, named after TItem.
		/// </summary>
		private static readonly Log log = new Log(string.Format("{0} XmlStore", typeof(TItem)), "Stores data in XML format.");

		/// <summary>
		/// The lock serializes access only within this instance. Other instances or processes using
		/// the same path are not coordinated.
		/// </summary>
		private readonly object fileLock = new object();

		private readonly bool useBinary;
		private readonly DataContractSerializer serializer;

		public XmlStore(IEnumerable<Type> knownTypes = null)
			: this(null, null, knownTypes)
		{
		}

		/// <summary>
		/// Initializes a new instance of the XmlStore class.
		/// </summary>
		/// <param name="folder">If specified, the folder where the XML file is located. If unspecified, 
		/// <see cref="Path"/> will be used as the complete path to the index file.</param>
		/// <param name="file">If specified, the file which will be located in <paramref name="folder"/>
		/// that stores the index information. Defaults to the name of <typeparamref name="TItem"/> with an ".xml" extension.</param>
		/// <param name="knownTypes">A collection of <see cref="Type"/> objects to indicate possible runtime
		/// variations on the <typeparamref name="TItem"/> type so that these other, derived types can be
		/// serialized.</param>
		/// <param name="useBinary">true to serialize in a binary format, instead of as XML.</param>
		public XmlStore(string folder, string file = null, IEnumerable<Type> knownTypes = null, bool useBinary = false)
		{
			this.useBinary = useBinary;
			// Known types must include every derived type that may be saved, or serialization of
			// those types fails.
			this.serializer = knownTypes != null ? new DataContractSerializer(typeof(TItem), knownTypes) : new DataContractSerializer(typeof(TItem));

			// With no folder, Path stays null until set by the caller. Every file operation needs
			// it set first.
			if (folder != null)
			{
				Directory.CreateDirectory(folder);
				this.Path = System.IO.Path.Combine(folder, file ?? typeof(TItem).Name);
				// The ".xml" extension is added only when the name has none, so "data.bin" stays
				// as is even with useBinary false.
				if (System.IO.Path.GetExtension(this.Path) == string.Empty)
					this.Path += ".xml";
			}
		}


		/// <summary>
		/// The complete path to the XML file.
		/// </summary>
		public string Path { get; set; }


		/// <summary>
		/// Loads the content of the XML file.
		/// </summary>
		/// <returns>An instance of <typeparamref name="TItem"/> representing the XML file.</returns>
		public TItem Load()
		{
			TItem item = InternalLoad();
			if (item == null)
				throw new ItemNotFoundException();
			return item;
		}

		public TItem TryLoad()
		{
			return InternalLoad();
		}

		/// <summary>
		/// Gets a <see cref="Stream"/> associated with the file in read only mode.
		/// </summary>
		/// <returns>A <see cref="Stream"/> that can be used to read the file.</returns>
		[DebuggerNonUserCode]
		private FileStream GetLoadStream()
		{
			return new FileStream(this.Path, FileMode.Open, FileAccess.Read, FileShare.Read);
		}

		/// <summary>
		/// Saves an instance of <typeparamref name="TItem"/> to an XML file.
		/// </summary>
		/// <param name="item">The instance of <typeparamref name="TItem"/> to be saved.</param>
		public void Save(TItem item)
		{
			lock (fileLock)
			{
				// First, we write out to a temporary file.
				string tempFile = this.Path + ".tmp";

				try
				{
					using (var stream = new FileStream(tempFile, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
					{
						var settings = new XmlWriterSettings { Indent = true };
						// The binary writer ignores the indent settings. A store must be loaded
						// with the same useBinary value it was saved with.
						using (XmlWriter writer = this.useBinary ? XmlDictionaryWriter.CreateBinaryWriter(stream) : XmlWriter.Create(stream, settings))
						{
							this.serializer.WriteObject(writer, item);
						}
					}

					// Then we safely replace the file.
					FileExtensions.ReplaceFile(tempFile, this.Path);
				}
				finally
				{
					// This runs even after a successful replace, when the temp file is already
					// gone, and also removes a partial temp file after a failure.
					File.Delete(tempFile);
				}
			}
		}

		/// <summary>
		/// Deletes the XML file.
		/// </summary>
		public void Delete()
		{
			if (!this.InternalDelete())
				throw new ItemNotFoundException();
		}

		/// <summary>
		/// Attempts to delete the XML file.
		/// </summary>
		/// <returns><b>true</b> if the file was deleted, otherwise <b>false</b>.</returns>
		public bool TryDelete()
		{
			return this.InternalDelete();
		}

		private bool InternalDelete()
		{
			lock (this.fileLock)
			{
				// The check and the delete are done under the lock, so concurrent calls on this
				// instance report success only once.
				if (!File.Exists(this.Path))
					return false;
				else
				{
					File.Delete(this.Path);
					return true;
				}
			}
		}

		/// <summary>
		/// Determines if the file exists.
		/// </summary>
		/// <returns>true if the file exists, otherwise false.</returns>
		public bool Exists()
		{
			lock (this.fileLock)
			{
				return File.Exists(this.Path);
			}
		}
	}
}
