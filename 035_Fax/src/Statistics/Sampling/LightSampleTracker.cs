/*
 * Tracks samples in constant space: a count, a running total, the extremes and the last sample,
 * all updated in AddSample. No sample history is kept, so enumeration yields only the latest
 * sample. Before any sample is added, Sum, Maximum and Minimum return default(TSample).
 */
using System.Collections.Generic;

namespace Fax.Statistics.Sampling
{
    public class LightSampleTracker<TSample> : ISampleTracker<TSample>
    {
        private long numSamples;
        private TSample total;
        private TSample max;
        private TSample min;
        /// <summary>
        /// Without this flag, the first sample would be compared against default(TSample). Positive
        /// TimeSpan samples would then leave the minimum stuck at zero.
        /// </summary>
        private bool extremesSet;
        private TSample lastSample;

        public void AddSample(TSample sample)
        {
            lastSample = sample;
            total = SampleMath<TSample>.Add(total, sample);
            numSamples++;
            if (extremesSet)
            {
                if (SampleMath<TSample>.Compare(sample, max) > 0)
                {
                    max = sample;
                }
                if (SampleMath<TSample>.Compare(sample, min) < 0)
                {
                    min = sample;
                }
            }
            else
            {
                // Example: adding 3, then 1, then 4 leaves count 3, total 8, min 1, max 4 and
                // lastSample 4.
                min = max = sample;
                extremesSet = true;
            }
        }

        public long GetCount()
        {
            return numSamples;
        }

        public TSample Sum()
        {
            return total;
        }

        public TSample Maximum()
        {
            return max;
        }

        public TSample Minimum()
        {
            return min;
        }

        public object Clone()
        {
            // Requires the runtime type to have a parameterless constructor; all six fields are
            // then copied.
            var obj = (LightSampleTracker<TSample>)System.Activator.CreateInstance(this.GetType());
            obj.lastSample = this.lastSample;
            obj.max = this.max;
            obj.min = this.min;
            obj.numSamples = this.numSamples;
            obj.total = this.total;
            obj.extremesSet = this.extremesSet;
            return obj;
        }

        public IEnumerator<TSample> GetEnumerator()
        {
            // Always yields exactly one element, even when no samples were added, in which case it
            // is default(TSample).
            return new List<TSample>
                {
                    lastSample
                }.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

}
