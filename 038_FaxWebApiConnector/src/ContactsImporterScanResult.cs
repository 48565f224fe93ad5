/*
 * Data-contract result of scanning an import file. It holds a summary, the mapping type, target
 * column descriptors, the source column count and rows as string arrays.
 */
using System.Runtime.Serialization;

namespace Fax.WebApi.Connector
{
    [DataContract]
    public class ContactsImporterScanResult
    {
        [DataMember]
        public string Summary { get; set; }

        [DataMember]
        public string MappingType { get; set; }

        [DataMember]
        public ItemDescriptor[] TargetColumns { get; set; }

        [DataMember]
        public int SourceColumnCount { get; set; }

        [DataMember]
        public string[][] Rows { get; set; }
    }
}
