/*
 * Lists the kinds of item a tag can relate to, serialized by WCF as a data contract.
 */
using System.Runtime.Serialization;

namespace Grappler
{
    [DataContract]
    public enum TagType
    {
        [EnumMember]
        None = 0,

        [EnumMember]
        Document = 1,

        [EnumMember]
        Owner = 2,

        [EnumMember]
        Contact = 3,
    }
}
