using System;
using System.Collections.Generic;
using System.Threading;

namespace Fax.Localization
{
	/// <summary>
	/// Stores localization data using XML.
	/// </summary>
	public class XmlLocalizationDataStore : ILocalizationDataStore
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlLocalizationDataStore"/> class.
		/// </summary>
		public XmlLocalizationDataStore()
			: this(default(string), default(Type))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlLocalizationDataStore"/> class.
		/// </summary>
		/// <param name="dataFolder">The data folder.</param>
		/// <param name="storageProviderType">The storage provider type.</param>
		public XmlLocalizationDataStore(string dataFolder, Type storageProviderType)
		{
			// The chunker is built from the given folder and provider type; the parameterless
			// constructor passes null for both.
			chunker = new XmlChunker(dataFolder, storageProviderType);
			// Cache of loaded chunks keyed by pool concatenated with language, for example
			// "Errors" + "en-US" gives "Errorsen-US".
			Chunks = new Dictionary<string, XmlLocalizationChunk>();
			// Recursion is required because Remove and Clear hold the write lock while calling
			// GetChunk, which takes the read and write locks again.
			ChunksLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
		}

		#endregion

		#region ILocalizationDataStore Members

		/// <summary>
		/// Gets localization data.
		/// </summary>
		/// <param name="pool">The pool.</param>
		/// <param name="key">The key.</param>
		/// <param name="languages">The languages.</param>
		/// <returns>The localization data if found; otherwise <c>null</c>.</returns>
		public ILocalizationData Get(string pool, string key, IEnumerable<string> languages)
		{
			ILocalizationData data = null;

			// Languages are tried in order, so the first language that holds the key wins and
			// later ones act only as fallbacks.
			foreach (string language in languages)
			{
				// Loading is enabled, so every language tried is read from storage and stays
				// cached even when the key is not found.
				XmlLocalizationChunk chunk = GetChunk(pool, language, true);
				XmlLocalizationElement element;

				ChunksLock.EnterReadLock();
				try
				{
					element = FindElement(chunk, key);
				}
				finally
				{
					ChunksLock.ExitReadLock();
				}

				if (element != null)
				{
					data = new LocalizationData(pool, key, language, element.Value);
					break;
				}
			}

			if (data == null)
			{
				// Runs only when no language in the chain held the key, so a derived store can log
				// or record misses.
				OnGetMissing(pool, key, languages);
			}

			return data;
		}

		/// <summary>
		/// Gets the collection of all available localization data.
		/// </summary>
		/// <param name="pools">The pools to match.</param>
		/// <param name="languages">The languages to match.</param>
		public IList<ILocalizationData> GetAll(IEnumerable<string> pools, IEnumerable<string> languages)
		{
			List<ILocalizationData> collection = new List<ILocalizationData>();

			foreach (string poolItem in pools)
			{
				foreach (string languageItem in languages)
				{
					// A single pool and language pair may match several stored chunks, and each
					// one is loaded and listed.
					foreach (XmlLocalizationChunkDescriptor descriptor in chunker.Find(poolItem, languageItem))
					{
						XmlLocalizationChunk chunk = GetChunk(descriptor.Pool, descriptor.Language, true);

						ChunksLock.EnterReadLock();
						try
						{
							foreach (XmlLocalizationElement element in chunk.Elements)
							{
								// Items come out in pool, language, chunk and element order; nothing
								// removes duplicates across chunks.
								collection.Add(new LocalizationData(descriptor.Pool, element.Key, descriptor.Language, element.Value));
							}
						}
						finally
						{
							ChunksLock.ExitReadLock();
						}
					}
				}
			}

			return collection;
		}

		/// <summary>
		/// Called when get missing.
		/// </summary>
		/// <param name="pool">The pool in which the entry was sought.</param>
		/// <param name="key">The missing key.</param>
		/// <param name="languageChain">The language used for searching. The first item item was most preferred and all items after were fallbacks.</param>
		protected virtual void OnGetMissing(string pool, string key, IEnumerable<string> languageChain)
		{
		}

		/// <summary>
		/// Sets localization data.
		/// </summary>
		/// <param name="pool">The pool.</param>
		/// <param name="key">The key.</param>
		/// <param name="language">The language.</param>
		/// <param name="value">The value.</param>
		public void Put(string pool, string key, string language, string value)
		{
			LocalizationData data = new LocalizationData(pool, key, language, value);
			Put(data);
		}

		/// <summary>
		/// Sets localization data.
		/// </summary>
		/// <param name="data">The data.</param>
		public void Put(ILocalizationData data)
		{
			ChunksLock.EnterWriteLock();
			try
			{
				XmlLocalizationChunk chunk = GetChunk(data.Pool, data.Language, true);
				// Keys match ignoring case, so a Put with a different case overwrites the stored entry
				// and keeps its original key spelling.
				XmlLocalizationElement element = FindElement(chunk, data.Key);

				if (element != null)
				{
					element.Value = data.Value;
				}
				else
				{
					chunk.Elements.Add(new XmlLocalizationElement { Key = data.Key, Value = data.Value });
				}

				// Only the cached chunk changes here; nothing reaches storage until CommitChanges
				// runs.
				chunk.Modified = true;
			}
			finally
			{
				ChunksLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Sets all of the specified localization data.
		/// </summary>
		/// <param name="collection">The collection.</param>
		public void Put(IEnumerable<ILocalizationData> collection)
		{
			foreach (ILocalizationData data in collection)
			{
				Put(data);
			}
		}

		/// <summary>
		/// Removes specific localization data.
		/// </summary>
		/// <param name="pool">The pool.</param>
		/// <param name="key">The key.</param>
		public void Remove(string pool, string key)
		{
			ChunksLock.EnterWriteLock();
			try
			{
				// Every stored chunk of this pool is loaded into the cache first, so the removal
				// below also reaches chunks that were never read before.
				foreach (XmlLocalizationChunkDescriptor descriptor in chunker.Find(pool))
				{
					XmlLocalizationChunk chunk = GetChunk(descriptor.Pool, descriptor.Language, true);
				}

				foreach (XmlLocalizationChunk chunk in Chunks.Values)
				{
					// Only cached chunks of the matching pool, ignoring case, are touched; the key
					// is removed from every language.
					if (String.Compare(chunk.Descriptor.Pool, pool, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						XmlLocalizationElement element = FindElement(chunk, key);

						if (element != null)
						{
							chunk.Elements.Remove(element);
							chunk.Modified = true;
						}
					}
				}
			}
			finally
			{
				ChunksLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Removed all of the data.
		/// </summary>
		public void Clear()
		{
			ChunksLock.EnterWriteLock();
			try
			{
				// Loads every stored chunk so each can be emptied below and then deleted from
				// storage on commit.
				foreach (XmlLocalizationChunkDescriptor descriptor in chunker.Find())
				{
					XmlLocalizationChunk chunk = GetChunk(descriptor.Pool, descriptor.Language, true);
				}

				foreach (XmlLocalizationChunk chunk in Chunks.Values)
				{
					chunk.Elements.Clear();
					chunk.Modified = true;
				}
			}
			finally
			{
				ChunksLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Commits any changes to the back-end storage.
		/// </summary>
		public void CommitChanges()
		{
			ChunksLock.EnterWriteLock();
			try
			{
				foreach (XmlLocalizationChunk chunk in Chunks.Values)
				{
					if (chunk.Modified)
					{
						// A modified chunk that has become empty is deleted from storage instead
						// of being saved as an empty file.
						if (chunk.Elements.Count > 0)
						{
							chunker.Save(chunk);
						}
						else
						{
							chunker.DeleteChunk(chunk);
						}
					}
				}

				// The cache is emptied after the commit, so later reads load fresh data from
				// storage.
				Chunks.Clear();
			}
			finally
			{
				ChunksLock.ExitWriteLock();
			}
		}

		#endregion

		#region Utility Methods

		/// <summary>
		/// Finds an element within a chunk
		/// </summary>
		/// <param name="chunk">The chunk.</param>
		/// <param name="key">The key.</param>
		/// <returns>The element if found; otherwise <c>null</c>.</returns>
		private static XmlLocalizationElement FindElement(XmlLocalizationChunk chunk, string key)
		{
			XmlLocalizationElement foundElement = null;

			foreach (XmlLocalizationElement element in chunk.Elements)
			{
				// Keys compare with invariant culture ignoring case, and the first match in list
				// order is returned.
				if (String.Compare(element.Key, key, StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					foundElement = element;
					break;
				}
			}

			return foundElement;
		}

		/// <summary>
		/// Gets the chunk.
		/// </summary>
		/// <param name="pool">The pool.</param>
		/// <param name="language">The language.</param>
		/// <param name="enableLoading">if set to <c>true</c> loading of new chunk data is enabled.</param>
		/// <returns>The cached or loaded chunk; an empty chunk if it is not cached and loading is disabled.</returns>
		private XmlLocalizationChunk GetChunk(string pool, string language, bool enableLoading)
		{
			// The pool and language are joined with no delimiter, so "ab" + "c" and "a" + "bc"
			// share one cache entry.
			string key = pool + language;

			// Lock the chunk collection for the lookup.
			ChunksLock.EnterReadLock();
			XmlLocalizationChunk chunk;

			try
			{
				// Try to find the cached chunk.
				if (Chunks.TryGetValue(key, out chunk))
				{
					return chunk;
				}
			}
			finally
			{
				ChunksLock.ExitReadLock();
			}

			if (!enableLoading)
			{
				// An uncached chunk is returned empty and is never stored, so changes made to it
				// are lost.
				return this.chunker.CreateEmpty(pool, language);
			}

			// Acquire the write lock to load and cache the chunk.
			ChunksLock.EnterWriteLock();
			try
			{
				// Try to find the cached chunk again before attempting to load it.
				if (Chunks.TryGetValue(key, out chunk))
				{
					return chunk;
				}

				// Chunk was not found so load it.
				chunk = chunker.Load(pool, language);

				// Cache it for later use.
				Chunks[key] = chunk;

				return chunk;
			}
			finally
			{
				ChunksLock.ExitWriteLock();
			}
		}

		#endregion

		#region Fields

		private readonly XmlChunker chunker;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the chunks.
		/// </summary>
		/// <value>The chunks.</value>
		private Dictionary<string, XmlLocalizationChunk> Chunks { get; set; }

		/// <summary>
		/// Gets the chunks lock.
		/// </summary>
		/// <value>The chunks lock.</value>
		private ReaderWriterLockSlim ChunksLock { get; set; }

		#endregion
	}
}
