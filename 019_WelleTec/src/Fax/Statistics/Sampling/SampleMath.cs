/*
 * Converts samples to and from double so generic statistics can do arithmetic on any convertible
 * sample type, treating TimeSpan as its tick count; Add, Sum and Default all work through these
 * two conversions.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Fax.Threading;

namespace Fax.Statistics.Sampling
{
   internal static class SampleMath<TSample>
   {
      public static TSample ToSample<TValue>( TValue val )
      {
         // TimeSpan is not IConvertible, so the value becomes a long tick count first; for
         // example, 1.5e7 gives 15000000 ticks, or 1.5 seconds.
         if ( typeof( TSample ) == typeof( TimeSpan ) )
            return (TSample)(object)TimeSpan.FromTicks( SampleMath<long>.ToSample( val ) );

         return (TSample)Convert.ChangeType( val, typeof( TSample ) );
      }

      public static double ToDouble( TSample sample )
      {
         if ( sample is TimeSpan )
            return ( (TimeSpan)(object)sample ).Ticks;

         return Convert.ToDouble( sample );
      }

      public static TSample Add( TSample a, TSample b )
      {
         return ToSample( ToDouble( a ) + ToDouble( b ) );
      }

      public static int Compare( TSample x, TSample y )
      {
         return Comparer<TSample>.Default.Compare( x, y );
      }

      public static TSample Sum( IEnumerable<TSample> samples )
      {
         // default(TSample) is zero for numeric types and TimeSpan, so an empty sequence sums to
         // zero.
         TSample sum = default(TSample);
         foreach ( TSample sample in samples )
         {
            sum = Add( sum, sample );
         }
         return sum;
      }

      public static TSample Default()
      {
         return ToSample(0);
      }
   }
}
