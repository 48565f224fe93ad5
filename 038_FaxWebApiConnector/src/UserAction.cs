/*
 * User action kinds, serialized by member name: inbound members notify by email or print and route
 * by email, print, file or fax, while outbound members only notify.
 */
using System.Runtime.Serialization;

namespace Fax.WebApi.Connector
{
    [DataContract(Namespace = "")]
    public enum UserAction
    {
        [EnumMember]
        InboundNotifyEmail,
        [EnumMember]
        InboundNotifyPrint,
        [EnumMember]
        InboundRouteEmail,
        [EnumMember]
        InboundRoutePrint,
        [EnumMember]
        InboundRouteFile,
        [EnumMember]
        InboundRouteFax,
        [EnumMember]
        OutboundNotifyEmail,
        [EnumMember]
        OutboundNotifyPrint
    }
}
