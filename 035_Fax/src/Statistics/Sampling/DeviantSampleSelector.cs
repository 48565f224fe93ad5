using System.Collections.Generic;
using System.Linq;

namespace Fax.Statistics.Sampling
{
    /// <summary>
    /// Selects the sample with the farthest value from the mean, either the minimum or maximum.  
    /// </summary>
    /// <remarks>
    /// For example, if the minimum is 1 and the maximum is 1000 and the average is 501, then the 
    /// sample representing 1 will be used because it is 500 away from the mean while 1000 is 499
    /// away.
    /// </remarks>
    public class DeviantSampleSelector<TSample> : ISampleSelector<TSample>
    {
        private readonly bool biasMax;

        /// <summary>
        /// Instantaite a new <see cref="DeviantSampleSelector{TSample}"/> instance.
        /// </summary>
        public DeviantSampleSelector() : this(true)
        { }

        /// <summary>
        /// Instantaite a new <see cref="DeviantSampleSelector{TSample}"/> instance.
        /// </summary>
        /// <param name="biasMax">Chooses the maximum sample when there is a tie between minimum and
        /// maximum deviance from the mean.</param>
        public DeviantSampleSelector(bool biasMax)
        {
            this.biasMax = biasMax;
        }

        /// <summary>
        /// Selects the minimum or maximum sample, whichever deviates more from the mean.
        /// </summary>
        /// <param name="samples">The collection from which to select a sample.</param>
        public TSample Select(IEnumerable<TSample> samples)
        {
            // Samples are enumerated three times. An empty sequence makes Average throw
            // InvalidOperationException.
            double mean = samples.Average(sample => SampleMath<TSample>.ToDouble(sample));
            TSample max = samples.Max();
            TSample min = samples.Min();

            // Both deviations are non-negative. Example: for 1, 5 and 9 the mean is 5 and both are
            // 4, so the tie goes to biasMax.
            double minDev = mean - SampleMath<TSample>.ToDouble(min);
            double maxDev = SampleMath<TSample>.ToDouble(max) - mean;

            if (minDev > maxDev) return min;
            if (maxDev > minDev) return max;
            if (!biasMax) return min;
            return max;
        }
    }
}
