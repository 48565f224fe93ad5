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
    /// Manages localization data that is stored in multiple files, aka
    /// chunks, using .NET XML serialization.
    /// </summary>
    public class XmlChunker
    {
        /// <summary>
        /// One builder is shared by every instance and every call, and MakeChunkFileName clears it
        /// before each use, under a lock on the builder.
        /// </summary>
        private static readonly StringBuilder NameBuilder = new StringBuilder();

        /// <summary>
        /// Gets the file name extension, typically '.xml', that is expected for
        /// all localization files.
        /// </summary>
        public const string FileNameExtension = ".xml";

        /// <summary>
        /// Gets or separates the pool and the language in a localization file
        /// name. For example, for localization file 'Text#Fre-CA.xml', the
        /// pool is 'Text' and the language is 'Fre-CA', while the separator
        /// is '#'.
        /// </summary>
        public const char FileNamePartSeparator = '#';

        /// <summary>
        /// Gets the folder name that, by default, is used to build the data
        /// folder.
        /// </summary>
        public const string FolderName = "Languages";

        private string dataFolder;
        private readonly Type storageProviderType;

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlChunker" />
        /// class with a data folder and, optionally, a storage
        /// provider.
        /// </summary>
        /// <param name="dataFolder">
        /// The folder where localization data files are located.
        /// </param>
        /// <param name="storageProviderType">
        /// A type of storage provider to use to load localization data from
        /// various files. The type must derive from
        /// <see cref="XmlStorageProvider" /> and define a parameterless
        /// constructor. Unless specified, the <see cref="XmlStorageProvider" />
        /// type is used.
        /// </param>
        public XmlChunker(string dataFolder, Type storageProviderType)
        {
            SetDataFolder(dataFolder);
            this.storageProviderType = storageProviderType;
        }

        /// <summary>
        /// Finds all localization files in the data folder, regardless of their
        /// language.
        /// </summary>
        /// <returns>
        /// A list of <see cref="XmlLocalizationChunkDescriptor" /> objects that
        /// describe all files found.
        /// </returns>
        public IEnumerable<XmlLocalizationChunkDescriptor> Find()
        {
            return FindFiles(null, null);
        }

        /// <summary>
        /// Finds all localization files in the data folder with a specified
        /// pool, regardless of their language.
        /// </summary>
        /// <param name="pool">The pool name filter.</param>
        /// <returns>
        /// A list of <see cref="XmlLocalizationChunkDescriptor" /> objects that
        /// describe all files found.
        /// </returns>
        public IEnumerable<XmlLocalizationChunkDescriptor> Find(string pool)
        {
            return FindFiles(pool, null);
        }

        /// <summary>
        /// Finds all localization files in the data folder with a specified
        /// pool and language.
        /// </summary>
        /// <param name="pool">The pool name filter.</param>
        /// <param name="language">The language filter.</param>
        /// <returns>
        /// A list of <see cref="XmlLocalizationChunkDescriptor" /> objects that
        /// describe all files found.
        /// </returns>
        public IEnumerable<XmlLocalizationChunkDescriptor> Find(string pool, string language)
        {
            return FindFiles(pool, language);
        }

        /// <summary>
        /// Provides a common implementation for finding localization files in
        /// the data folder with optional pool and language filters.
        /// </summary>
        /// <param name="poolSpec">The optional pool name filter.</param>
        /// <param name="languageSpec">The optional language filter.</param>
        /// <returns>
        /// A list of <see cref="XmlLocalizationChunkDescriptor" /> objects that
        /// describe all files found.
        /// </returns>
        private IEnumerable<XmlLocalizationChunkDescriptor> FindFiles(string poolSpec, string languageSpec)
        {
            // The pattern is built before the folder lookup, so a wildcard in the language throws
            // even when the folder does not exist.
            string searchPattern = CreateSearchPattern(poolSpec, languageSpec);

            var files = new List<XmlLocalizationChunkDescriptor>();
            // With a language, only that language's subfolder is searched. With a null language,
            // the root data folder and its language subfolders are searched.
            string dataFolder = GetDataFolder(languageSpec);

            if (Directory.Exists(dataFolder))
            {
                // Find all matching data file, if any...

                foreach (string file in Directory.EnumerateFiles(dataFolder, searchPattern, languageSpec == null ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
                {
                    string fileName = Path.GetFileName(file);

                    string pool;
                    string language;
                    // EnumerateFiles can match names such as "x.xmlold" for a "*.xml" pattern, and
                    // those throw here instead of being skipped.
                    SplitChunkFileName(fileName, out pool, out language);

                    var descriptor = new XmlLocalizationChunkDescriptor();
                    descriptor.FileName = fileName;
                    descriptor.Pool = pool;
                    descriptor.Language = language;

                    files.Add(descriptor);
                }
            }

            return files;
        }

        /// <summary>
        /// Create an empty localization chunk.
        /// </summary>
        /// <param name="pool">The pool name.</param>
        /// <param name="language">The language.</param>
        /// <returns>
        /// A <see cref="XmlLocalizationChunk" /> object.
        /// </returns>
        public XmlLocalizationChunk CreateEmpty(string pool, string language)
        {
            string fileName = MakeChunkFileName(pool, language);

            var descriptor = new XmlLocalizationChunkDescriptor();
            descriptor.Pool = pool;
            descriptor.Language = language;
            descriptor.FileName = fileName;

            var chunk = new XmlLocalizationChunk();
            chunk.Descriptor = descriptor;
            chunk.Elements = new XmlLocalizationElementCollection();

            return chunk;
        }

        /// <summary>
        /// Loads a localization chunk for a specified pool and language.
        /// </summary>
        /// <param name="pool">The pool name.</param>
        /// <param name="language">The language.</param>
        /// <returns>
        /// A <see cref="XmlLocalizationChunk" /> object.
        /// </returns>
        public XmlLocalizationChunk Load(string pool, string language)
        {
            // The result always starts as an empty chunk, so a missing or broken file still gives
            // a usable chunk with no elements.
            XmlLocalizationChunk chunk = CreateEmpty(pool, language);

            var storageProvider = CreateStorageProvider();
            storageProvider.Uri = GetFullPath(chunk.Descriptor.FileName, language);

            // Subclasses can override this check to skip files. A skipped file is reported as not
            // found.
            if (OnShouldLoadChunkFile(storageProvider, chunk))
            {
                try
                {
                    // Load data in storage format...
                    chunk.Elements = storageProvider.Load<XmlLocalizationElementCollection>();
                    // Storage escapes are turned back into real characters only after a successful
                    // load. On error the chunk keeps its empty elements.
                    TranslateFromStorageFormat(chunk.Elements);
                }
                catch (Exception error)
                {
                    // Load errors are logged as warnings and not rethrown, so callers cannot tell
                    // a broken file from an empty one.
                    OnChunkFileLoadError(storageProvider, chunk, error);
                }
            }
            else
            {
                OnChunkFileNotFound(storageProvider, chunk);
            }

            return chunk;
        }

        protected virtual bool OnShouldLoadChunkFile(XmlStorageProvider storage, XmlLocalizationChunk chunk)
        {
            return storage.CanLoad;
        }

        protected virtual void OnChunkFileLoadError(XmlStorageProvider storage, XmlLocalizationChunk chunk, Exception error)
        {
            var exception = new Exception(String.Format("Unable to load localization data file '{0}'.", storage.Uri), error);
            ApplicationServices.Get<Logger>(null).Localization.Warning(LogLevel.Verbose, ExceptionFormatter.FormatUser(exception));
        }

        protected virtual void OnChunkFileNotFound(XmlStorageProvider storage, XmlLocalizationChunk chunk)
        {
            ApplicationServices.Get<Logger>(null).Localization.Info(LogLevel.Verbose, String.Format("Localization data file '{0}' not found.", storage.Uri));
        }

        /// <summary>
        /// Saves localization data in chunk.
        /// </summary>
        /// <param name="chunk">
        /// The localization chunk describing the folder to store the
        /// localization file and the data to store in it.
        /// </param>
        public void Save(XmlLocalizationChunk chunk)
        {
            // A copy is written so the caller's elements keep their real newlines and tabs.
            var sorted = new XmlLocalizationElementCollection();

            foreach (XmlLocalizationElement e in chunk.Elements)
            {
                // Save data in storage format...
                string storageText = TranslateToStorageFormat(e.Value);
                sorted.Add(new XmlLocalizationElement { Key = e.Key, Value = storageText });
            }

            // Keys are sorted invariantly so repeated saves produce a stable file order.
            sorted.Sort((x, y) => String.Compare(x.Key, y.Key, StringComparison.InvariantCulture));

            // The file name is rebuilt from pool and language, not taken from Descriptor.FileName.
            string fileName = MakeChunkFileName(chunk.Descriptor.Pool, chunk.Descriptor.Language);
            var storageProvider = CreateStorageProvider();
            storageProvider.Uri = GetFullPath(fileName, chunk.Descriptor.Language);

            try
            {
                storageProvider.Save(sorted);
                ApplicationServices.Get<Logger>(null).Localization.Info(LogLevel.Verbose, String.Format("Saved localization data file '{0}'.", storageProvider.Uri));
            }
            catch (Exception error)
            {
                OnChunkFileSaveError(storageProvider, chunk, error);
                throw;
            }

            // Modified is cleared only after a successful save; a failed save is rethrown and leaves
            // the chunk modified.
            chunk.Modified = false;
        }

        protected virtual void OnChunkFileSaveError(XmlStorageProvider storage, XmlLocalizationChunk chunk, Exception error)
        {
            var exception = new Exception(String.Format("Unable to save localization data file '{0}'.", storage.Uri), error);
            ApplicationServices.Get<Logger>(null).Localization.Warning(LogLevel.Normal, ExceptionFormatter.FormatUser(exception));
        }

        /// <summary>
        /// Deletes the localization file of a chunk.
        /// </summary>
        /// <param name="chunk">The localization chunk.</param>
        public void DeleteChunk(XmlLocalizationChunk chunk)
        {
            var storageProvider = CreateStorageProvider();
            storageProvider.Uri = GetFullPath(chunk.Descriptor.FileName, chunk.Descriptor.Language);

            try
            {
                storageProvider.Delete(chunk.Elements);
                ApplicationServices.Get<Logger>(null).Localization.Info(LogLevel.Verbose, String.Format("Deleted localization data file '{0}'.", storageProvider.Uri));
            }
            catch (Exception error)
            {
                OnChunkFileDeleteError(storageProvider, chunk, error);
            }
        }

        protected virtual void OnChunkFileDeleteError(XmlStorageProvider storage, XmlLocalizationChunk chunk, Exception error)
        {
            var exception = new Exception(String.Format("Unable to delete localization data file '{0}'.", storage.Uri), error);
            ApplicationServices.Get<Logger>(null).Localization.Warning(LogLevel.Normal, ExceptionFormatter.FormatUser(exception));
        }

        /// <summary>
        /// Creates a storage provider based on storage provider type.
        /// </summary>
        /// <returns>
        /// A <see cref="XmlStorageProvider" /> object.
        /// </returns>
        private XmlStorageProvider CreateStorageProvider()
        {
            // A null type means the base XmlStorageProvider. Any type given must have a
            // parameterless constructor.
            Type type = storageProviderType ?? typeof(XmlStorageProvider);
            return (XmlStorageProvider)Activator.CreateInstance(type);
        }

        /// <summary>
        /// Creates a localization file name from a pool and a language. For
        /// exammple, given pool = 'Text' and language = 'Fre-CA', file name
        /// 'Text#Fra-CA.xml' is constructed.
        /// </summary>
        /// <param name="pool">The pool.</param>
        /// <param name="language">The language.</param>
        /// <returns>
        /// A file name.
        /// </returns>
        private static string MakeChunkFileName(string pool, string language)
        {
            lock (NameBuilder)
            {
            NameBuilder.Length = 0;
            NameBuilder.Append(pool);

            // Every localization file must have a localization, regardless
            // of whether the localization has any localized data in it or
            // whether it is found as current data or obsolete data. The only
            // file that does not contain a culture is the master file.

            if (language != "")
            {
                // Only the master file, with an empty language, has no separator. A null language
                // still gets the separator.
                NameBuilder.Append(FileNamePartSeparator);
                NameBuilder.Append(LocalizationHelper.Map(language));
            }

            NameBuilder.Append(FileNameExtension);

            return NameBuilder.ToString();
            }
        }

        /// <summary>
        /// Extracts the pool name and the language from a localization file
        /// name. For example, given file path
        /// 'C:\Foo\Bar\Text#Fra-CA.xml', SplitChunkFileName sets pool variable
        /// to 'Text' and language to 'Fra-CA'.
        /// </summary>
        /// <param name="fileName">The file name to split.</param>
        /// <param name="pool">An output parameter for the pool name.</param>
        /// <param name="language">An output parameter for the language.</param>
        private static void SplitChunkFileName(string fileName, out string pool, out string language)
        {
            // The check is case-sensitive and ordinal-culture, so "Text.XML" throws.
            if (!fileName.EndsWith(FileNameExtension))
            {
                throw new InvalidOperationException(String.Format("Localization file name '{0}' does not end with '{1}'", fileName, FileNameExtension));
            }

            // Example: for "Text#Fra-CA.xml", endsAt = 11 and startsAt = 4, so pool = "Text" and
            // the language length = 11 - 5 = 6, giving "Fra-CA". For "Text.xml", pool = "Text" and
            // language = "".
            int endsAt = fileName.LastIndexOf('.'); // position where '.xml' starts
            // The first '#' is used, so a pool name must not contain '#'.
            int startsAt = fileName.IndexOf(FileNamePartSeparator); // position where language starts
            int length = startsAt != -1 ? startsAt : endsAt;

            pool = fileName.Substring(0, length);

            if (startsAt != -1)
            {
                length = endsAt - (startsAt + 1); // length of language
                language = fileName.Substring(startsAt + 1, length);
            }
            else
            {
                language = "";
            }
        }

        /// <summary>
        /// Creates a file search pattern based on pool name and language. Both
        /// pool name and language are optional. If pool name is not specified,
        /// pool search pattern is '*'; if language is not specified, language
        /// search pattern is missing.
        /// </summary>
        /// <param name="pool">An optional pool name.</param>
        /// <param name="language">An optional language.</param>
        /// <returns>
        /// A file search pattern.
        /// </returns>
        private static string CreateSearchPattern(string pool, string language)
        {
            // A wildcard in the language would match other languages' files in the chosen folder.
            if (language != null && language.Contains("*"))
            {
                throw new ArgumentException("Language cannot contains wildcards.");
            }

            // Examples: no pool and no language gives "*.xml". Pool "Text" with no language gives
            // "Text*.xml". Pool "Text" with a language gives "Text#" plus the mapped language plus
            // ".xml".
            string searchPattern = pool ?? "*";

            if (!String.IsNullOrEmpty(language))
            {
                language = LocalizationHelper.Map(language);
                searchPattern = searchPattern + FileNamePartSeparator + language;
            }
            else
            {
                // The trailing '*' lets a bare pool also match files of the same pool that have a
                // language suffix.
                if (!searchPattern.EndsWith("*"))
                {
                    searchPattern += '*'; // add default wildcard
                }
            }

            searchPattern += FileNameExtension;

            return searchPattern;
        }

        /// <summary>
        /// Gets the full search path based on a file name and a language.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="languageSpec">The language.</param>
        /// <returns>
        /// A full path for the file.
        /// </returns>
        private string GetFullPath(string fileName, string languageSpec)
        {
            return Path.Combine(GetDataFolder(languageSpec), fileName);
        }

        /// <summary>
        /// Sets the data folder that contains all localization files.
        /// </summary>
        /// <param name="value">A data folder.</param>
        public void SetDataFolder(string value)
        {
            dataFolder = value;
        }

        public string GetDataFolder(string language)
        {
            if (dataFolder == null)
            {
                dataFolder = GetDataFolder();
            }

            // A non-null language selects a subfolder named after the language as given, not its
            // mapped form. The empty master language resolves to the root folder.
            return language == null ? dataFolder : Path.Combine(dataFolder, language);
        }

        protected virtual string GetDataFolder()
        {
            // Uses the install folder, unlike the change requests, which use the data folder.
            string baseFolder = ApplicationServices.Get<IProductInfoProvider>(null).TryGetInstallFolder() ?? Directory.GetCurrentDirectory();
            return Path.Combine(baseFolder, FolderName);
        }

        private static void TranslateFromStorageFormat(IEnumerable<XmlLocalizationElement> elements)
        {
            foreach (XmlLocalizationElement element in elements)
            {
                element.Value = TranslateFromStorageFormat(element.Value);
            }
        }

        private static string TranslateFromStorageFormat(string value)
        {
            // This reverses TranslateToStorageFormat. A literal backslash followed by n or t in
            // stored text also becomes a control character, so such text does not round-trip.
            value = value.Replace(@"\n", "\n"); // New line character
            value = value.Replace(@"\t", "\t"); // Tab character
            return value;
        }

        private static string TranslateToStorageFormat(string value)
        {
            value = value.Replace("\n", @"\n"); // New line character
            value = value.Replace("\t", @"\t"); // Tab character
            return value;
        }
    }
}
