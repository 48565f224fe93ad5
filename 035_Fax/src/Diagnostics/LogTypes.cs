/*
 * Flags form of the three log types, valued 1, 2 and 4, so they combine; Error | Info is 5.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Fax.Diagnostics
{
    [CLSCompliant(true)]
    [Flags]
    [DataContract(Namespace = "")]
    public enum LogTypes
    {
        [EnumMember]Error = 1,
        [EnumMember]Warning = 2,
        [EnumMember]Info = 4
    }
}
