using System;
using System.Collections.Generic;

namespace Fax.Statistics.Sampling
{
    /// <summary>
    /// Provides additive operations on a collection of samples held in a variable type 
    /// rather than a standard primitive type.
    /// </summary>
    internal static class SampleMath<TSample>
    {
        /// <summary>
        /// Converts a value into a sample.
        /// </summary>
        public static TSample ToSample<TValue>(TValue val)
        {
            if (typeof(TSample) == typeof (TimeSpan))
            {
                // TimeSpan does not implement IConvertible, so values pass through long ticks
                // instead.
                return (TSample) (object) TimeSpan.FromTicks(SampleMath<long>.ToSample(val));
            }
            else
            {
                return (TSample) Convert.ChangeType(val, typeof (TSample));
            }
        }

        /// <summary>
        /// Converts a sample to a floating-point value.
        /// </summary>
        public static double ToDouble(TSample sample)
        {
            if (sample is TimeSpan)
            {
                // Mirrors ToSample: a TimeSpan is measured in ticks.
                return ((TimeSpan) (object) sample).Ticks;
            }

            return Convert.ToDouble(sample);
        }

        /// <summary>
        /// Adds two samples and returns the resultant sample value.
        /// </summary>
        /// <param name="a">One sample to add.</param>
        /// <param name="b">Another sample to add.</param>
        /// <returns>Returns the sum of the two given samples.</returns>
        public static TSample Add(TSample a, TSample b)
        {
            // Every addition passes through double, so long sums above 2^53 lose precision.
            return ToSample(ToDouble(a) + ToDouble(b));
        }

        /// <summary>
        /// Compares to samples.
        /// </summary>
        public static int Compare(TSample x, TSample y)
        {
            return Comparer<TSample>.Default.Compare(x, y);
        }

        /// <summary>
        /// Sums a collection of samples.
        /// </summary>
        public static TSample Sum(IEnumerable<TSample> samples)
        {
            // Summing starts from default(TSample), which is 0 for numbers and TimeSpan.Zero.
            TSample sum = default(TSample);
            foreach (TSample sample in samples)
            {
                sum = Add(sum, sample);
            }
            return sum;
        }

        /// <summary>
        /// A default (zero) sample.
        /// </summary>
        public static TSample Default()
        {
            // Goes through ToSample, so TimeSpan yields TimeSpan.Zero and numeric types yield 0 in
            // their own type.
            return ToSample(0);
        }
    }
}
