/*
 * Records requested additions and updates of localized strings in an XLIFF file, one file per
 * unique id, under a data folder. RequestChanges holds a write lock for the whole call. It loads
 * the existing file or starts a new document, then stamps the file header with the build and the
 * invariant culture. It then upserts every item through SetUnit, matching on pool and key, and
 * saves. The folder is resolved lazily on first use, from the product data folder or else the
 * current directory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Fax.Applications;
using Fax.Configuration;
using Fax.Localization.Xliff;

namespace Fax.Localization
{
    public class XliffLocalizationChangeHandler
    {
        public const string FolderName = "LanguageUpdates";
        public const string FileNamePrefix = "ChangeRequests";
        public const string FileNameExtension = ".xlf";

        private string dataFolder;
        /// <summary>
        /// The lock is per instance, so it serializes RequestChanges only between callers that
        /// share this handler. Recursion is allowed, so a nested call on the same thread does not
        /// deadlock.
        /// </summary>
        private readonly ReaderWriterLockSlim fileLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        public XliffLocalizationChangeHandler()
        {
        }

        public XliffLocalizationChangeHandler(string dataFolder)
        {
            this.dataFolder = dataFolder;
        }

        public void RequestChanges(string uniqueId, Version build, IEnumerable<ILocalizationData> additions, IEnumerable<ILocalizationData> updates)
        {
            fileLock.EnterWriteLock();
            try
            {                
                // Example: uniqueId "abc" gives "ChangeRequests_abc.xlf" inside DataFolder.
                string outputFile = GetOutputFile(uniqueId);

                var storageProvider = new Storage.XmlStorageProvider();
                storageProvider.Uri = outputFile;

                // When the file can be loaded, earlier requests stay in it. New units are merged
                // in, not replaced wholesale.
                XliffDocument doc = storageProvider.CanLoad ? storageProvider.Load<XliffDocument>() : new XliffDocument();
                
                string buildVersion = build.ToString();
                
                doc.File.BuildNumber = buildVersion;
                doc.File.Tool = GetType().Name;
                // Source and target language are both the invariant culture's name, so the file
                // carries no specific language pair.
                doc.File.SourceLanguage = CultureInfo.InvariantCulture.Name;
                doc.File.TargetLanguage = CultureInfo.InvariantCulture.Name;
                doc.File.DataType = "csharp";
                doc.File.Original = "";

                foreach (ILocalizationData item in additions)
                {
                    SetUnit(doc, item, buildVersion);
                }

                // Updates run after additions, so if both carry the same pool and key, the
                // update's value and version are the ones saved.
                foreach (ILocalizationData item in updates)
                {
                    SetUnit(doc, item, buildVersion);
                }

                storageProvider.Save(doc);
            }
            finally
            {
                fileLock.ExitWriteLock();
            }
        }

        private static void SetUnit(XliffDocument doc, ILocalizationData item, string version)
        {
            // An existing unit for this pool and key is overwritten in place. Otherwise a unit
            // with an id built from pool and key is appended. This means a key appears at most
            // once per document when this method adds it.
            XliffTranslationUnitElement unit = XliffHelper.FindTranslationUnit(doc, item.Pool, item.Key);

            if (unit != null)
            {
                // ToolSpecific holds the build version of the latest request that touched this
                // unit.
                unit.ToolSpecific = version;
                unit.Source.Text = item.Value;
            }
            else
            {
                unit = new XliffTranslationUnitElement(XliffHelper.CreateTranslationUnitId(item.Pool, item.Key));
                unit.ToolSpecific = version;
                unit.Source.Text = item.Value;
                doc.File.Body.TranslationUnits.Add(unit);
            }
        }
                        
        /// <summary>
        /// Virtual, so a subclass can change the file naming. RequestChanges uses whatever path
        /// this returns.
        /// </summary>
        public virtual string GetOutputFile(string uniqueId)
        {
            string fileName = FileNamePrefix + '_' + uniqueId + FileNameExtension;
            return Path.Combine(DataFolder, fileName);
        }

        public string DataFolder
        {
            get
            {
                // Resolved only on first read and then cached. Setting DataFolder to null makes
                // the next read resolve it again.
                if (dataFolder == null)
                {
                    dataFolder = GetDataFolder();
                }

                return dataFolder;
            }
            set { dataFolder = value; }
        }

        protected virtual string GetDataFolder()
        {
            // The product data folder is preferred. Only when it is null is the current directory
            // used, and "LanguageUpdates" is appended in both cases.
            string baseFolder = ApplicationServices.Get<IProductInfoProvider>(null).TryGetDataFolder() ?? Directory.GetCurrentDirectory();
            return Path.Combine(baseFolder, FolderName);
        }
    }
}
