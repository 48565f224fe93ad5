/*
 * Declares an enumerable, cloneable sample collection with AddSample, a 64-bit count, and Sum,
 * Maximum and Minimum over its samples.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Fax.Statistics.Sampling
{
    public interface ISampleTracker<TSample> : IEnumerable<TSample>, IEnumerable, ICloneable
    {
        void AddSample(TSample sample);
        Int64 GetCount();
        TSample Sum();
        TSample Maximum();
        TSample Minimum();
    }
}
