/*
 * Data-contract result of a contacts export. It holds a summary, counts of contact and group
 * records, and the CSV bytes with their content type and suggested file name.
 */
using System.Runtime.Serialization;

namespace Fax.WebApi.Connector
{
    [DataContract]
    public class ContactsExporterResult
    {
        [DataMember]
        public string Summary { get; set; }

        [DataMember]
        public int Contacts { get; set; }

        [DataMember]
        public int Groups { get; set; }

        [DataMember]
        public byte[] Data { get; set; }

        [DataMember]
        public string DataContentType { get; set; }

        [DataMember]
        public string DataSuggestedFileName { get; set; }
    }
}
