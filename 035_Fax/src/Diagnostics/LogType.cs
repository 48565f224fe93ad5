/*
 * Lists three log entry types for data contract serialization under the empty namespace.
 */
using System;
using System.Runtime.Serialization;

namespace Fax.Diagnostics
{
    [CLSCompliant(true)]
    [DataContract(Namespace = "")]
    public enum LogType
    {
        [EnumMember]Error,
        [EnumMember]Warning,
        [EnumMember]Info
    }
}
