using System.Collections.Generic;
using System.Linq;
using Fax.Statistics.Sampling;

namespace Fax.Statistics
{
    /// <summary>
    /// Provides common aggregate statistics for a collection of samples.
    /// </summary>
    public class Aggregator<TSample>
    {
        /// <summary>
        /// Every statistic is recomputed from the tracker on each call; nothing is cached.
        /// </summary>
        private readonly ISampleTracker<TSample> sampleTracker;

        /// <summary>
        /// Instantiate a new <see cref="Aggregator{TSample}"/> over the given samples.
        /// </summary>
        /// <param name="sampleTracker">Builds statistics from samples as they 
        /// are added to the tracker.</param>
        public Aggregator(ISampleTracker<TSample> sampleTracker)
        {
            this.sampleTracker = sampleTracker;
        }

        /// <summary>
        /// Computes the arithmetic mean (average) of the samples.
        /// </summary>
        public TSample GetMean()
        {
            var count = sampleTracker.GetCount();
            if (count == 0)
            {
                return SampleMath<TSample>.Default();
            }

            // The mean is computed in double and converted back. For int samples, Convert rounds
            // half to even, so samples 1 and 2 give 1.5 and a mean of 2.
            var mean = SampleMath<TSample>.ToDouble(sampleTracker.Sum()) / count;
            return SampleMath<TSample>.ToSample(mean);
        }
        
        /// <summary>
        /// Computes the middle of the range spanned by the samples.
        /// </summary>
        public TSample GetMidrange()
        {
            if (sampleTracker.GetCount() == 0)
            {
                return SampleMath<TSample>.Default();
            }

            // Example: minimum 2 and maximum 10 give a midrange of 6.
            return SampleMath<TSample>.ToSample(
                (SampleMath<TSample>.ToDouble(sampleTracker.Maximum()) +
                 SampleMath<TSample>.ToDouble(sampleTracker.Minimum())) / 2);
        }

        /// <summary>
        /// Computes the difference between the largest and smallest sample.
        /// </summary>
        public TSample GetRange()
        {
            if (sampleTracker.GetCount() == 0)
            {
                return SampleMath<TSample>.Default();
            }

            return SampleMath<TSample>.ToSample(SampleMath<TSample>.ToDouble(sampleTracker.Maximum()) -
                                                SampleMath<TSample>.ToDouble(sampleTracker.Minimum()));
        }

        /// <summary>
        /// Computes the mid-point of the sequence of samples.
        /// </summary>
        public TSample GetMedian()
        {
            // Copied so sorting does not reorder the tracker. Sort needs TSample to be comparable.
            List<TSample> collectedSamples = new List<TSample>(sampleTracker);
            int count = collectedSamples.Count;
            if (count == 0)
            {
                return SampleMath<TSample>.Default();
            }

            collectedSamples.Sort();

            // When even, compute the average of the two naively ordered numbers.
            if ((count & 1) == 1)
            {
                return collectedSamples[count/2];
            }

            // Example: the sorted samples [1, 3, 5, 7] give index 1 and a median of (3 + 5) / 2 =
            // 4. For an odd count of 5, index 2 is returned directly.
            int index = count/2 - 1;
            double sum = SampleMath<TSample>.ToDouble(collectedSamples[index]) +
                         SampleMath<TSample>.ToDouble(collectedSamples[index + 1]);
            return SampleMath<TSample>.ToSample(sum / 2);
        }

        /// <summary>
        /// Calculates the sample that most often appears in the collection of samples.
        /// </summary>
        public TSample GetMode()
        {
            TSample maxMode = SampleMath<TSample>.Default();
            int maxModeCount = 0;

            // Counting matches takes quadratic time. On a tie, the sample that first reached the
            // highest count wins, because only a strictly higher count replaces it.
            foreach (var sample in sampleTracker)
            {
                var sampleToCompare = sample;
                int thisModeCount =
                    sampleTracker.Count(
                        s => SampleMath<TSample>.Compare(s, sampleToCompare) == 0);
                if (thisModeCount <= maxModeCount) continue;
                maxMode = sample;
                maxModeCount = thisModeCount;
            }

            // If the mode is 1 then that would indicate all samples are unique.  That's unlikely
            // and not a very useful piece of stats, so we'll just call the mode the mean.
            if (maxModeCount == 1)
            {
                return GetMean();
            }

            // With no samples the count stays 0 and the zero sample is returned.
            return maxMode;
        }
        
        /// <summary>
        /// Returns the standard deviation of the sample set.
        /// </summary>
        public TSample GetStandardDeviation()
        {
            // Population deviation, dividing by n rather than n - 1. Example: 2, 4, 4, 4, 5, 5, 7,
            // 9 has mean 5, variance 4 and deviation 2. For integer samples the mean is rounded
            // before the deviations are taken.
            double mean = SampleMath<TSample>.ToDouble(GetMean());
            double sum = 0;
            int count = 0;
            foreach (var sample in sampleTracker)
            {
                double val = SampleMath<TSample>.ToDouble(sample);
                double sqr = val - mean;
                sum += sqr * sqr;
                count++;
            }

            if (count == 0)
            {
                return SampleMath<TSample>.Default();
            }

            double variance = sum / count;
            double standardDev = System.Math.Sqrt(variance);
            return SampleMath<TSample>.ToSample(standardDev);
        }
    }
}
