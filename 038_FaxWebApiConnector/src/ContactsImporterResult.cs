/*
 * Data-contract result of a contacts import. It holds summary messages, counts of added contacts
 * and groups, bad and duplicate rows, and optional error data bytes with a content type and
 * suggested file name.
 */
using System.Runtime.Serialization;

namespace Fax.WebApi.Connector
{
    [DataContract]
    public class ContactsImporterResult
    {
        [DataMember]
        public string[] SummaryMessages { get; set; }

        [DataMember]
        public int ContactsAdded { get; set; }

        [DataMember]
        public int GroupsAdded { get; set; }

        [DataMember]
        public int BadRows { get; set; }

        [DataMember]
        public int Duplicates { get; set; }

        [DataMember]
        public byte[] ErrorData { get; set; }

        [DataMember]
        public string ErrorDataContentType { get; set; }
 
        [DataMember]
        public string ErrorDataSuggestedFileName { get; set; }
    }
}
