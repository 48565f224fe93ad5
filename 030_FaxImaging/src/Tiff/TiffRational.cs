/*
 * Holds an unsigned Tiff rational as a numerator and a denominator; Result gives their quotient as
 * a double, so 400/2 yields 200. A zero denominator yields infinity, or NaN for 0/0. ToString
 * formats Result with the invariant culture, so the decimal separator is a dot.
 */
#region Using
using System.Globalization;
#endregion

namespace Fax.Imaging.Tiff {

    public struct TiffRational {
        readonly uint numerator;
        readonly uint denominator;

        public TiffRational(uint numerator, uint denominator) {
            this.numerator = numerator;
            this.denominator = denominator;
        }

        public uint Numerator {
            get { return numerator; }
        }

        public uint Denominator {
            get { return denominator; }
        }

        public double Result {
            get { return (double)Numerator / (double)Denominator; }
        }

        public override string ToString() {
            return Result.ToString(CultureInfo.InvariantCulture);
        }
    }
}
