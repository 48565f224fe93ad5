/*
 * Stores samples in a CircularBuffer sized at construction, adding each new one at the head.
 * Count, Sum, Maximum, Minimum and enumeration all read the buffer's current contents, and Clone
 * copies them into a new instance of the same type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fax.Collections;

namespace Fax.Statistics.Sampling
{
    public class RollingSampleTracker<TSample> : ISampleTracker<TSample>
    {
        private readonly CircularBuffer<TSample> buffer;

        public RollingSampleTracker(int maxSamples)
        {
            buffer = new CircularBuffer<TSample>(maxSamples, true);
        }

        public void AddSample(TSample sample)
        {
            buffer.AddHead(sample);
        }

        public long GetCount()
        {
            return buffer.Count;
        }

        public TSample Sum()
        {
            return SampleMath<TSample>.Sum(buffer);
        }

        public TSample Maximum()
        {
            // An empty buffer gives the default value, as Linq Max and Min throw on it for a value type.
            return buffer.Count == 0 ? default(TSample) : buffer.Max();
        }

        public TSample Minimum()
        {
            return buffer.Count == 0 ? default(TSample) : buffer.Min();
        }

        public object Clone()
        {
            // The runtime type must have a constructor taking the capacity as an int. The new
            // instance is refilled by replaying this tracker's samples through AddSample in
            // enumeration order.
            var obj = (RollingSampleTracker<TSample>)Activator.CreateInstance(GetType(), buffer.Capacity);
            foreach (TSample sample in this)
            {
                obj.AddSample(sample);
            }
            return obj;
        }

        public IEnumerator<TSample> GetEnumerator()
        {
            return buffer.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
