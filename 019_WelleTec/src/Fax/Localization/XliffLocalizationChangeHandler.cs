using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Fax.Applications;
using Fax.Configuration;
using Fax.Localization.Xliff;
using Fax.Storage;

namespace Fax.Localization
{
	/// <summary>
	/// Listens for and handles changed data information.
	/// </summary>
	/// <remarks>
	/// Stores change data in XLIFF format.
	/// </remarks>
	public class XliffLocalizationChangeHandler
	{
		private string dataFolder;

		/// <summary>
		/// Create a new <see cref="XliffLocalizationChangeHandler" /> instance.
		/// </summary>
		/// <remarks>
		/// Use the default data folder.
		/// </remarks>
		public XliffLocalizationChangeHandler()
		{
		}

		/// <summary>
		/// Create a new <see cref="XliffLocalizationChangeHandler" /> instance.
		/// </summary>
		/// <param name="dataFolder">
		/// Data folder where the localization data is stored.
		/// The registered languages should exist as subfolders to this folder.
		/// </param>
		public XliffLocalizationChangeHandler(string dataFolder)
		{
			this.dataFolder = dataFolder;
		}

		/// <summary>
		/// Add an localization data change request.
		/// </summary>
		public void RequestChanges(string uniqueId, Version build, IEnumerable<ILocalizationData> additions, IEnumerable<ILocalizationData> updates)
		{
			// ensure only a single thread can write to the output file at any point in time
			fileLock.EnterWriteLock();
			// The lock is per instance, so two handler instances writing the same file are not
			// serialized against each other.
			try
			{
				// determine output file
				string outputFile = GetOutputFile(uniqueId);

				// load existing file
				var storageProvider = new XmlStorageProvider { Uri = outputFile, };
				// A missing or unloadable file starts a fresh document, so the first request for
				// an id creates the file.
				var doc = storageProvider.CanLoad ? storageProvider.Load<XliffDocument>() : new XliffDocument();
				
				// The build number is overwritten on every request, so the file header reflects
				// only the latest caller's build.
				var version = build.ToString();
				doc.File.BuildNumber = version;
				doc.File.Tool = GetType().Name;
				// Source and target are both the invariant culture, whose name is empty, because
				// this file records requested source text rather than translations.
				doc.File.SourceLanguage = CultureInfo.InvariantCulture.Name;
				doc.File.TargetLanguage = CultureInfo.InvariantCulture.Name;
				doc.File.DataType = "csharp";
				doc.File.Original = "";

				// process additions and updates
				foreach (var item in additions)
				{
					SetUnit(doc, item, version);
				}

				// Additions and updates go through the same upsert, so an item listed as an
				// addition that already exists is updated in place.
				foreach (var item in updates)
				{
					SetUnit(doc, item, version);
				}

				// update file
				storageProvider.Save(doc);
			}
			finally
			{
				fileLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Upserts one unit keyed by pool and key; the newest value and the build that requested it
		/// replace earlier ones.
		/// </summary>
		private static void SetUnit(XliffDocument doc, ILocalizationData item, string version)
		{
			// does it exist?
			var unit = XliffHelper.FindTranslationUnit(doc, item.Pool, item.Key);
			if (unit != null)
			{
				// update
				unit.ToolSpecific = version;
				unit.Source.Text = item.Value;
			}
			else
			{
				// add
				unit = new XliffTranslationUnitElement(XliffHelper.CreateTranslationUnitId(item.Pool, item.Key));
				unit.ToolSpecific = version;
				unit.Source.Text = item.Value;
				doc.File.Body.TranslationUnits.Add(unit);
			}
		}

		/// <summary>
		/// Get the data folder.
		/// </summary>
		/// <remarks>
		/// The default data folder is the product data folder (or the current working directory of the process) plus the <see cref="FolderName" />.
		/// </remarks>
		public string DataFolder
		{
			// Resolved lazily and cached, so the product data folder is looked up only on first
			// use; setting null brings back the default lookup.
			get
			{
				if (dataFolder == null)
				{
					dataFolder = GetDataFolder();
				}

				return dataFolder;
			}
			set { dataFolder = value; }
		}

		/// <summary>
		/// Determine the full output path to use.
		/// </summary>
		public virtual string GetOutputFile(string uniqueId)
		{
			// Example: id "abc" gives "ChangeRequests_abc.xlf" inside DataFolder.
			string fileName = FileNamePrefix + '_' + uniqueId + FileNameExtension;
			return Path.Combine(DataFolder, fileName);
		}

		/// <summary>
		/// Determine the data file default path to use.
		/// </summary>
		protected virtual string GetDataFolder()
		{
			// Falls back to the current working directory when no product data folder is known.
			string installFolder = ApplicationServices.Get<IProductInfoProvider>().TryGetDataFolder() ?? Directory.GetCurrentDirectory();
			return Path.Combine(installFolder, FolderName);
		}

		/// <summary>
		/// Name of the folder where language files are stored.
		/// </summary>
		public const string FolderName = "LanguageUpdates";

		/// <summary>
		/// All localization data file names begin with this prefix.
		/// </summary>
		public const string FileNamePrefix = "ChangeRequests";

		/// <summary>
		/// All localization data file names end with this extension.
		/// </summary>
		public const string FileNameExtension = ".xlf";

		/// <summary>
		/// File lock serializing writes made through this instance.
		/// </summary>
		private readonly ReaderWriterLockSlim fileLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
	}
}
