/*
 * Three caller logging depths: None, Basic and Full.
 */
using System;

namespace Fax.Diagnostics
{
    [CLSCompliant(true)]
    public enum CallerLoggingOptions
    {
        None,
        Basic,
        Full
    }
}
