namespace WelleTec.Tools.Diagnostics
{
	/// <summary>
	/// A series of trace lines.
	/// </summary>
    public class EzTraceLineBuffer : CircularBuffer<EzTraceLine>
	{
        /// <summary>
        /// With automaticallyDropTail passed to CircularBuffer, a full buffer may drop old lines.
        /// </summary>
        public EzTraceLineBuffer(int capacity, bool automaticallyDropTail)
            : base(capacity, automaticallyDropTail)
		{
		}
	}
}
