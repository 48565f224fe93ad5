/*
 * A Log subclass whose write hook ignores every message, so it can be passed wherever a Log is
 * required when nothing should be recorded.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security.Principal;

namespace Fax.Diagnostics
{
    [DebuggerNonUserCode()]
    public class NullLog : Log
    {

        /// <summary>
        /// Supplies a fixed name and description through the two-argument constructor.
        /// </summary>
        public NullLog()
            : this("NullLog", "Nothing is actually logged by this log.")
        {
        }

        public NullLog(string name, string description)
            : base(name, description)
        {
        }

        /// <summary>
        /// NoInlining keeps this method as its own stack frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnWrite(int stackFrameDepth, LogLevel level, LogType type, object message, string key)
        {
            //NOTE: MUST override this method to actually do nothing.
        }
        
    }
}
