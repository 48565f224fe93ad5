using System;

namespace WelleTec.Tools.Diagnostics
{
    /// <summary>
    /// Indicates that the code it is decorating should not count towards code coverage
    /// metrics.
    /// </summary>
    public class CodeCoverageExcludedAttribute : Attribute
    {
    }
}
