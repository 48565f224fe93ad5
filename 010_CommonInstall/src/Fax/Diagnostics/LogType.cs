/*
 * The type of a single log entry, Error (0), Warning (1) or Info (2), which serializes by name
 * through DataContract with an empty namespace.
 */
namespace Fax.Diagnostics
{
    using System;
    using System.Runtime.Serialization;


    [DataContract(Namespace = "")]
    [CLSCompliant(true)]
    public enum LogType
    {
        [EnumMember]
        Error      = 0,

        [EnumMember]
        Warning    = 1,

        [EnumMember]
        Info       = 2
    }
}
