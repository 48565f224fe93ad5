/*
 * Conditions for user actions, serialized by member name, with Never as the zero default.
 */
using System.Runtime.Serialization;

namespace Fax.WebApi.Connector
{
    [DataContract(Namespace = "")]
    public enum UserActionCondition
    {
        [EnumMember]
        Never,
        [EnumMember]
        Always,
        [EnumMember]
        SuccessOnly,
        [EnumMember]
        FailOnly,
        [EnumMember]
        SuccessOrFailOnly
    }
}
