using System.Collections.Generic;
using System.Linq;

namespace Fax.Statistics.Sampling
{
    /// <summary>
    /// Selects the minimum sample.
    /// </summary>
    public class MinimumSampleSelector<TSample> : ISampleSelector<TSample>
    {
        /// <summary>
        /// Selects the minimum sample.
        /// </summary>
        /// <param name="samples">The collection from which to select a sample.</param>
        public TSample Select(IEnumerable<TSample> samples)
        {
            // On an empty sequence, value-type samples throw InvalidOperationException and
            // reference-type samples yield null.
            return samples.Min();
        }
    }
}
