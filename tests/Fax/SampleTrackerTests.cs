/*
 * Exercises the rolling performance sample trackers and ProfilerProvider. The first test checks
 * that trackers with no samples report zero and that a clone keeps the samples already added. The
 * second test records and merges results on two tasks at once and checks that none of the 2000
 * names is lost.
 */
using System;
using System.Threading.Tasks;
using Fax.Metrics.Performance;
using Xunit;

namespace Fax.Suite.Tests.Fax
{
    /// <summary>
    /// Fax.Statistics.Sampling: the rolling performance sample trackers the profiler keeps per profile, and the
    /// profile results that gather them.
    /// </summary>
    public class SampleTrackerTests
    {
        [Fact]
        public void FilteredTrackerClonesAndEmptyTrackersGiveZero()
        {
            var tracker = new DeviantFilteredRollingPerformanceSampleTracker(5);
            Assert.Equal(TimeSpan.Zero, tracker.Maximum());
            Assert.Equal(TimeSpan.Zero, new RollingPerformanceSampleTracker(5).Minimum());

            tracker.AddSample(TimeSpan.FromSeconds(2));
            var clone = (DeviantFilteredRollingPerformanceSampleTracker)tracker.Clone();
            Assert.Equal(TimeSpan.FromSeconds(2), clone.Maximum());
        }

        [Fact]
        public void MergingWhileProfilersRecordKeepsEveryName()
        {
            var source = new ProfilerProvider();
            // Record returns a disposable, and disposing it ends the sample. After the loop,
            // source holds 1000 named results.
            for (int i = 0; i < 1000; i++)
                source.Record("merged" + i).Dispose();

            for (int round = 0; round < 20; round++)
            {
                var provider = new ProfilerProvider();
                var recording = Task.Run(() => { for (int i = 0; i < 1000; i++) provider.Record("recorded" + i).Dispose(); });
                // This merges source's 1000 'merged' names while the other task records 1000
                // 'recorded' names. The 30-second wait makes a deadlock fail the round instead of
                // stalling the run.
                var merging = Task.Run(() => provider.Results.Add(source.Results));
                Assert.True(Task.WaitAll(new[] { recording, merging }, 30000));
                Assert.Equal(2000, provider.Results.Count);
            }
        }
    }
}
