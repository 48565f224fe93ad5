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

        // Other names some callers still give these levels (Fax.Imaging, RFeDocsOMExtender; they are asked to use the
        // four names above). They serialize as the level they stand for, but ToString may print them instead.
        None = Critical,
        Full = Verbose,
        Debug = Diagnostic
    }
}
