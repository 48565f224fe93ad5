using System;
using Fax.Metrics.Performance;
using Xunit;

namespace Fax.Suite.Tests.Fax
{
    /// <summary>
    /// Fax.Statistics.Sampling: the rolling performance sample trackers the profiler keeps per profile.
    /// </summary>
    public class SampleTrackerTests
    {
        [Fact]
        public void FilteredTrackerClonesAndEmptyTrackersGiveZero()
        {
            var tracker = new DeviantFilteredRollingPerformanceSampleTracker(5);
            // An empty tracker returns zero instead of failing.
            Assert.Equal(TimeSpan.Zero, tracker.Maximum());
            Assert.Equal(TimeSpan.Zero, new RollingPerformanceSampleTracker(5).Minimum());

            tracker.AddSample(TimeSpan.FromSeconds(2));
            // The clone must hold the samples that were added before cloning.
            var clone = (DeviantFilteredRollingPerformanceSampleTracker)tracker.Clone();
            Assert.Equal(TimeSpan.FromSeconds(2), clone.Maximum());
        }
    }
}
