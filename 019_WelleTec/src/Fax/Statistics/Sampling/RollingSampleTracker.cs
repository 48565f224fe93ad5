using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fax.Collections;

namespace Fax.Statistics.Sampling
{
    /// <summary>
    /// Tracks a maximum number of values in a buffer only. That is, only the most recent values are retained.
    /// </summary>
    /// <typeparam name="TSample">The type of value.</typeparam>
    /// <remarks>
    /// Good for performance counters.
    /// </remarks>
    public class RollingSampleTracker<TSample> : ISampleTracker<TSample>
    {
        private readonly CircularBuffer<TSample> buffer;

        /// <summary>
        /// Instantiates a new <see cref="RollingSampleTracker{TSample}"/> with the given maximum number of buffers.
        /// </summary>
        /// <param name="maxSamples">The maximum number of samples to store.</param>
        public RollingSampleTracker(int maxSamples)
        {
            // The buffer holds at most maxSamples values, and the oldest value is dropped once it
            // is full.
            this.buffer = new CircularBuffer<TSample>(maxSamples, true);
        }

        /// <summary>
        /// Adds the given value to the sample tracker.
        /// </summary>
        /// <param name="sample">The sample to add.</param>
        public void AddSample(TSample sample)
        {
            buffer.AddHead(sample);
        }

        /// <summary>
        /// Gets the count of the number of samples in the tracker.
        /// </summary>
        public long GetCount()
        {
            return buffer.Count;
        }

        /// <summary>
        /// Gets the sum of the values in this sample.
        /// </summary>
        public TSample Sum()
        {
            return SampleMath<TSample>.Sum(buffer);
        }

        /// <summary>
        /// Gets the maximum value in this sample.
        /// </summary>
        public TSample Maximum()
        {
            // An empty buffer gives the default value, as Enumerable.Max and Enumerable.Min throw
            // on it when TSample is a non-nullable value type such as TimeSpan.
            return buffer.Count == 0 ? default(TSample) : buffer.Max();
        }

        /// <summary>
        /// Gets the minimum value in this sample.
        /// </summary>
        public TSample Minimum()
        {
            return buffer.Count == 0 ? default(TSample) : buffer.Min();
        }

        public object Clone()
        {
            // The runtime type must have a constructor that takes the capacity as an int. The
            // samples are re-added in enumeration order.
            var result = (RollingSampleTracker<TSample>)System.Activator.CreateInstance(this.GetType(), this.buffer.Capacity);
            foreach (var item in this)
            result.AddSample(item);

            return result;
        }

        public IEnumerator<TSample> GetEnumerator()
        {
            return this.buffer.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
namespace Fax.Metrics.Performance
{
    /// <summary>
    /// Tracks a maximum number of latent times in a buffer only. That is, only the most recent times are retained.
    /// </summary>
    public class RollingPerformanceSampleTracker : Statistics.Sampling.RollingSampleTracker<TimeSpan>, IPerformanceSampleTracker
    {
        private readonly int maxSamples;

        /// <summary>
        /// Instantiates a new <see cref="RollingPerformanceSampleTracker"/> with a default of 100 samples.
        /// </summary>
        public RollingPerformanceSampleTracker()
            : this(100) { }

        /// <summary>
        /// Instantiates a new <see cref="RollingPerformanceSampleTracker"/> with the given maximum number of samples.
        /// </summary>
        /// <param name="maxSamples">The maximum number of samples to store.</param>
        public RollingPerformanceSampleTracker(int maxSamples)
            : base(maxSamples)
        {
            this.maxSamples = maxSamples;
        }

        public int MaxSamples
        {
            get
            {
                return maxSamples;
            }
        }
    }
}
