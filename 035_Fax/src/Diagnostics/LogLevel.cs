using System;
using System.Diagnostics.Eventing.Reader;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Fax.Diagnostics
{
    /// <summary>
    /// Levels run from Critical, the least detail, to Diagnostic, the most. The order of the
    /// members sets their numeric values.
    /// </summary>
    [CLSCompliant(true)]
    [DataContract(Namespace = "")]
    public enum LogLevel
    {
        [EnumMember]Critical,
        [EnumMember]Normal,
        [EnumMember]Verbose,
        [EnumMember]Diagnostic,

        // Other names callers give these levels; they serialize as the level they stand for.
        None = Critical,
        Minimal = Critical,
        Error = Critical,
        Failed = Critical,
        Minor = Critical,
        Warning = Critical,
        Short = Normal,
        Info = Normal,
        Notify = Normal,
        Full = Verbose,
        Event = Verbose,
        Debug = Diagnostic,
        Comment = Diagnostic
    }
}
