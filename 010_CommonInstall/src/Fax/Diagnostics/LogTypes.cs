/*
 * Flag form of the log types: Error, Warning and Info are bits 1, 2 and 4, so Error and Info
 * together give 5.
 */
using System;
using System.Runtime.Serialization;

namespace Fax.Diagnostics
{
    [Flags]
    [DataContract(Namespace = "")]
    [CLSCompliant(true)]
    public enum LogTypes
    {
        [EnumMember]
        Error = 0x0001,

        [EnumMember]
        Warning = 0x0002,

        [EnumMember]
        Info = 0x0004
    }
}
