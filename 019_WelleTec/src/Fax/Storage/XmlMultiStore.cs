/*
 * Keeps each item of a collection as its own XML file in one folder, named by the item's type name
 * and id, and caches the serialized text per path. Reads go from LoadIfExists to the cache or
 * LoadData. Writes go from Save to SaveData, which writes a temp file, checks that it
 * deserializes, swaps it in and refreshes the cache. Every file operation retries for as long as
 * I/O fails with SharingViolation or AccessDeniedViolation, so it can wait on another writer; any
 * other I/O error is wrapped and thrown. EnumeratePaths supplies the file list and a change marker
 * for incremental loads.
 */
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

namespace Fax.Storage
{
	public class XmlMultiStore<TItem, TId> : IMultiStore<TItem, TId>
		where TItem : class, IHasId<TId>
	{
		private const string Extension = ".xml";
		private const int SharingViolation = unchecked((int)0x80070020);
		private const int AccessDeniedViolation = unchecked((int)0x80004005);
		/// <summary>
		/// Pause between retries of a blocked file operation; the number of retries has no upper
		/// bound.
		/// </summary>
		private readonly TimeSpan attemptInterval = TimeSpan.FromMilliseconds(1);

		private readonly string folder;
		private readonly Cache<string, string> cache;
		private readonly ISerialize serializer;

		public XmlMultiStore(string folder, ISerialize serializer = null, CachePolicy cachePolicy = null, int? cacheCapacity = null)
		{
			if (folder == null)
				throw new ArgumentNullException("folder");

			this.folder = folder;
			Directory.CreateDirectory(folder);

			this.serializer = serializer ?? new MicrosoftDataContractSerializer(typeof(TItem));

			// Default cache: a ten-minute policy with room for 100 entries, keyed by path using
			// invariant-culture comparison.
			if (cachePolicy == null)
				cachePolicy = new CachePolicy(TimeSpan.FromMinutes(10), true, false);

			if (cacheCapacity == null)
				cacheCapacity = 100;

			cache = new Cache<string, string>(cachePolicy, cacheCapacity.Value, StringComparer.InvariantCulture, true);
		}

		public string Folder
		{
			get { return folder; }
		}

		public Cache<string, string> Cache
		{
			get { return cache; }
		}

		#region IReadOnlyMultiStore<TItem> Members

		/// <summary>
		/// Paths are listed when Enumerate is called, but each file is read and filtered only as
		/// the result is iterated. A file deleted in between loads as null and is skipped.
		/// </summary>
		public IEnumerable<TItem> Enumerate(Func<TItem, bool> predicate = null)
		{
			long temp = 0;
			return from path in EnumeratePaths(ref temp)
				   select LoadIfExists(path) into item
				   where item != null && (predicate == null || predicate(item))
				   select item;
		}

		public IEnumerable<TItem> Load(Func<TItem, bool> predicate = null)
		{
			long temp = 0;
			return Load(ref temp, predicate);
		}

		/// <summary>
		/// On entry, usn is a tick count and only files last written at or after it are read. On
		/// exit, it holds the time of this listing, so passing it to the next call returns just the
		/// changes since. A usn of 0 reads every item, and results are gathered into a list at
		/// once.
		/// </summary>
		public IEnumerable<TItem> Load(ref long usn, Func<TItem, bool> predicate = null)
		{
			List<TItem> items = new List<TItem>();
			foreach (string path in EnumeratePaths(ref usn))
			{
				TItem item = LoadIfExists(path);
				if (item == null)
					continue;
				if (predicate == null || predicate(item))
					items.Add(item);
			}
			return items;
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

		#endregion

		#region IMultiStoreWriter<TItem> Members

		public void Save(TItem item)
		{
			var data = serializer.Serialize(item);
			SaveData(GetPath(item.Id), data);
		}

		public void Save(IEnumerable<TItem> items)
		{
			foreach (TItem item in items)
				Save(item);
		}

		/// <summary>
		/// Each item is loaded to test the predicate. The count includes only files this call
		/// actually removed, so one deleted meanwhile by another caller is not counted.
		/// </summary>
		public int Delete(Func<TItem, bool> predicate = null)
		{
			long temp = 0;
			int count = 0;
			foreach (string path in EnumeratePaths(ref temp))
			{
				TItem item = LoadIfExists(path);
				if (item == null)
					continue;
				if (predicate == null || predicate(item))
					if (DeleteIfExists(path))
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

		#endregion

		/// <summary>
		/// The cache holds text rather than objects, so each call deserializes a fresh result from
		/// it.
		/// </summary>
		private TItem LoadIfExists(string path)
		{
			string data;

			// Load from cache if possible.
			if (!Cache.TryGetValue(path, out data))
			{
				// Load from disk.
				data = LoadData(path);
				if (data == null)
					return null;

				// Store in cache.
				Cache.AddOrReplace(path, data);
			}

			// Deserialize.
			return serializer.Deserialize<TItem>(data);
		}

		/// <summary>
		/// Returns null when the file or its folder is missing. Otherwise it loops until the read
		/// succeeds or fails with an error other than the two retried codes.
		/// </summary>
		private string LoadData(string path)
		{
			while (true)
			{
				try
				{
					using (FileStream fileStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
					using (StreamReader textReader = new StreamReader(fileStream))
						return textReader.ReadToEnd();
				}
				catch (FileNotFoundException)
				{
					return null;
				}
				catch (DirectoryNotFoundException)
				{
					return null;
				}
				catch (IOException x)
				{
					if (x.HResult != SharingViolation && x.HResult != AccessDeniedViolation)
						throw new Exception(new LocalizedString(GetType(), "CantLoad", "Unable to load \"{0}\" ({1:X8}).", path, x.HResult), x);
				}
				Thread.Sleep(attemptInterval);
			}
		}

		private void SaveData(string path, string data)
		{
			// The temp file sits next to the target, for example "Order42.xml.tmp".
			string tempPath = path + ".tmp";
			Action loadDataValidator = null;
			while (true)
			{
				try
				{
					// Write to temp.
					using (FileStream fileStream = File.Open(tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
					using (StreamWriter textWriter = new StreamWriter(fileStream))
						textWriter.Write(data);

					// Validate we can load what we saved.
					if (loadDataValidator == null)
					{
						loadDataValidator = () =>
						{
							var tempData = LoadData(tempPath);
							if (tempData != null)
								serializer.Deserialize<TItem>(tempData);
						};
					}
					// A failed check is thrown as a plain Exception, which the IOException catch
					// below does not retry. The finally block still removes the temp file.
					var exception = ErrorHelper.Try(loadDataValidator);
					if (exception != null)
						throw new Exception(new LocalizedString(GetType(), "CantLoadSavedData", "Unable to load \"{0}\" immediately following save.", tempPath), exception);

					// Copy to main.
					tempPath.ReplaceFile(path);

					// Store in cache
					cache.AddOrReplace(path, data);

					break;
				}
				catch (IOException x)
				{
					if (x.HResult != SharingViolation && x.HResult != AccessDeniedViolation)
						throw new Exception(new LocalizedString(GetType(), "CantSave", "Unable to save \"{0}\" ({1:X8}).", path, x.HResult), x);
					Thread.Sleep(attemptInterval);
				}
				finally
				{
					// Clean up temp file, unless another save currently holds it.
					try
					{
						// Runs after every attempt, successful or not. A sharing or access error
						// here means another save is using the same temp name, and it is ignored;
						// other I/O errors propagate.
						File.Delete(tempPath);
					}
					catch (IOException x)
					{
						if (x.HResult != SharingViolation && x.HResult != AccessDeniedViolation)
							throw;
					}
				}
			}
		}

		// Return true if the file existed and was removed.  Return false if the file didn't exist.
		private bool DeleteIfExists(string path)
		{
			while (true)
			{
				try
				{
					if (!File.Exists(path))
						return false;
					// The file is handed to ReplaceFile under a ".delete" name, and its cache
					// entry is dropped before the final File.Delete of that name.
					string deletePath = path + ".delete";
					path.ReplaceFile(deletePath);
					cache.Remove(path);
					File.Delete(deletePath);
					return true;
				}
				catch (IOException x)
				{
					if (x.HResult != SharingViolation && x.HResult != AccessDeniedViolation)
						throw new Exception(new LocalizedString(GetType(), "CantDelete", "Unable to delete \"{0}\" ({1:X8}).", path, x.HResult), x);
				}
				Thread.Sleep(attemptInterval);
			}
		}

		private string[] EnumeratePaths(ref long usn)
		{
			DateTime minTime, maxTime;
			minTime = new DateTime(usn);
			// usn is read as DateTime ticks. maxTime is taken once, before listing, and returned
			// as the next usn. A file written after maxTime is left out now and picked up by the
			// next call, whose inclusive lower bound is this maxTime.
			maxTime = DateTime.UtcNow;
			// GetFileName("*") yields a pattern such as "Order*.xml". It also matches the files of a
			// type such as "OrderLine", which are skipped because the rest of their name is no id of
			// this store. An id type that cannot be read from text skips nothing.
			TypeConverter idConverter = TypeDescriptor.GetConverter(typeof(TId));
			string[] paths = Directory.EnumerateFiles(folder, GetFileName("*")).Where(file =>
			{
				// Example: with TItem "Order" and TId int, "Order42.xml" leaves "42", which is
				// valid, while "OrderLine7.xml" leaves "Line7", which is not, so it is dropped.
				if (idConverter.CanConvertFrom(typeof(string)) && !idConverter.IsValid(Path.GetFileNameWithoutExtension(file).Substring(typeof(TItem).Name.Length)))
					return false;
				DateTime time = File.GetLastWriteTimeUtc(file);
				return time >= minTime && time <= maxTime;
			}).ToArray();
			usn = maxTime.Ticks;
			return paths;
		}

		/// <summary>
		/// Example: TItem "Order" with id 42 gives folder\Order42.xml. The id's ToString must
		/// therefore be usable inside a file name.
		/// </summary>
		private string GetPath(TId id)
		{
			string idText = id.ToString();
			return Path.Combine(folder, GetFileName(idText));
		}

		private static string GetFileName(string idText)
		{
			return typeof(TItem).Name + idText + Extension;
		}
	}
}
