/*
 * Keeps localization entries in per-pool, per-language chunks that an XmlChunker loads, saves and
 * deletes, caching loaded chunks in a dictionary keyed by pool plus language. Reads and writes
 * reach chunks through GetChunk, which loads a chunk on first use, and one reader-writer lock
 * guards the cache and the chunk elements. Writes only change cached chunks and flag them as
 * modified, so nothing reaches storage until CommitChanges saves or deletes the flagged chunks and
 * empties the cache. Keys are matched ignoring case with the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Fax.Localization {
    /// <summary>
    /// Provides a simple mechanism for saving and loading localization entries.
    /// </summary>
    public class XmlLocalizationDataStore : ILocalizationDataStore {

		private readonly XmlChunker chunker;

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlLocalizationDataStore"/> class.
        /// </summary>
        public XmlLocalizationDataStore() : this(null, null) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlLocalizationDataStore"/> class.
        /// </summary>
        /// <param name="dataFolder">The data folder where to store the chunks.</param>
        /// <param name="storageProviderType">Type of the storage provider.</param>
        public XmlLocalizationDataStore(string dataFolder, Type storageProviderType) {
            chunker = new XmlChunker(dataFolder, storageProviderType);
            Chunks = new Dictionary<string, XmlLocalizationChunk>();
            // Recursion is allowed because Put, Remove and Clear hold the write lock while GetChunk
            // may take the read or write lock again.
            ChunksLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        }

        #region ILocalizationDataReader Members

        /// <summary>
        /// Languages are tried in the order given, and the first language whose chunk holds the key
        /// wins: for languages [fr, en] with the key present only in en, the fr chunk is loaded and
        /// searched, then the en value is returned. If no language has the key, OnGetMissing runs
        /// and null is returned.
        /// </summary>
        public ILocalizationData Get(string pool, string key, IEnumerable<string> languages) {
            ILocalizationData ret = null;

            foreach (string lang in languages) {
                // GetChunk may need the write lock, which cannot be entered while this thread
                // holds the read lock, so the chunk is fetched before the read lock is taken.
                XmlLocalizationChunk chunk = GetChunk(pool, lang, true);
                XmlLocalizationElement element;
                ChunksLock.EnterReadLock();
                try {
                    element = FindElement(chunk, key);
                } finally {
                    ChunksLock.ExitReadLock();
                }
                if (element != null) {
                    ret = new LocalizationData(pool, key, lang, element.Value);
                    break;
                }
            }

            if (ret == null) {
                OnGetMissing(pool, key, languages);
            }

            return ret;
        }

        public IList<ILocalizationData> GetAll(IEnumerable<string> pools, IEnumerable<string> languages) {
            var ret = new List<ILocalizationData>();

            foreach (var pool in pools) {
                foreach (var lang in languages) {
                    // Every element of each chunk the chunker finds for this pool and language is
                    // returned, with no fallback between languages, so an empty pool or language
                    // list gives an empty result.
                    var descriptors = chunker.Find(pool, lang);
                    foreach (var descriptor in descriptors) {
                        var chunk = GetChunk(descriptor.Pool, descriptor.Language, true);
                        ChunksLock.EnterReadLock();
                        try {
                            foreach (var element in chunk.Elements) {
                                ret.Add(new LocalizationData(descriptor.Pool, element.Key, descriptor.Language, element.Value));
                            }
                        } finally {
                            ChunksLock.ExitReadLock();
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Hook that Get calls when no language in the chain holds the key; it does nothing here.
        /// </summary>
        protected virtual void OnGetMissing(string pool, string key, IEnumerable<string> languageChain) {
        }

        #endregion

        public void Put(string pool, string key, string language, string value) {
            var data = new LocalizationData(pool, key, language, value);
            Put(data);
        }

        #region ILocalizationDataWriter Members

        /// <summary>
        /// Adds the key, or overwrites its value, in the cached chunk for the entry's pool and
        /// language. The chunk is flagged as modified even when the value is unchanged, so
        /// CommitChanges writes it again.
        /// </summary>
        public void Put(ILocalizationData data) {
            ChunksLock.EnterWriteLock();
            try {
                var chunk = GetChunk(data.Pool, data.Language, true);
                var element = FindElement(chunk, data.Key);
                if (element != null) {
                    element.Value = data.Value;
                } else {
                    chunk.Elements.Add(new XmlLocalizationElement {Key = data.Key, Value = data.Value});
                }

                chunk.Modified = true;
            } finally {
                ChunksLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Each entry takes and releases the write lock on its own, so other threads may run
        /// between entries.
        /// </summary>
        public void Put(IEnumerable<ILocalizationData> collection) {
            foreach (var data in collection) {
                Put(data);
            }
        }

        public void Remove(string pool, string key) {
            ChunksLock.EnterWriteLock();
            try {
                // Every chunk of the pool is loaded into the cache first, so the removal below
                // reaches all of its languages and not only those already read; GetChunk is called
                // here only for that caching.
                var descriptors = chunker.Find(pool);
                foreach (var descriptor in descriptors) {
                    var chunk = GetChunk(descriptor.Pool, descriptor.Language, true);
                }

                foreach (var chunk in Chunks.Values) {
                    // Pool names are compared ignoring case, so cached chunks named Pool and pool
                    // are both affected.
                    if (string.Compare(chunk.Descriptor.Pool, pool, StringComparison.InvariantCultureIgnoreCase) == 0) {
                        var element = FindElement(chunk, key);
                        if (element != null) {
                            chunk.Elements.Remove(element);
                            chunk.Modified = true;
                        }
                    }
                }
            } finally {
                ChunksLock.ExitWriteLock();
            }
        }

        public void Clear() {
            ChunksLock.EnterWriteLock();
            try {
                // All stored chunks are loaded first so each one is emptied and flagged, which
                // makes CommitChanges delete it.
                var descriptors = chunker.Find();
                foreach (var descriptor in descriptors) {
                    var chunk = GetChunk(descriptor.Pool, descriptor.Language, true);
                }

                foreach (var chunk in Chunks.Values) {
                    chunk.Elements.Clear();
                    chunk.Modified = true;
                }
            } finally {
                ChunksLock.ExitWriteLock();
            }
        }

        public void CommitChanges() {
            ChunksLock.EnterWriteLock();
            try {
                foreach (var chunk in Chunks.Values) {
                	if (chunk.Modified) {
                		// A modified chunk left with no elements is deleted from storage instead
                		// of being saved empty.
                		if (chunk.Elements.Count > 0) {
                			chunker.Save(chunk);
                		} else {
							chunker.DeleteChunk(chunk);
                		}
                	}
                }

            	// The cache is emptied once every chunk is written, so later reads reload from storage;
            	// chunks not marked modified lose any in-memory change.
            	Chunks.Clear();
            } finally {
                ChunksLock.ExitWriteLock();
            }
        }

        #endregion

        /// <summary>
        /// Linear scan that returns the first element whose key matches ignoring case, or null if
        /// none does.
        /// </summary>
        private static XmlLocalizationElement FindElement(XmlLocalizationChunk chunk, string key) {
            XmlLocalizationElement element = null;
            foreach (var item in chunk.Elements) {
                if (string.Compare(item.Key, key, StringComparison.InvariantCultureIgnoreCase) == 0) {
                    element = item;
                    break;
                }
            }
            return element;
        }

        private XmlLocalizationChunk GetChunk(string pool, string language, bool enableLoading) {
            var chunkKey = pool + language;
            ChunksLock.EnterReadLock();
            try {
                XmlLocalizationChunk chunk;
                // Fast path: an already cached chunk is returned while holding only the read lock.
                if (Chunks.TryGetValue(chunkKey, out chunk)) {
                    return chunk;
                }
            } finally {
                ChunksLock.ExitReadLock();
            }

            // Without loading, a new empty chunk is returned and not cached, so changes made to it
            // are not kept.
            if (!enableLoading) {
                return chunker.CreateEmpty(pool, language);
            }

            ChunksLock.EnterWriteLock();
            try {
                XmlLocalizationChunk chunk;
                // Checked again under the write lock because another thread may have loaded the
                // same chunk after the read lock was released; without this the chunk would be
                // loaded twice and the cached entry replaced.
                if (Chunks.TryGetValue(chunkKey, out chunk)) {
                    return chunk;
                }

                chunk = chunker.Load(pool, language);
                Chunks[chunkKey] = chunk;
                return chunk;
            } finally {
                ChunksLock.ExitWriteLock();
            }
        }

        private Dictionary<string, XmlLocalizationChunk> Chunks {
            get; set;
        }

        private ReaderWriterLockSlim ChunksLock {
            get; set;
        }
    }
}
