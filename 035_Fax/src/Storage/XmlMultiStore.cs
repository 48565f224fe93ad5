namespace Fax.Storage
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.Linq;
	using System.Threading;
	using Fax.Collections;
	using Fax.Error;
	using Fax.IO;
	using Fax.Localization;

	/// <summary>
	/// Stores each item in its own XML file named after the item type plus its id, in one folder.
	/// The cache holds serialized text keyed by full path, so every load deserializes a fresh
	/// object.
	/// </summary>
	public class XmlMultiStore<TItem, TId> : IMultiStore<TItem, TId>, IReadOnlyMultiStore<TItem, TId> where TItem : class, IHasId<TId>
	{
		private const string Extension = ".xml";
		/// <summary>
		/// HRESULT for a sharing violation. This and the access-denied code are the only IO errors
		/// that are retried instead of thrown.
		/// </summary>
		private const int SharingViolation = unchecked((int)0x80070020); // The process cannot access the file because it is being used by another process.
		private const int AccessDeniedViolation = unchecked((int)0x80004005);
		private readonly string folder;
		private readonly Cache<string, string> cache;
		private readonly ISerialize serializer;
		private readonly TimeSpan attemptInterval = TimeSpan.FromMilliseconds(1.0);

		public XmlMultiStore(string folder, ISerialize serializer = null, CachePolicy cachePolicy = null, int? cacheCapacity = null)
		{
			if (folder == null)
				throw new ArgumentNullException("folder");
			this.folder = folder;
			Directory.CreateDirectory(folder);

			this.serializer = serializer ?? new MicrosoftDataContractSerializer(typeof(TItem));

			if (cachePolicy == null)
				cachePolicy = new CachePolicy(TimeSpan.FromMinutes(10.0), true, false);
			if (cacheCapacity == null)
				cacheCapacity = 100;
			// Push is set to true so that items loaded together are cached together, since every
			// multi-item load scans all files.
			cache = new Cache<string, string>(cachePolicy, cacheCapacity.Value, StringComparer.InvariantCulture, true); // Setting push to true, because we want to cache all items loaded at the same time. This is most likely to be the state when loading in a multi store, especially because all loads scan all files.
		}


		public string Folder { get { return folder; } }
		public Cache<string, string> Cache { get { return cache; } }


		public IEnumerable<TItem> Enumerate(Func<TItem, bool> predicate = null)
		{
			long usn = 0;
			// This is lazy: files are read one at a time as the caller iterates. Files deleted
			// after the scan yield null and are skipped.
			return EnumeratePaths(ref usn).Select(LoadIfExists).Where(item => item != null && (predicate == null || predicate(item)));
		}

		public IEnumerable<TItem> Load(Func<TItem, bool> predicate = null)
		{
			long usn = 0;
			return Load(ref usn, predicate);
		}

		/// <summary>
		/// usn is a UTC tick count. Only files last written between it and now are returned, and on
		/// return it is set to now, so passing it back returns only later changes. Zero means all
		/// files.
		/// </summary>
		public IEnumerable<TItem> Load(ref long usn, Func<TItem, bool> predicate = null)
		{
			var list = new List<TItem>();
			foreach (string path in EnumeratePaths(ref usn))
			{
				TItem item = LoadIfExists(path);
				if (item != null && (predicate == null || predicate(item)))
					list.Add(item);
			}
			return list;
		}

		public TItem Load(TId id)
		{
			TItem item = LoadIfExists(GetPath(id));
			if (item == null)
				throw new ItemNotFoundException();
			return item;
		}

		public TItem TryLoad(TId id)
		{
			return LoadIfExists(GetPath(id));
		}


		public void Save(TItem item)
		{
			string data = serializer.Serialize(item);
			SaveData(GetPath(item.Id), data);
		}

		public void Save(IEnumerable<TItem> items)
		{
			foreach (TItem item in items)
				Save(item);
		}

		public int Delete(Func<TItem, bool> predicate = null)
		{
			long usn = 0;
			var count = 0;
			foreach (string path in EnumeratePaths(ref usn))
			{
				TItem item = LoadIfExists(path);
				// Deletion counts only files that still exist when reached. An item that is
				// removed concurrently is not counted.
				if (item != null && (predicate == null || predicate(item)) && DeleteIfExists(path))
					count++;
			}
			return count;
		}

		public void Delete(TId id)
		{
			bool success = TryDelete(id);
			if (!success)
				throw new ItemNotFoundException();
		}

		public bool TryDelete(TId id)
		{
			string path = GetPath(id);
			return DeleteIfExists(path);
		}


		private TItem LoadIfExists(string path)
		{
			string data;
			// A cache hit skips the disk entirely, so external edits to a file stay unseen until
			// the cache entry expires or is replaced.
			if (!cache.TryGetValue(path, out data))
			{
				data = LoadData(path);
				// A missing file or folder gives null, so null is never cached.
				if (data == null)
					return default(TItem);

				cache.AddOrReplace(path, data);
			}
			return serializer.Deserialize<TItem>(data);
		}

		private string LoadData(string path)
		{
			// Locked files are retried every millisecond with no limit. A file that is held open
			// indefinitely blocks this call forever.
			while (true)
			{
				try
				{
					using (var stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
					using (var reader = new StreamReader(stream))
						return reader.ReadToEnd();
				}
				catch (FileNotFoundException)
				{
					return null;
				}
				catch (DirectoryNotFoundException)
				{
					return null;
				}
				catch (IOException ex)
				{
					if (ex.HResult != SharingViolation && ex.HResult != AccessDeniedViolation)
						throw new Exception(new LocalizedString(this.GetType(), "CantLoad", "Unable to load \"{0}\" ({1:X8}).", path, ex.HResult), ex);
					Thread.Sleep(attemptInterval);
				}
			}
		}

		private void SaveData(string path, string data)
		{
			// A fixed temp name per item means concurrent saves of the same id contend for one
			// file. The FileShare.None open makes the later writer wait and retry, so the last
			// save wins.
			string tempPath = path + ".tmp"; // Create just one temporary file at a time. Depending on the model of usage, this will make sure that later versions of data will always win. If this behavior isn't desired, it can be changed, for example by using a GUID for the temporary file, or by using the temporary to potentially do a merge.
			while (true)
			{
				try
				{
					try
					{
						using (var stream = File.Open(tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
						using (var writer = new StreamWriter(stream))
							writer.Write(data);

						// Reload the file so that we can verify that it can be replaced and that it will be usable by future usages. This also performs a sanity check that no IO error is delayed due to how buffering is implemented.
						{
							string tempData;
							Exception exception = ErrorHelper.Try(() =>
							{
								tempData = LoadData(tempPath);
								if (tempData != null)
									serializer.Deserialize<TItem>(tempData);
							});
							if (exception != null)
							{
								LocalizedResource<string> message = new LocalizedString(this.GetType(), "CantLoadSavedData", "Unable to load \"{0}\" immediately following save.", tempPath);
								throw new Exception(message, exception);
							}
						}

						FileExtensions.ReplaceFile(tempPath, path);
						// The cache is updated only after the replace succeeds, so it never holds
						// data that is not on disk.
						cache.AddOrReplace(path, data);

						break;
					}
					catch (IOException ex)
					{
						if (ex.HResult != SharingViolation && ex.HResult != AccessDeniedViolation)
							throw new Exception(new LocalizedString(this.GetType(), "CantSave", "Unable to save \"{0}\" ({1:X8}).", path, ex.HResult), ex);
						Thread.Sleep(attemptInterval);
					}
				}
				finally
				{
					// This runs on every pass, including retries, so a half-written temp file
					// never outlives an attempt unless another save currently holds it.
					try
					{
						File.Delete(tempPath);
					}
					catch (IOException ex)
					{
						if (ex.HResult != SharingViolation && ex.HResult != AccessDeniedViolation)
							throw;
					}
				}
			}
		}

		private bool DeleteIfExists(string path)
		{
			while (true)
			{
				try
				{
					if (!File.Exists(path))
						return false;

					// Renaming before deleting removes the live name in one step, so readers see
					// the file either whole or absent. The cache is cleared before the physical
					// delete.
					string deletePath = path + ".delete";
					FileExtensions.ReplaceFile(path, deletePath);
					cache.Remove(path);
					File.Delete(deletePath);
					return true;
				}
				catch (IOException ex)
				{
					if (ex.HResult != SharingViolation && ex.HResult != AccessDeniedViolation)
						throw new Exception(new LocalizedString(this.GetType(), "CantDelete", "Unable to delete \"{0}\" ({1:X8}).", path, ex.HResult), ex);
					Thread.Sleep(attemptInterval);
				}
			}
		}


		private string[] EnumeratePaths(ref long usn)
		{
			DateTime minTime = new DateTime(usn);
			DateTime maxTime = DateTime.UtcNow;

			// The pattern is the type name followed by "*" and ".xml". It also matches the files of
			// a type whose name starts with this type name, which are skipped because the rest of
			// their name is no id of this store. An id type that cannot be read from text skips
			// nothing.
			TypeConverter idConverter = TypeDescriptor.GetConverter(typeof(TId));
			var files = Directory.EnumerateFiles(this.folder, GetFileName("*")).Where(file =>
			{
				if (idConverter.CanConvertFrom(typeof(string)) && !idConverter.IsValid(Path.GetFileNameWithoutExtension(file).Substring(typeof(TItem).Name.Length)))
					return false;
				DateTime time = File.GetLastWriteTimeUtc(file);
				return time >= minTime && time <= maxTime;
			}).ToArray();
			usn = maxTime.Ticks;
			return files;
		}


		private string GetPath(TId id)
		{
			string idText = id.ToString();
			return Path.Combine(folder, GetFileName(idText));
		}

		private static string GetFileName(string idText)
		{
			// Example: TItem Job with id 42 gives "Job42.xml". The id text is not escaped, so it
			// must be valid in a file name.
			return typeof(TItem).Name + idText + Extension;
		}
	}
}
