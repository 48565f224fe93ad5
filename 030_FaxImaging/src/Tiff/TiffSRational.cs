namespace Fax.Imaging.Tiff {
    
    
    /// <summary>
    /// Implements a TIFF rational value: its type and value are a signed rational number,
    /// i.e. <see cref="System.Int32"/>/<see cref="System.Int32"/>.
    /// </summary>
    public struct TiffSRational {
        /// <summary>
        /// Both parts are signed, so negative values keep their sign in Result.
        /// </summary>
        readonly int numerator;
        readonly int denominator;
        
        /// <summary>
        /// Initializes and returns a new <see cref="TiffSRational"/> based on
        /// the specified signed rational numerator and denominator.
        /// </summary>
        /// <param name="numerator">Numerator</param>
        /// <param name="denominator">Denominator</param>
        public TiffSRational(int numerator, int denominator) {
            this.numerator = numerator;
            this.denominator = denominator;
        }
        
        public int Numerator {
            get { return numerator; }
        }
        
        public int Denominator {
            get { return denominator; }
        }
        
        /// <summary>
        /// Computed in double; a zero denominator gives infinity or NaN rather than an exception.
        /// </summary>
        public double Result {
            get { return (double)Numerator / (double)Denominator; }
        }
    }
}
