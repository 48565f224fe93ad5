using System.Collections.Generic;
using Fax.Statistics.Sampling;

namespace Fax.Statistics
{
   /// <summary>
   /// Accepts an <see cref="ISampleTracker{TSample}" /> source of raw data to 
   /// produce aggregate statistics.
   /// </summary>
   /// <typeparam name="TSample">The type of sample to be processed.</typeparam>
   public class Aggregator<TSample>
   {
      private readonly ISampleTracker<TSample> sampleTracker;

      /// <summary>
      /// Initializes <see cref="Aggregator{TSample}" /> to aggregate
      /// the specified sample tracker.
      /// </summary>
      /// <param name="sampleTracker">The sample tracker.</param>
      public Aggregator( ISampleTracker<TSample> sampleTracker )
      {
         this.sampleTracker = sampleTracker;
      }

      /// <summary>
      /// Gets the mean value.
      /// </summary>
      /// <returns></returns>
      public TSample GetMean()
      {
         // An empty tracker returns the zero sample rather than dividing by zero.
         long count = sampleTracker.GetCount();
         if ( count == 0 )
            return SampleMath<TSample>.Default();

         double average = SampleMath<TSample>.ToDouble( sampleTracker.Sum() );
         average = average / count;
         // The average is converted back to the sample type. For integer samples Convert rounds to
         // the nearest even value, so samples 1 and 2 give a mean of 2.
         return SampleMath<TSample>.ToSample(average);
      }

      /// <summary>
      /// Gets the midrange value.
      /// </summary>
      /// <returns></returns>
      public TSample GetMidrange()
      {
         if ( sampleTracker.GetCount() == 0 )
            return SampleMath<TSample>.Default();

         double maximum = SampleMath<TSample>.ToDouble(sampleTracker.Maximum());
         double minimum = SampleMath<TSample>.ToDouble(sampleTracker.Minimum());
         // Computed in double to avoid overflowing the sample type. For example, minimum 2 and
         // maximum 7 give 4.5 before conversion.
         return SampleMath<TSample>.ToSample((maximum + minimum) / 2);
      }

      /// <summary>
      /// Gets the range.
      /// </summary>
      /// <returns></returns>
      public TSample GetRange()
      {
         if ( sampleTracker.GetCount() == 0 )
            return SampleMath<TSample>.Default();

         double maximum = SampleMath<TSample>.ToDouble(sampleTracker.Maximum());
         double minimum = SampleMath<TSample>.ToDouble(sampleTracker.Minimum());
         return SampleMath<TSample>.ToSample(maximum - minimum);
      }

      /// <summary>
      /// Gets the median value.
      /// </summary>
      /// <returns></returns>
      public TSample GetMedian()
      {
         var sortedSamples = new List<TSample>(sampleTracker);
         int count = sortedSamples.Count;
         if (count == 0)
            return SampleMath<TSample>.Default();

         // Uses the default comparer, so TSample must be comparable or Sort throws
         // InvalidOperationException.
         sortedSamples.Sort();

         // if it is an odd number, take the middle value.
         if ((count & 1) == 1)
            return sortedSamples[count / 2];


         // if it is an even number, average the two middle values.
         int middle = (count / 2) - 1;
         double a = SampleMath<TSample>.ToDouble(sortedSamples[middle]);
         double b = SampleMath<TSample>.ToDouble(sortedSamples[middle + 1]);

         return SampleMath<TSample>.ToSample((a + b) / 2);
      }

      /// <summary>
      /// Gets the mode value.
      /// </summary>
      /// <returns></returns>
      public TSample GetMode()
      {
         TSample mode = SampleMath<TSample>.Default();
         int maxOccurences = 0;

         foreach (TSample sample in sampleTracker)
         {
            // get the number of occurences for this sample...
            var c = sample;
            // Counts matches across the whole tracker for every sample, which takes n squared
            // comparisons.
            int count = System.Linq.Enumerable.Count(sampleTracker, s => (SampleMath<TSample>.Compare(s, c) == 0));
            // The strict comparison keeps the first sample that reaches the highest count when
            // counts tie. An empty tracker leaves the zero sample.
            if (count > maxOccurences)
            {
               mode = sample;
               maxOccurences = count;
            }
         }

         // if the highest number of occurences is 1 for a single element,
         // there is no mode.  in this case, calculate the mean instead...
         if ( maxOccurences == 1 )
            return GetMean();

         return mode;
      }

      /// <summary>
      /// Gets the standard deviation value.
      /// </summary>
      /// <returns></returns>
      public TSample GetStandardDeviation()
      {
         // The mean is already converted back to TSample, so for integer samples the differences
         // are taken from a rounded mean.
         double mean = SampleMath<TSample>.ToDouble( GetMean() );
         double sumOfSquares = 0;
         int n = 0;

         foreach ( var sample in sampleTracker )
         {
            double val = SampleMath<TSample>.ToDouble( sample );
            double difference = val - mean;
            sumOfSquares += difference*difference;
            n++;
         }

         if ( n == 0 )
            return SampleMath<TSample>.Default();

         // This is the population deviation, dividing by n. For example, samples 2 and 4 give a
         // mean of 3, a variance of 1 and a deviation of 1.
         double variance = sumOfSquares/n;
         double deviation = System.Math.Sqrt(variance);
         return SampleMath<TSample>.ToSample(deviation);
      }
   }
}
