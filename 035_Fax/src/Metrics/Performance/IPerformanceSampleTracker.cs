/*
 * A TimeSpan sample tracker that also exposes a MaxSamples limit.
 */
using System;
using Fax.Statistics.Sampling;

namespace Fax.Metrics.Performance
{
    public interface IPerformanceSampleTracker : ISampleTracker<TimeSpan>
    {
        int MaxSamples {get;}
    }
}
