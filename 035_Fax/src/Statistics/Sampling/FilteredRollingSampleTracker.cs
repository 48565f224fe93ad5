/*
 * Keeps a list of samples that never grows past maxSamples by more than the sample just added.
 * When an add overflows it, the selector picks a sample from the whole list to remove. Sum,
 * Maximum and Minimum are computed over the current list on each call, and Clone rebuilds the
 * tracker through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fax.Statistics.Sampling
{
    public class FilteredRollingSampleTracker<TSample> : ISampleTracker<TSample>
    {
        private readonly int maxSamples;
        private readonly ISampleSelector<TSample> selector;
        private readonly List<TSample> samples;

        public FilteredRollingSampleTracker(int maxSamples, ISampleSelector<TSample> selector)
        {
            this.maxSamples = maxSamples;
            this.selector = selector;
            // A negative maxSamples makes the List constructor throw ArgumentOutOfRangeException.
            this.samples = new List<TSample>(maxSamples);
        }

        public ISampleSelector<TSample> Selector
        {
            get { return selector; }
        }

        public void AddSample(TSample sample)
        {
            samples.Add(sample);
            // The selector sees the list including the new sample, so the new sample may be the
            // one removed. Example: maxSamples 3 and list [5, 9, 2]; adding 7 gives [5, 9, 2, 7],
            // and if the selector returns 9 the list becomes [5, 2, 7]. Remove deletes only the
            // first element equal to the choice.
            if (samples.Count > maxSamples)
            {
                TSample item = selector.Select(samples);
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
            // An empty list gives the default value, as Max throws on it for a value type.
            return samples.Count == 0 ? default(TSample) : samples.Max();
        }

        public TSample Minimum()
        {
            return samples.Count == 0 ? default(TSample) : samples.Min();
        }

        public object Clone()
        {
            // Requires the runtime type to have a (maxSamples, selector) or (maxSamples)
            // constructor; with the former the clone shares the selector.
            var args = GetType().GetConstructor(new[] { typeof(int), typeof(ISampleSelector<TSample>) }) != null
                ? new object[] { maxSamples, selector }
                : new object[] { maxSamples };
            // Derived types with only an (int) constructor get a fresh selector from their own
            // constructor.
            var obj = (FilteredRollingSampleTracker<TSample>)Activator.CreateInstance(GetType(), args);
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
