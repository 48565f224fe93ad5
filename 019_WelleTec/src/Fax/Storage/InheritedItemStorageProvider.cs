/*
 * Saves and loads a TItem whose runtime type may be TItem or any concrete derived type. It wraps
 * the item in StorageWrapper and gives XmlStorageProvider those types as extra types. The type
 * list is built once per TItem, because each closed generic type has its own static field. The
 * file-name overloads set the provider's Uri, while the reader and writer overloads wrap the
 * caller's stream in an XmlReader or XmlWriter and dispose it afterwards.
 */
using System.IO;
using System.Xml;
using Fax.Reflection;

namespace Fax.Storage
{
    public static class InheritedItemStorageProvider<TItem>
    {
        private static readonly DerivedTypesCollection Types = new DerivedTypesCollection(typeof(TItem), IncludeDerived.Concrete | IncludeDerived.Base);

        /// <summary>
        /// The wrapper keeps the root type fixed, while Data, declared as TItem, can hold a derived
        /// instance that the serializer recognises through the extra types.
        /// </summary>
        public class StorageWrapper
        {
            public TItem Data { get; set; }
        }

        private static XmlStorageProvider GetProvider()
        {
            XmlStorageProvider provider = new XmlStorageProvider();
            provider.ExtraTypes = Types.ToArray();
            return provider;
        }

        public static TItem Load(string fileName)
        {
            XmlStorageProvider p = GetProvider();
            p.Uri = fileName;
            return Load(p);
        }

        public static TItem Load(TextReader reader)
        {
            using (XmlReader xmlReader = XmlReader.Create(reader))
            {
                XmlStorageProvider p = GetProvider();
                p.Reader = xmlReader;
                return Load(p);
            }
        }

        private static TItem Load(StorageProvider storage)
        {
            return storage.Load<StorageWrapper>().Data;
        }

        public static void Save(TItem data, string fileName)
        {
            XmlStorageProvider p = GetProvider();
            p.Uri = fileName;
            Save(data, p);
        }

        public static void Save(TItem data, TextWriter writer)
        {
            using (XmlWriter xmlWriter = XmlWriter.Create(writer))
            {
                XmlStorageProvider p = GetProvider();
                p.Writer = xmlWriter;
                Save(data, p);
            }
        }

        private static void Save(TItem data, IStorageProvider storage)
        {
            storage.Save(new StorageWrapper { Data = data});
        }
    }
}
