using System;
using System.Windows.Forms;

namespace WelleTec.Tools.Diagnostics {
	/// <summary>
	/// CLass for Invoke-based trace listener impl.
	/// </summary>
	public class EzInvokeListener : EzTraceListener {
        /// <summary>
        /// Delegate to output a line to the Control (aka, who ever you provide this delegate with).
        /// </summary>
        public EzInvokeListener.OutputDelegate OutputLine;

        /// <summary>
        /// Delegate to output a line
        /// </summary>
        public delegate void OutputDelegate(EzTraceLine line);

        /// <summary>
        /// Constructs an Invoke Listener. This traces to a callback method (delegate).
        /// </summary>
        /// <param name="outputLine">The callback that receives each trace line</param>
        public EzInvokeListener(OutputDelegate outputLine) {
            // Null is accepted; output is then skipped until the field is assigned.
            this.OutputLine = outputLine;
        }

        /// <summary>
        /// Outputs a trace line via this listener impl. (invoke)
        /// </summary>
        /// <param name="line">Trace line to output</param>
        protected override void Output(EzTraceLine line) {
            // The callback runs on the tracing thread with no lock held; a UI target has to do its
            // own marshalling onto its own thread.
            if(!this.closed &&                          //if this stream's still open
               this.OutputLine != null) {                    //and there's allocated (valid) object to push the trace line to
                // Exceptions from the callback are passed on to the tracing caller.
                this.OutputLine.Invoke(line);           //output to our host window.
            }
        }
    }
}
