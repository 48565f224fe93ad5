/*
 * A Log whose write override discards every message, so it can stand wherever a Log is needed
 * without producing output; the parameterless constructor supplies a fixed name and description.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Fax.Diagnostics
{
    [DebuggerNonUserCode]
    public class NullLog : Log
    {
        public NullLog()
            : this("NullLog", "Nothing is actually logged by this log.")
        {
        }

        public NullLog(string name, string description)
            : base(name, description)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnWrite(int stackFrameDepth, LogLevel level, LogType type, object message, string key)
        {
        }
    }
}
