/*
 * Stores a single item as one file with DataContractSerializer, in text or binary XML form. Every
 * file operation on an instance takes the same fileLock, so calls on one instance do not
 * interleave; the lock does not cover other instances or processes. Save writes a temp file and
 * swaps it in. A load that fails to deserialize moves the file aside to ".error" and rethrows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;
using Fax.Diagnostics;
using Fax.Error;
using Fax.IO;

namespace Fax.Storage
{
	public class XmlStore<TItem> : IStore<TItem>
		where TItem : class
	{
		readonly bool useBinary;
		static readonly Log log = new Log(string.Format("{0} XmlStore", typeof(TItem)), "Stores data in XML format.");

		readonly object fileLock = new object();
		readonly DataContractSerializer serializer;

		/// <summary>
		/// Leaves Path null, so it must be set before any load, save, delete or exists call.
		/// </summary>
		public XmlStore(IEnumerable<Type> knownTypes = null)
			: this(null, null, knownTypes)
		{
		}

		public XmlStore(string folder, string file = null, IEnumerable<Type> knownTypes = null, bool useBinary = false)
		{
			this.useBinary = useBinary;
			this.serializer = (knownTypes == null) ? new DataContractSerializer(typeof(TItem)) : new DataContractSerializer(typeof(TItem), knownTypes);

			if (folder != null)
			{
				Directory.CreateDirectory(folder);

				// Set modified path.
				Path = System.IO.Path.Combine(folder, file ?? typeof(TItem).Name);
				// Example: folder "data", no file name and TItem "Settings" give
				// data\Settings.xml, while a file name "state.bin" keeps its own extension.
				if (System.IO.Path.GetExtension(Path) == String.Empty)
					Path += ".xml";
			}
		}

		public string Path { get; set; }

		public TItem Load()
		{
			var item = InternalLoad();

			if (item == null)
				throw new ItemNotFoundException();

			return item;
		}

		/// <summary>
		/// Loads the item from disk or, if it doesn't exist, returns null.
		/// </summary>
		public TItem TryLoad()
		{
			return InternalLoad();
		}

		private TItem InternalLoad()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(fileLock, ref lockTaken); // Lock file.

				Exception exception;
				Stream stream = ErrorHelper.Try(GetLoadStream, out exception);
				// Only a missing file counts as absent. Any other error from opening the file is
				// rethrown.
				if (exception is FileNotFoundException)
				{
					return null;
				}
				else if (exception != null)
				{
					throw exception;
				}

				try
				{
					using (stream)
					{
						XmlReaderSettings settings = new XmlReaderSettings { CloseInput = false };
						// The quotas are raised to Int32.MaxValue so that reader limits do not
						// reject large binary documents.
						XmlDictionaryReaderQuotas quotas = new XmlDictionaryReaderQuotas
						{
							MaxArrayLength = Int32.MaxValue,
							MaxBytesPerRead = Int32.MaxValue,
							MaxDepth = Int32.MaxValue,
							MaxNameTableCharCount = Int32.MaxValue,
							MaxStringContentLength = Int32.MaxValue
						};

						using (var xmlReader = useBinary ? XmlDictionaryReader.CreateBinaryReader(stream, quotas) : XmlReader.Create(stream, settings))
						{
							return (TItem)serializer.ReadObject(xmlReader);
						}
					}
				}
				catch (Exception x)
				{
					// Once the file has moved to Path + ".error", the next load finds no file, so
					// TryLoad returns null instead of failing again.
					log.Error(0, "Error loading {0}.  Shelving file.  {1}", Path, x);
					var errorPath = string.Concat(Path, ".error");
					Path.ReplaceFile(errorPath);
					throw;
				}
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(fileLock);
			}
		}

		[DebuggerNonUserCode]
		private FileStream GetLoadStream()
		{
			return new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.Read);
		}

		public void Save(TItem item)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(fileLock, ref lockTaken); // Lock file.

				// Writing to "<Path>.tmp" first keeps the previous file intact if serialization
				// throws.
				string tempPath = Path + ".tmp";
				try
				{
					using (var stream = new FileStream(tempPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
					{
						XmlWriterSettings settings = new XmlWriterSettings { Indent = true };
						using (var xmlWriter = useBinary ? XmlDictionaryWriter.CreateBinaryWriter(stream) : XmlWriter.Create(stream, settings))
						{
							serializer.WriteObject(xmlWriter, item);
						}
					}
					tempPath.ReplaceFile(Path);
				}
				finally
				{
					// Runs even after a successful swap; File.Delete does not throw for a file
					// that is no longer there.
					File.Delete(tempPath); // Clean up temp file.
				}
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(fileLock);
			}
		}

		public void Delete()
		{
			if (!InternalDelete())
				throw new ItemNotFoundException();
		}

		public bool TryDelete()
		{
			return InternalDelete();
		}

		private bool InternalDelete()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(fileLock, ref lockTaken); // Lock file.

				// A missing file yields false, which Delete turns into ItemNotFoundException. No
				// retry is made here.
				if (!File.Exists(Path))
					return false;
				File.Delete(Path);
				return true;
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(fileLock);
			}
		}

		public bool Exists()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(fileLock, ref lockTaken); // Lock file.

				return File.Exists(Path);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(fileLock);
			}
		}
	}
}
