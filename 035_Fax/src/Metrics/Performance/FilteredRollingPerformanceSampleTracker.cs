/*
 * Adapts the generic filtered rolling tracker to TimeSpan samples and exposes its capacity through
 * IPerformanceSampleTracker. Each concrete subclass fixes the selector that picks which sample is
 * evicted when the list grows past maxSamples, so callers only choose a size.
 */
using System;
using Fax.Statistics.Sampling;

namespace Fax.Metrics.Performance
{
    public abstract class FilteredRollingPerformanceSampleTracker : FilteredRollingSampleTracker<TimeSpan>, IPerformanceSampleTracker
    {
        /// <summary>
        /// Stored again here because the base class keeps its own copy private.
        /// </summary>
        private readonly int maxSamples;

        protected FilteredRollingPerformanceSampleTracker(int maxSamples, ISampleSelector<TimeSpan> sampleSelector)
            : base(maxSamples, sampleSelector)
        {
            this.maxSamples = maxSamples;
        }

        public int MaxSamples
        {
            get { return maxSamples; }
        }
    }

    public class DeviantFilteredRollingPerformanceSampleTracker : FilteredRollingPerformanceSampleTracker
    {
        /// <summary>
        /// With only an (int) constructor, the base Clone builds this type with a new selector
        /// instead of sharing the existing one.
        /// </summary>
        public DeviantFilteredRollingPerformanceSampleTracker(int maxSamples)
            : base(maxSamples, new DeviantSampleSelector<TimeSpan>(true))
        {
        }
    }

    public class MaximumFilteredRollingPerformanceSampleTracker : FilteredRollingPerformanceSampleTracker
    {
        public MaximumFilteredRollingPerformanceSampleTracker(int maxSamples)
            : base(maxSamples, new MaximumSampleSelector<TimeSpan>())
        {
        }
    }

    public class MinimumFilteredRollingPerformanceSampleTracker : FilteredRollingPerformanceSampleTracker
    {
        public MinimumFilteredRollingPerformanceSampleTracker(int maxSamples)
            : base(maxSamples, new MinimumSampleSelector<TimeSpan>())
        {
        }
    }
}
