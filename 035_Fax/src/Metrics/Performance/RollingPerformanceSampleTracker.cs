/*
 * A TimeSpan rolling tracker that keeps its capacity for MaxSamples; the parameterless constructor
 * uses a capacity of 100.
 */
using System;
using Fax.Statistics.Sampling;

namespace Fax.Metrics.Performance
{
    public class RollingPerformanceSampleTracker : RollingSampleTracker<TimeSpan>, IPerformanceSampleTracker
    {
        private readonly int maxSamples;

        public RollingPerformanceSampleTracker() : this(100) { }

        public RollingPerformanceSampleTracker(int maxSamples)
            : base(maxSamples)
        {
            this.maxSamples = maxSamples;
        }

        public int MaxSamples
        {
            get { return maxSamples; }
        }
    }
}
