using System.Collections.Generic;
using System.Linq;

namespace Fax.Statistics.Sampling
{
    /// <summary>
    /// Selects the maximum sample.
    /// </summary>
    public class MaximumSampleSelector<TSample> : ISampleSelector<TSample>
    {
        /// <summary>
        /// Selects the maximum sample.
        /// </summary>
        /// <param name="samples">The collection from which to select a sample.</param>
        public TSample Select(IEnumerable<TSample> samples)
        {
            // On an empty sequence, value-type samples throw InvalidOperationException and
            // reference-type samples yield null.
            return samples.Max();
        }
    }
}
