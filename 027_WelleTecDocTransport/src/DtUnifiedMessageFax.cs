using System;
using System.Linq;
using Fax.Storage;

namespace WelleTec.DocTransport
{
    /// <summary>
    /// Implements DtUnifiedMessageFax
    /// Stores additional attributes from u-m file.
    /// </summary>
    public class DtUnifiedMessageFax
    {
        /// <summary>
        /// The field names must match the element names in the record XML so XmlStorageProvider can
        /// fill them in.
        /// </summary>
        public string CSID;
        public string FaxNumber;
        /// <summary>
        /// The path of the fax image; the connector attaches or deletes it only when it lies inside
        /// the fax directory.
        /// </summary>
        public string FileName;
        public int PagesTransmitted;
        /// <summary>
        /// The connector expects at least three ';'-separated parts, with the address in the second
        /// and the context in the third.
        /// </summary>
        public string SIPReferralData;
        public string PartnerStatus;
    }

    /// <summary>
    /// Implements DtUnifiedMessageFaxStorageProvider
    /// Wrapper for implementing DtUnifiedMessageFax methods
    /// Update in case of another implementation.
    /// </summary>
    public static class DtUnifiedMessageFaxStorageProvider
    {
        /// <summary>
        /// Wrapper for calling implemented Xml Storage Provider
        /// methods from DtUnifiedMessageFax.cs
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static DtUnifiedMessageFax Load(string fileName)
        {
            // A missing or malformed file makes the load fail; the connector logs it and leaves the file.
            return Load(new XmlStorageProvider() { Uri = fileName });
        }

        /// <summary>
        /// Wrapper for calling XmlStorageProvider implemented methods
        /// from DtUnifiedMessageFax.cs
        /// </summary>
        /// <param name="storage"></param>
        /// <returns></returns>
        public static DtUnifiedMessageFax Load(StorageProvider storage)
        {
            // Goes through the base type, so any StorageProvider that can load this type works.
            return storage.Load<DtUnifiedMessageFax>();
        }

        /// <summary>
        /// Wrapper for calling XmlStorageProvider implemented methods
        /// from DtUnifiedMessageFax.cs
        /// </summary>
        /// <param name="data"></param>
        /// <param name="fileName"></param>
        public static void Save(DtUnifiedMessageFax data, string fileName)
        {
           

            // Writes to the given file through XmlStorageProvider.
            Save(data, new XmlStorageProvider() { Uri = fileName });
        }

        /// <summary>
        /// Wrapper for calling into Xml Storage provider
        /// implemented methods
        /// </summary>
        /// <param name="data"></param>
        /// <param name="storage"></param>
        public static void Save(DtUnifiedMessageFax data, IStorageProvider storage)
        {
            // Accepts any IStorageProvider, not only the XML one.
            storage.Save(data);
        }
    }
}
