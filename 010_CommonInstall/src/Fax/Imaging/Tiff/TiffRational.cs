/*
 * Holds an unsigned TIFF rational as a numerator and a denominator, and gives its value as a
 * double, as is read for image resolution.
 */
using System.Globalization;

namespace Fax.Imaging.Tiff
{
    public struct TiffRational
    {
        readonly uint numerator;
        readonly uint denominator;

        public TiffRational(uint numerator, uint denominator)
        {
            this.numerator = numerator;
            this.denominator = denominator;
        }

        public uint Numerator
        {
            get { return numerator; }
        }

        public uint Denominator
        {
            get { return denominator; }
        }

        public double Result
        {
            get
            {
                // Both parts become doubles before dividing, so 204/1 gives 204.0, and a zero
                // denominator gives infinity or NaN instead of throwing.
                return (double)Numerator / (double)Denominator;
            }
        }

        public override string ToString()
        {
            // The invariant culture keeps a period as the decimal separator whatever the machine's
            // culture is.
            return Result.ToString(CultureInfo.InvariantCulture);
        }
    }
}
