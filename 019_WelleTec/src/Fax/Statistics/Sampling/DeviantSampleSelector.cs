using System.Collections.Generic;
using System.Linq;

namespace Fax.Statistics.Sampling
{
   /// <summary>
   /// Selects the most deviant sample from collection.
   /// </summary>
   /// <typeparam name="TSample">The type of sample.</typeparam>
   public class DeviantSampleSelector<TSample> : ISampleSelector<TSample>
   {
      private readonly bool biasMax;

      /// <summary>
      /// Initializes <see cref="DeviantSampleSelector{TSample}" /> to
      /// select the most deviant by biasing towards the maximum value
      /// when minimum and maximum are equally deviant.
      /// </summary>
      public DeviantSampleSelector() : this( true )
      {
      }

      /// <summary>
      /// Initializes <see cref="DeviantSampleSelector{TSample}" /> to
      /// select the most deviant by biasing towards the specified value
      /// when minimum and maximum are equally deviant.
      /// </summary>
      /// <param name="biasMax">if true, selects the maximum value when
      /// minimum and maximum are equally deviant.  Otherwise, selects
      /// the minimum value in that situation.</param>
      public DeviantSampleSelector( bool biasMax )
      {
         this.biasMax = biasMax;
      }

      /// <summary>
      /// Selects the most deviant sample from collection.
      /// </summary>
      /// <param name="samples">The samples to select from.</param>
      /// <returns></returns>
      public TSample Select( IEnumerable<TSample> samples )
      {
         // The samples are enumerated three times. An empty sequence makes Average throw
         // InvalidOperationException.
         double avg = samples.Average( sample => SampleMath<TSample>.ToDouble( sample ) );
         var max = samples.Max( );
         var min = samples.Min( );

         // Both distances are measured from the average. For samples 1, 2 and 9 the average is 4,
         // minDelta is 3 and maxDelta is 5, so 9 is selected.
         double minDelta = avg - SampleMath<TSample>.ToDouble( min );
         double maxDelta = SampleMath<TSample>.ToDouble( max ) - avg;

         // is the minimum more deviant than the maximum?
         if ( minDelta > maxDelta )
            return min;
         
         // is the maximum more deviant than the mimimum?
         if (maxDelta > minDelta )
            return max;

         // are minimum and maximum equally deviant?
         return biasMax ? max : min;
      }
   }
}
