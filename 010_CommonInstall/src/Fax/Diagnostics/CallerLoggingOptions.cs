/*
 * Caller logging detail in rising order: None (0), Basic (1), Full (2).
 */
namespace Fax.Diagnostics
{
    using System;


    [CLSCompliant(true)]
    public enum CallerLoggingOptions
    {
        None,
        Basic,
        Full
    }
}
