using System;
using Fax.Statistics.Sampling;

namespace Fax.Metrics.Performance
{
    /// <summary>
    /// Implements an <see cref="IPerformanceSampleTracker" /> that maintains
    /// only the minimum required state for computing simple statistics.
    /// </summary>
    /// <remarks>
    /// To comply with <see cref="IPerformanceSampleTracker.MaxSamples" /> the
    /// buffer reports a max number of samples equal to 1.
    /// </remarks>
    public class LightPerformanceSampleTracker : LightSampleTracker<TimeSpan>, IPerformanceSampleTracker
    {
        /// <summary>
        /// Passes 0, which is ignored. MaxSamples is always 1.
        /// </summary>
        public LightPerformanceSampleTracker() : this(0) { }

        /// <param name="maxSamples">
        /// This parameter has no effect, it is only for compatibility with
        /// existing <see cref="IPerformanceSampleTracker" /> implementations.
        /// </param>
        public LightPerformanceSampleTracker(int maxSamples) { }

        /// <summary>
        /// Gets a constant value of 1, because the actual max is essentially zero.
        /// </summary>
        public int MaxSamples
        {
            get { return 1; }
        }
    }
}
