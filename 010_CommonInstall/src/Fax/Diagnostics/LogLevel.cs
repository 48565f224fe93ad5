/*
 * Log verbosity from Critical (0) up to Diagnostic (3). DataContract with an empty namespace and
 * EnumMember on each member let all four serialize by name.
 */
namespace Fax.Diagnostics
{
    using System;
    using System.Runtime.Serialization;


    [DataContract(Namespace = "")]
    [CLSCompliant(true)]
    public enum LogLevel
    {
        [EnumMember]
        Critical   = 0,
        [EnumMember]
        Normal     = 1,
        [EnumMember]
        Verbose    = 2,
        [EnumMember]
        Diagnostic = 3
    }
}
