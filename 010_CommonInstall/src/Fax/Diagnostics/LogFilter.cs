/*
 * A delegate that takes a LogEntry and returns a bool, so callers can supply their own entry test.
 */
namespace Fax.Diagnostics
{
    using System;

    [CLSCompliant(true)]
    public delegate bool LogFilter(LogEntry entry);
}
