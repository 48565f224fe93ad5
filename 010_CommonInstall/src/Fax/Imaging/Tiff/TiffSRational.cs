/*
 * Holds a signed TIFF rational as a numerator and a denominator, and gives its value as a double.
 */
namespace Fax.Imaging.Tiff
{
    public struct TiffSRational
    {
        readonly int numerator;
        readonly int denominator;

        public TiffSRational(int numerator, int denominator)
        {
            this.numerator = numerator;
            this.denominator = denominator;
        }

        public int Numerator
        {
            get { return numerator; }
        }

        public int Denominator
        {
            get { return denominator; }
        }

        public double Result
        {
            get
            {
                // The division is done in double, so -1/2 gives -0.5, and a zero denominator gives
                // infinity or NaN instead of throwing.
                return (double)Numerator / (double)Denominator;
            }
        }
    }
}
