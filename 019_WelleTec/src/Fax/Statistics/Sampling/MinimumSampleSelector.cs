using System.Collections.Generic;
using System.Linq;

namespace Fax.Statistics.Sampling
{
   /// <summary>
   /// Selects the minimum sample from collection.
   /// </summary>
   /// <typeparam name="TSample">The type of sample.</typeparam>
   public class MinimumSampleSelector<TSample> : ISampleSelector<TSample>
   {
      public TSample Select( IEnumerable<TSample> samples )
      {
         // An empty sequence throws InvalidOperationException for value types and returns null for
         // reference types.
         return samples.Min();
      }
   }
}
