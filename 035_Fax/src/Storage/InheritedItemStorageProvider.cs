using System.IO;
using System.Xml;
using Fax.Reflection;

namespace Fax.Storage
{
    /// <summary>
    /// Helper class for loading an item whose type is inherited from the concrete type.
    /// </summary>
    /// <typeparam name="TItem">The type of the item.</typeparam>
    public static class InheritedItemStorageProvider<TItem>
    {
        /// <summary>
        /// The types allowed for this class.
        /// </summary>
        private static readonly DerivedTypesCollection Types = new DerivedTypesCollection(typeof(TItem), IncludeDerived.Concrete | IncludeDerived.Base);

        /// <summary>
        /// Gets an XML storage provider.
        /// </summary>
        /// <returns>The storage provider.</returns>
        private static XmlStorageProvider GetProvider()
        {
            XmlStorageProvider storageProvider = new XmlStorageProvider();
            // Each call builds a new provider and gives it the type list computed once for this
            // TItem.
            storageProvider.ExtraTypes = Types.ToArray();
            return storageProvider;
        }

        /// <summary>
        /// Loads the entity from a file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>The loaded entity.</returns>
        public static TItem Load(string fileName)
        {
            XmlStorageProvider storageProvider = GetProvider();
            storageProvider.Uri = fileName;
            return Load(storageProvider);
        }

        /// <summary>
        /// Loads the entity from a reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns>The loaded entity.</returns>
        public static TItem Load(TextReader reader)
        {
            // Disposing the XmlReader leaves the caller's TextReader open, so the caller keeps
            // ownership of it.
            using (XmlReader xmlReader = XmlReader.Create(reader))
            {
                XmlStorageProvider storageProvider = GetProvider();
                storageProvider.Reader = xmlReader;
                return Load(storageProvider);
            }
        }

        /// <summary>
        /// Loads the entity from a storage provider.
        /// </summary>
        /// <param name="storage">The storage provider.</param>
        /// <returns>The loaded entity.</returns>
        private static TItem Load(StorageProvider storage)
        {
            // The wrapper is loaded, not TItem, matching what Save writes. XML without the wrapper
            // root does not load as TItem.
            var result = storage.Load<StorageWrapper>();
            return result.Data;
        }

        /// <summary>
        /// Saves an item to the specified file.
        /// </summary>
        /// <param name="data">The data of the item to save.</param>
        /// <param name="fileName">Name of the file.</param>
        public static void Save(TItem data, string fileName)
        {
            XmlStorageProvider storageProvider = GetProvider();
            storageProvider.Uri = fileName;
            Save(data, storageProvider);
        }

        /// <summary>
        /// Saves an item to the specified writer.
        /// </summary>
        /// <param name="data">The data of the item to save.</param>
        /// <param name="writer">The writer.</param>
        public static void Save(TItem data, TextWriter writer)
        {
            // Disposing the XmlWriter flushes it into the TextWriter but leaves that writer open
            // for the caller.
            using (XmlWriter xmlWriter = XmlWriter.Create(writer))
            {
                XmlStorageProvider storageProvider = GetProvider();
                storageProvider.Writer = xmlWriter;
                Save(data, storageProvider);
            }
        }

        /// <summary>
        /// Saves an item to the specified storage provider.
        /// </summary>
        /// <param name="data">The data of the item to save.</param>
        /// <param name="storage">The storage provider.</param>
        private static void Save(TItem data, IStorageProvider storage)
        {
            // Wrapping gives a fixed root type. The item, whatever its runtime type, is stored
            // under the Data property.
            storage.Save(new StorageWrapper { Data = data });
        }

        /// <summary>
        /// The storage wrapper class.
        /// </summary>
        public class StorageWrapper
        {
            /// <summary>
            /// Gets or sets the data of the storage wrapper.
            /// </summary>
            public TItem Data { get; set; }
        }
    }
}
