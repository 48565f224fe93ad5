/*
 * Lists four log levels, Critical through Diagnostic, for data contract serialization under the
 * empty namespace.
 */
using System;
using System.Diagnostics.Eventing.Reader;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Fax.Diagnostics
{
    [CLSCompliant(true)]
    [DataContract(Namespace = "")]
    public enum LogLevel
    {
        [EnumMember]Critical,
        [EnumMember]Normal,
        [EnumMember]Verbose,
        [EnumMember]Diagnostic
    }
}
