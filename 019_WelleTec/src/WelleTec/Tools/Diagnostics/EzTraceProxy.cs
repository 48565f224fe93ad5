/*
 * Editable copy of an EzTrace holding a display name, description and level, plus a link to the
 * real trace that cannot be changed after construction. Changing a proxy's Level does not touch
 * the real trace; EzTraceForm.UpdateTracesWithUserSelections copies levels across when asked.
 */
using System.Diagnostics;

namespace WelleTec.Tools.Diagnostics
{
    public class EzTraceProxy
	{
        /// <summary>
        /// traceReal may be null, which UpdateTracesWithUserSelections checks before writing.
        /// </summary>
        public EzTraceProxy(string strDisplayName, string strDescription, System.Diagnostics.TraceLevel level, EzTrace traceReal)
        {
            this.strDisplayName = strDisplayName;
            this.strDescription = strDescription;
            this.level = level;
            this.traceReal = traceReal;
        }
        public EzTraceProxy(EzTrace trace)
        {
            strDisplayName = trace.DisplayName;
            strDescription = trace.Description;
            level = trace.Level;
            traceReal = trace;
		}
        /// <summary>
        /// The copy points at the same Real trace, while its name, description and level fields
        /// change independently of the original.
        /// </summary>
        public EzTraceProxy(EzTraceProxy other)
        {
            this.strDisplayName = other.DisplayName;
            this.strDescription = other.Description;
            this.level = other.Level;
            this.traceReal = other.Real;
        }

		// Exposed interface

        public TraceLevel Level { get { return level; } set { this.level = value; } }
        public string DisplayName { get { return strDisplayName; } set { this.strDisplayName = value; } }
        public string Description { get { return strDescription; } set { this.strDescription = value; } }
        public EzTrace Real { get { return traceReal; } }

		// Private data

        private string strDisplayName;
        private string strDescription;
        private TraceLevel level;
        private EzTrace traceReal;   // Associated real EzTrace object
    }
}
