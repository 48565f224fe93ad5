using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Security;
using System.Diagnostics;
using System.Linq;

namespace Fax.Storage
{
	/// <summary>
	/// Provides persistent operations to a data type utilizing <see cref="XmlSerializer"/> over the filesystem.
	/// </summary>
	[DebuggerDisplay("URI={URI}, CanLoad={CanLoad}")]
	public class XmlStorageProvider : StorageProvider
	{
		private XmlReader reader;
		private Stream readerStream;
		/// <summary>
		/// Depth counters track reentrant loads and saves, for example from an IStorageAware
		/// callback; only depth 1 opens, wraps and releases.
		/// </summary>
		private int readerDepth;

		private XmlWriter writer;
		private Stream writerStream;
		private int writerDepth;

		private XmlReader externalReader;
		private XmlWriter externalWriter;

		private string wrapperName;

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlStorageProvider"/> class.
		/// </summary>
		public XmlStorageProvider()
		{
			this.Namespaces = new XmlSerializerNamespaces();
			// An empty prefix mapped to an empty namespace suppresses the default xsi and xsd
			// declarations on the root element.
			this.Namespaces.Add("", "");

			this.EnableDirectoryCreation = true;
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
					return this.OnExists(null);
				}
				catch (Exception)
				{
					// permission issue
					return false;
				}
			}
		}

		#region Instance Properties
		/// <summary>
		/// Gets or sets the URI.
		/// </summary>
		/// <value>The URI.</value>
		public string Uri { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this provider should create directories if they are needed (ie; saving to a file path in a non-existing directory).
		/// </summary>
		/// <value><c>true</c> if enable directory creation; otherwise, <c>false</c>.</value>
		public bool EnableDirectoryCreation { get; set; }
		#endregion

		#region Namespaces property (for XML serializer)
		/// <summary>
		/// Gets or sets the namespaces to use when serializing the object.
		/// </summary>
		/// <value>The namespaces.</value>
		public XmlSerializerNamespaces Namespaces { get; set; }
		#endregion

		#region WrapperName property (for XML serializer)
		/// <summary>
		/// Gets or sets the name of the wrapper element to use when serializing the object.
		/// </summary>
		/// <value>The type WrapperName.</value>
		public string WrapperName
		{
			get
			{
				return this.wrapperName;
			}

			set
			{
				this.wrapperName = value;
			}
		}
		#endregion

		/// <summary>
		/// Gets or sets the <see cref="XmlReader"/> used to read the object from.
		/// If set, this overrides <see cref="Uri"/>.
		/// </summary>
		/// <value>The reader.</value>
		public XmlReader Reader
		{
			get
			{
				return this.externalReader;
			}

			set
			{
				this.externalReader = value;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="XmlWriter"/> used to write the object to.
		/// If set, this overrides <see cref="Uri"/>.
		/// </summary>
		/// <value>The writer.</value>
		public XmlWriter Writer
		{
			get
			{
				return this.externalWriter;
			}

			set
			{
				this.externalWriter = value;
			}
		}

		private Type[] extraTypes = new Type[0];

		/// <summary>
		/// Sets the known types.
		/// </summary>
		/// <value>The known types.</value>
		public Type[] ExtraTypes
		{
			get
			{
				return this.extraTypes;
			}
			set
			{
				this.extraTypes = value;
			}
		}

		/// <summary>
		/// Called when a <see cref="Load(Type)"/> is executed.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="type"/> is null.</exception>
		protected override object OnLoad(Type type)
		{
			object result = null;
			XmlSerializer serializer;

			try
			{
				this.readerDepth++;
				this.PrepareReader();

				// The wrapper element is consumed only by the outermost call; nested calls read
				// from the current position inside it.
				if (!string.IsNullOrEmpty(this.wrapperName) && this.readerDepth == 1)
				{
					this.reader.ReadStartElement(this.wrapperName);
				}

				serializer = GetSerializer(type, this.ExtraTypes);
				result = serializer.Deserialize(this.reader);

				if (result == null)
				{
					// A null result counts as a failure and is reported through the wrapping
					// exception below.
					throw new ArgumentNullException();
				}
			}
			catch (Exception ex)
			{
				throw new Exception("XML load operation failed.", ex);
			}
			finally
			{
				try
				{
					if (!string.IsNullOrEmpty(this.wrapperName) && this.readerDepth == 1 && this.reader != null)
					{
						// This runs in finally, so after an earlier failure these reads can throw and
						// replace the original exception.
						this.reader.Read();
						this.reader.ReadEndElement();
					}
				}
				finally
				{
					this.ReleaseReader();
					this.readerDepth--;
				}
			}

			return result;
		}

		private static XmlSerializer GetSerializer(Type type, Type[] extraTypes)
		{
			// Serializers are reused from a cache because each new XmlSerializer with extra types
			// may generate a new assembly.
			return XmlSerializerCache.Default.GetSerializer(type, extraTypes);
		}

		private void PrepareReader()
		{
			if (this.readerDepth == 1)
			{
				if (this.externalReader == null)
				{
					// Uri is checked only when no external reader is set, since an external reader
					// overrides it.
					if (string.IsNullOrEmpty(this.Uri))
					{
						throw new InvalidOperationException("The URI cannot be null or empty.");
					}

					this.readerStream = this.OnOpenFile(this.Uri);
					this.reader = XmlReader.Create(this.readerStream);
				}
				else
				{
					this.readerStream = null;
					this.reader = this.externalReader;
				}
			}
		}

		private void ReleaseReader()
		{
			if (this.readerDepth == 1)
			{
				// An external reader belongs to the caller and is left open; only a reader and
				// stream opened here are closed.
				if (this.externalReader == null)
				{
					if (this.reader != null)
					{
						this.reader.Close();
						this.reader.Dispose();
					}

					if (this.readerStream != null)
					{
						this.readerStream.Close();
					}
				}

				this.readerStream = null;
				this.reader = null;
			}
		}

		/// <summary>
		/// Called when a <see cref="Save"/> is executed.
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <exception cref="System.ArgumentNullException"><c>OnSave(null)</c> isn't supported.</exception>
		protected override void OnSave(object instance)
		{
			try
			{
				this.writerDepth++;
				this.PrepareWriter();

				if (!string.IsNullOrEmpty(this.wrapperName) && this.writerDepth == 1)
				{
					// The document and wrapper start are written only at depth 1, so a nested save
					// writes its object inside the same wrapper.
					this.writer.WriteStartDocument();
					this.writer.WriteStartElement(this.wrapperName);
				}

				var serializer = GetSerializer(instance.GetType(), this.ExtraTypes);

				serializer.Serialize(this.writer, instance, Namespaces);
			}
			catch (Exception ex)
			{
				throw new Exception("XML save operation failed.", ex);
			}
			finally
			{
				// Closing the wrapper in finally keeps the element balanced even when
				// serialization throws.
				try
				{
					if (!string.IsNullOrEmpty(this.wrapperName) && this.writerDepth == 1 && this.writer != null)
					{
						this.writer.WriteEndElement();
						this.writer.WriteEndDocument();
					}
				}
				finally
				{
					this.ReleaseWriter();
					this.writerDepth--;
				}
			}
		}

		private void PrepareWriter()
		{
			if (this.writerDepth == 1)
			{
				if (this.externalWriter == null)
				{
					if (string.IsNullOrEmpty(this.Uri))
					{
						throw new InvalidOperationException("The URI cannot be null or empty.");
					}

					var settings = new XmlWriterSettings
									{
										Indent = true,
										ConformanceLevel = ConformanceLevel.Document
									};

					this.writerStream = OnCreateFile(this.Uri);
					this.writer = XmlWriter.Create(this.writerStream, settings);
				}
				else
				{
					this.writerStream = null;
					this.writer = this.externalWriter;
				}
			}
		}

		private void ReleaseWriter()
		{
			if (this.writerDepth == 1)
			{
				// An external writer belongs to the caller and is neither closed nor flushed here.
				if (this.externalWriter == null)
				{
					if (this.writer != null)
					{
						this.writer.Close();
						this.writer.Dispose();
					}

					if (this.writerStream != null)
					{
						this.writerStream.Close();
					}
				}

				this.writer = null;
				this.writerStream = null;
			}
		}

		/// <summary>
		/// Called when a <see cref="StorageProvider.Exists(object)"/> is executed.
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <returns><c>true</c> if the given instance exists; otherwise, <c>false</c>.</returns>
		/// <exception cref="System.ArgumentNullException"><paramref name="instance"/> is null.</exception>
		protected override bool OnExists(object instance)
		{
			return this.OnFileExists(this.Uri);
		}

		/// <summary>
		/// Called when a <see cref="Delete(object)"/> is executed.
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="instance"/> is null.</exception>
		protected override void OnDelete(object instance)
		{
			this.OnDeleteFile(this.Uri);
		}

		/// <summary>
		/// Deletes the specified file.
		/// </summary>
		/// <param name="filePath">The file path.</param>
		protected virtual void OnDeleteFile(string filePath)
		{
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

				if (!String.IsNullOrEmpty(directoryPath))
				{
					this.OnCreateDirectoryIfNeeded(directoryPath);
				}
			}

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
	}
}
