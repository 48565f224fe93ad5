using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Fax.Applications;
using Fax.Configuration;
using Fax.Diagnostics;
using Fax.Storage;
using Fax.Text;

namespace Fax.Localization
{
	/// <summary>
	/// Splits localization data into multiple XML files.
	/// </summary>
	/// <remarks>
	/// Data is split on a per-language per-pool basis.
	/// </remarks>
	public class XmlChunker
	{
		/// <summary>
		/// All localization data file names end with this extension.
		/// </summary>
		public const string FileNameExtension = ".xml";
		/// <summary>
		/// Character used to separate fields in the localization file name.
		/// </summary>
		public const char FileNamePartSeparator = '#';

		/// <summary>
		/// Name of base folder where localization  data files are stored.
		/// </summary>
		public const string FolderName = "Languages";

		/// <summary>
		/// Create a new <see cref="XmlChunker" /> instance.
		/// </summary>
		/// <param name="dataFolder">Root data folder.</param>
		/// <param name="storageProviderType">Type of storage provider to use when loading chunk data.</param>
		public XmlChunker(string dataFolder, Type storageProviderType)
		{
			// Null is allowed here; the default folder is then worked out on first use.
			SetDataFolder(dataFolder);
			this.storageProviderType = storageProviderType;
		}

		/// <summary>
		/// Get all available localization data file descriptors.
		/// </summary>
		public IEnumerable<XmlLocalizationChunkDescriptor> Find()
		{
			// Null pool and language search the root folder for every chunk file.
			return FindFiles(null, null);
		}

		/// <summary>
		/// Get all available localization data file descriptors for the specified pool.
		/// </summary>
		/// <param name="pool">
		/// Pool where files must belong to.
		/// May contain wildcards.
		/// </param>
		public IEnumerable<XmlLocalizationChunkDescriptor> Find(string pool)
		{
			return FindFiles(pool, null);
		}

		/// <summary>
		/// Get all available localization data files.
		/// </summary>
		/// <param name="pool">
		/// Pool where files must belong to.
		/// Wildcards not supported.
		/// </param>
		/// <param name="language">
		/// Language where files must belong to.
		/// Wildcards not supported.
		/// </param>
		public IEnumerable<XmlLocalizationChunkDescriptor> Find(string pool, string language)
		{
			return FindFiles(pool, language);
		}

		/// <summary>
		/// Get all localization data file descriptors matching the specified pool and language (collectively called 'chunks').
		/// </summary>
		private IEnumerable<XmlLocalizationChunkDescriptor> FindFiles(string poolSpec, string languageSpec)
		{
			// Throws ArgumentException when the language contains a wildcard, before any disk
			// access.
			var searchPattern = CreateSearchPattern(poolSpec, languageSpec);

			var chunks = new List<XmlLocalizationChunkDescriptor>();
			// With a language the search runs inside that language's subfolder; without one it
			// runs in the root folder and its language subfolders.
			var path = GetDataFolder(languageSpec);
			// A missing folder yields an empty list rather than an error.
			if (Directory.Exists(path))
			{
				// enum all matching files
				foreach (var fullPath in Directory.EnumerateFiles(path, searchPattern, languageSpec == null ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
				{
					// split file name into pool & language
					var shortFileName = Path.GetFileName(fullPath);
					string pool;
					string language;
					// Throws InvalidOperationException for a name that matched the pattern but
					// does not end exactly with ".xml", for instance on a case difference.
					SplitChunkFileName(shortFileName, out pool, out language);
					var chunk = new XmlLocalizationChunkDescriptor
					{
						FileName = shortFileName,
						Pool = pool,
						Language = language,
					};

					// add to output
					chunks.Add(chunk);
				}
			}

			// return all chunks
			return chunks;
		}

		/// <summary>
		/// Create an empty localization chunk for the specified pool + language.
		/// </summary>
		public XmlLocalizationChunk CreateEmpty(string pool, string language)
		{
			// The file name carries the mapped language code, while the descriptor keeps the
			// language as passed in.
			string fileName = MakeChunkFileName(pool, language);
			var descriptor = new XmlLocalizationChunkDescriptor
			{
				Pool = pool,
				Language = language,
				FileName = fileName,
			};

			var chunk = new XmlLocalizationChunk
			{
				Descriptor = descriptor,
				Elements = new XmlLocalizationElementCollection(),
			};

			return chunk;
		}

		/// <summary>
		/// Load a specific localization data chunk.
		/// </summary>
		public XmlLocalizationChunk Load(string pool, string language)
		{
			// create output to return
			var chunk = CreateEmpty(pool, language);

			// create storage provider to load data
			var storage = CreateStorageProvider();
			// The folder uses the language as given and the file name uses the mapped code, so
			// both must agree on disk for the file to be found.
			storage.Uri = GetFullPath(chunk.Descriptor.FileName, language);

			// load existing data
			if (OnShouldLoadChunkFile(storage, chunk))
			{
				try
				{
					// On failure the chunk keeps the empty collection from CreateEmpty, so callers
					// always get a usable chunk.
					chunk.Elements = storage.Load<XmlLocalizationElementCollection>();
					// Escapes are undone only after a successful load; an exception here is also
					// handled as a load error.
					TranslateFromStorageFormat(chunk.Elements);
				}
				catch (Exception error)
				{
					// Load errors are logged at verbose level and not rethrown.
					OnChunkFileLoadError(storage, chunk, error);
				}
			}
			else
			{
				OnChunkFileNotFound(storage, chunk);
			}

			// return chunk
			return chunk;
		}

		/// <summary>
		/// Determine if the specific chunk file should be loaded.
		/// </summary>
		/// <remarks>
		/// Default implementation uses the storage provider to see if a file can be loaded.
		/// </remarks>
		protected virtual bool OnShouldLoadChunkFile(XmlStorageProvider storage, XmlLocalizationChunk chunk)
		{
			return storage.CanLoad;
		}

		/// <summary>
		/// Handle an error loading a chunk file.
		/// </summary>
		protected virtual void OnChunkFileLoadError(XmlStorageProvider storage, XmlLocalizationChunk chunk, Exception error)
		{
			// The file path is wrapped around the original error so the log names the file that
			// failed.
			Exception wrappedError = new Exception(string.Format("Unable to load localization data file '{0}'.", storage.Uri), error);

			ApplicationServices.Get<Logger>().Localization.Warning(LogLevel.Verbose, ExceptionFormatter.FormatUser(wrappedError));
		}

		/// <summary>
		/// Handle a chunk file not being found during the load process.
		/// </summary>
		/// <remarks>
		/// Default implementation logs the issue.
		/// </remarks>
		protected virtual void OnChunkFileNotFound(XmlStorageProvider storage, XmlLocalizationChunk chunk)
		{
			ApplicationServices.Get<Logger>().Localization.Info(LogLevel.Verbose, string.Format("Localization data file '{0}' not found.", storage.Uri));
		}

		/// <summary>
		/// Save a specific chunk.
		/// </summary>
		public void Save(XmlLocalizationChunk chunk)
		{
			// translate to storage format
			var temp = new XmlLocalizationElementCollection();
			// Elements are copied so the in-memory chunk keeps real tabs and new lines while the
			// stored copy is escaped.
			foreach (var element in chunk.Elements)
			{
				var value = TranslateToStorageFormat(element.Value);
				temp.Add(new XmlLocalizationElement
				{
					Key = element.Key,
					Value = value
				});
			}
			// Sorting by key gives a stable file order, so unchanged data saves identically.
			temp.Sort((x, y) => string.Compare(x.Key, y.Key, StringComparison.InvariantCulture));

			// create storage provider to load data
			var storage = CreateStorageProvider();
			// The name is rebuilt from pool and language rather than taken from the descriptor, so
			// a chunk is written under its current pool and language.
			storage.Uri = GetFullPath(MakeChunkFileName(chunk.Descriptor.Pool, chunk.Descriptor.Language), chunk.Descriptor.Language);

			// save chunk
			try
			{
				storage.Save(temp);
				ApplicationServices.Get<Logger>().Localization.Info(LogLevel.Verbose, string.Format("Saved localization data file '{0}'.", storage.Uri));
			}
			catch (Exception error)
			{
				// Save errors are logged and rethrown, and the chunk stays modified.
				OnChunkFileSaveError(storage, chunk, error);
				throw;
			}

			// treat chunk as unmodified
			chunk.Modified = false;
		}

		/// <summary>
		/// Handle an error saving a chunk file.
		/// </summary>
		/// <remarks>
		/// Default implementation raises a user level warning.
		/// </remarks>
		protected virtual void OnChunkFileSaveError(XmlStorageProvider storage, XmlLocalizationChunk chunk, Exception error)
		{
			Exception wrappedError = new Exception(string.Format("Unable to save localization data file '{0}'.", storage.Uri), error);

			ApplicationServices.Get<Logger>().Localization.Warning(LogLevel.Normal, ExceptionFormatter.FormatUser(wrappedError));
		}

		/// <summary>
		/// Remove a chunk.
		/// </summary>
		public void DeleteChunk(XmlLocalizationChunk chunk)
		{
			// create storage provider to load data
			var storage = CreateStorageProvider();
			storage.Uri = GetFullPath(chunk.Descriptor.FileName, chunk.Descriptor.Language);

			// delete
			try
			{
				// Delete errors are reported through OnChunkFileDeleteError and not rethrown.
				storage.Delete(chunk.Elements);
				ApplicationServices.Get<Logger>().Localization.Info(LogLevel.Verbose, string.Format("Deleted localization data file '{0}'.", storage.Uri));
			}
			catch (Exception error)
			{
				OnChunkFileDeleteError(storage, chunk, error);
			}
		}

		/// <summary>
		/// Handle an error deleting a chunk file.
		/// </summary>
		/// <remarks>
		/// Default implementation raises a user level warning.
		/// </remarks>
		protected virtual void OnChunkFileDeleteError(XmlStorageProvider storage, XmlLocalizationChunk chunk, Exception error)
		{
			Exception wrappedError = new Exception(string.Format("Unable to delete localization data file '{0}'.", storage.Uri), error);

			ApplicationServices.Get<Logger>().Localization.Warning(LogLevel.Normal, ExceptionFormatter.FormatUser(wrappedError));
		}

		/// <summary>
		/// Create a storage provider, using the configured type.
		/// </summary>
		private XmlStorageProvider CreateStorageProvider()
		{
			// With no configured type the base XmlStorageProvider is used; any configured type
			// needs a public parameterless constructor and must derive from XmlStorageProvider or
			// the cast throws.
			var type = storageProviderType ?? typeof(XmlStorageProvider);
			return (XmlStorageProvider)Activator.CreateInstance(type);
		}

		/// <summary>
		/// One shared static buffer; MakeChunkFileName locks it, so calls from different threads
		/// do not corrupt each other's names.
		/// </summary>
		private static readonly StringBuilder NameBuilder = new StringBuilder();

		/// <summary>
		/// Determines the short file name of a localization data file for the pool + language combination.
		/// </summary>
		/// <remarks>
		/// Language is only added if present.
		/// </remarks>
		private static string MakeChunkFileName(string pool, string language)
		{
			lock (NameBuilder)
			{
			NameBuilder.Length = 0;
			NameBuilder.Append(pool);
			// Only an exact empty string drops the language part; a null language still appends
			// the separator and whatever Map returns.
			if (language != string.Empty)
			{
				NameBuilder.Append(FileNamePartSeparator);
				// Example: pool "Main" and a language mapped to "de" give "Main#de.xml".
				NameBuilder.Append(LocalizationHelper.Map(language));
			}
			NameBuilder.Append(FileNameExtension);
			return NameBuilder.ToString();
			}
		}

		/// <summary>
		/// Splits localization data file short name into its pool & language components.
		/// </summary>
		/// <remarks>
		/// Will set language to empty string if no language information is present in the file name.
		/// </remarks>
		/// <exception cref="InvalidOperationException">File name does not end with <see cref="FileNameExtension" />.</exception>
		private static void SplitChunkFileName(string fileName, out string pool, out string language)
		{
			// extract segments
			if (!fileName.EndsWith(FileNameExtension))
			{
				throw new InvalidOperationException(string.Format("Localization file name '{0}' does not end with '{1}'", fileName, FileNameExtension));
			}
			// The last dot ends the language part, so a pool name may itself contain dots.
			var extensionIndex = fileName.LastIndexOf('.');
			// The first '#' splits pool from language, so a pool name must never contain '#'.
			var languageIndex = fileName.IndexOf(FileNamePartSeparator);

			// extract each segment
			var poolEndIndex = (languageIndex != -1) ? languageIndex : extensionIndex;
			pool = fileName.Substring(0, poolEndIndex);
			// Example: "Main#de.xml" gives pool "Main" and language "de"; "Main.xml" gives pool
			// "Main" and an empty language.
			language = (languageIndex != -1) ? fileName.Substring(languageIndex + 1, extensionIndex - (languageIndex + 1)) : string.Empty;
		}

		private static string CreateSearchPattern(string pool, string language)
		{
			// Wildcards are rejected because the language also names the subfolder searched.
			if (language != null && language.Contains("*"))
			{
				throw new ArgumentException("Language cannot contains wildcards.");
			}

			// Examples: (null, null) gives "*.xml"; ("Main", null) gives "Main*.xml"; ("Main",
			// "de") gives "Main#de.xml".
			var searchPattern = pool ?? "*";
			if (!string.IsNullOrEmpty(language))
			{
				language = LocalizationHelper.Map(language);
				searchPattern += FileNamePartSeparator + language;
			}
			else if (!searchPattern.EndsWith("*"))
			{
				// A trailing '*' lets a pool without a language also match its language-tagged
				// files.
				searchPattern += "*";
			}
			searchPattern += FileNameExtension;

			return searchPattern;
		}

		/// <summary>
		/// Determine the full file path of the specified file+language combination.
		/// </summary>
		private string GetFullPath(string fileName, string languageSpec)
		{
			// The language is used as a subfolder name exactly as given, without mapping.
			return Path.Combine(GetDataFolder(languageSpec), fileName);
		}

		/// <summary>
		/// Set the base data folder.
		/// </summary>
		public void SetDataFolder(string value)
		{
			// Null resets to the default folder, which is computed again on next use.
			dataFolder = value;
		}

		/// <summary>
		/// Get the data folder for the specified language.
		/// </summary>
		/// <remarks>
		/// If <paramref name="language" /> is null then the root <see cref="GetDataFolder()" /> folder is return.
		/// Otherwise, the path to the specified language folder is returned.
		/// </remarks>
		public string GetDataFolder(string language)
		{
			if (dataFolder == null)
			{
				dataFolder = GetDataFolder();
			}

			if (language != null)
			{
				return Path.Combine(dataFolder, language);
			}
			return dataFolder;
		}

		/// <summary>
		/// Determine the data folder to use.
		/// </summary>
		protected virtual string GetDataFolder()
		{
			// Unlike the change handler, this default is based on the install folder, not the data
			// folder.
			var installFolder = ApplicationServices.Get<IProductInfoProvider>().TryGetInstallFolder() ?? Directory.GetCurrentDirectory();
			return Path.Combine(installFolder, FolderName);
		}

		/// <summary>
		/// Translate from XML storage format to internal format.
		/// </summary>
		/// <remarks>
		/// Translates all escaped characters into their actual representations, e.g. \t ==> [tab char].
		/// </remarks>
		private static void TranslateFromStorageFormat(IEnumerable<XmlLocalizationElement> elements)
		{
			foreach (var element in elements)
			{
				element.Value = TranslateFromStorageFormat(element.Value);
			}
		}

		/// <summary>
		/// Translate from XML storage format to internal format.
		/// </summary>
		/// <remarks>
		/// Translates all escaped characters into their actual representations, e.g. \t ==> [tab char].
		/// </remarks>
		private static string TranslateFromStorageFormat(string value)
		{
			// Only \n and \t are unescaped; a literal backslash followed by n in the source text
			// cannot be told apart and also becomes a new line.
			value = value.Replace(@"\n", "\n");
			value = value.Replace(@"\t", "\t");
			return value;
		}

		/// <summary>
		/// Translate from internal format to XML storage format.
		/// </summary>
		/// <remarks>
		/// Translates actual characters into equivalent escaped items, e.g. [tab char] ==> \t.
		/// </remarks>
		private static string TranslateToStorageFormat(string value)
		{
			// Only new line and tab are escaped; a carriage return is stored as it is.
			value = value.Replace("\n", @"\n");
			value = value.Replace("\t", @"\t");
			return value;
		}

		private string dataFolder;
		private readonly Type storageProviderType;
	}
}
