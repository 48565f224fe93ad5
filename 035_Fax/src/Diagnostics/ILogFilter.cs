/*
 * A predicate over a LogEntry that returns true or false.
 */
using System;

namespace Fax.Diagnostics
{
    [CLSCompliant(true)]
    public delegate bool LogFilter(LogEntry entry);
}
