using System;
using System.Collections.Generic;
using System.Linq;

namespace Fax.Statistics.Sampling
{
    /// <summary>
    /// Holds up to maxSamples samples. When an extra one arrives, the selector chooses which sample
    /// to drop.
    /// </summary>
    public class FilteredRollingSampleTracker<TSample> : ISampleTracker<TSample>
    {
        private readonly int maxSamples;
        private readonly ISampleSelector<TSample> selector;
        private readonly List<TSample> samples;

        public FilteredRollingSampleTracker(int maxSamples, ISampleSelector<TSample> selector)
        {
            this.maxSamples = maxSamples;
            this.selector = selector;
            this.samples = new List<TSample>(maxSamples);
        }

        public ISampleSelector<TSample> Selector
        {
            get { return selector; }
        }

        public void AddSample(TSample sample)
        {
            samples.Add(sample);
            // The list briefly holds maxSamples+1 entries so the new sample is itself a candidate
            // for removal.
            if (samples.Count > maxSamples)
            {
                TSample item = selector.Select(samples);
                // Remove drops the first equal value, which may not be the instance the selector
                // picked, but it is always an equal one.
                samples.Remove(item);
            }
        }

        public long GetCount()
        {
            return samples.Count;
        }

        public TSample Sum()
        {
            return SampleMath<TSample>.Sum(samples);
        }

        public TSample Maximum()
        {
            // Throws on an empty list when the sample type is a value type.
            return samples.Max();
        }

        public TSample Minimum()
        {
            return samples.Min();
        }

        public object Clone()
        {
            // Requires the runtime type to have a (maxSamples, selector) constructor. The concrete
            // subclasses below take only maxSamples, so Clone fails for them.
            var obj = (FilteredRollingSampleTracker<TSample>)Activator.CreateInstance(GetType(), maxSamples, selector);
            obj.samples.AddRange(samples);
            return obj;
        }

        public IEnumerator<TSample> GetEnumerator()
        {
            return samples.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
