/*
 * Media for user actions, serialized by member name; Email is the zero default.
 */
using System.Runtime.Serialization;

namespace Fax.WebApi.Connector
{
    [DataContract(Namespace = "")]
    public enum UserActionMedia
    {
        [EnumMember]
        Email,
        [EnumMember]
        Print,
        [EnumMember]
        File,
        [EnumMember]
        Fax
    }
}
