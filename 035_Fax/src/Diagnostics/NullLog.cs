using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Fax.Diagnostics
{
    /// <summary>
    /// Representing a log listener that does not write anything to a log.
    /// </summary>
    [DebuggerNonUserCode]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "That is the way it must be done.")]
    public class NullLog : Log
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NullLog"/> class.
        /// </summary>
        public NullLog()
            : this("NullLog", "Nothing is actually logged by this log.")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NullLog"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        public NullLog(string name, string description)
            : base(name, description)
        {
        }

        /// <summary>
        /// Called when a message is written by the logger.
        /// </summary>
        /// <param name="stackFrameDepth">The stack frame depth.</param>
        /// <param name="level">The log level.</param>
        /// <param name="type">The log type.</param>
        /// <param name="message">The message.</param>
        /// <param name="key">The key.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnWrite(int stackFrameDepth, LogLevel level, LogType type, object message, string key)
        {
        }
    }
}
