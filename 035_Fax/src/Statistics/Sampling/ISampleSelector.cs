/*
 * Declares picking one sample out of a sequence of samples.
 */
using System.Collections.Generic;

namespace Fax.Statistics.Sampling
{
    public interface ISampleSelector<TSample>
    {
        TSample Select(IEnumerable<TSample> samples);
    }
}
