/*
 * Records how one source fits one target: the possibly cropped source, the scale, rotation and
 * padding, and a quality where 1.0 is a perfect fit and 0.0 means no fit.
 */
using System;

namespace Fax.Imaging
{
    [Serializable]
    public class FaxFormatterWork
    {
        public FaxFormatterWork()
        {
            Scale = 1.0;
            Rotate = Rotation.None;
        }

        public ImageDescriptor Source { get; set; }

        public ImageDescriptor Target { get; set; }

        public double Scale { get; set; }

        public Rotation Rotate { get; set; }

        public FaxFileFormat FileFormat { get; set; }

        public FaxColorMode ColorMode { get; set; }

        public Border Padding { get; set; }

        /// <summary>
        /// Compares content pixel sizes, so a work with no scaling or rotation still needs
        /// resampling when source and target resolutions differ.
        /// </summary>
        public bool NeedsResampling
        {
            get
            {
                return (Source.CalculateContentPixelWidth() != Target.CalculateContentPixelWidth() || Source.CalculateContentPixelHeight() != Target.CalculateContentPixelHeight());
            }
        }

        /// <summary>
        /// Crop fits score between 0.75 and 1.0 and large reductions 0.5 + 0.1 × scale, so a
        /// reduction at scale 0.8 scores 0.58 and loses to any crop fit.
        /// </summary>
        public double Quality { get; set; }

        public double RotationAngle
        {
            get
            {
                switch (Rotate)
                {
                    case Rotation.None: 
                        return 0;
                    case Rotation.Clockwise90: 
                        return 90;
                    case Rotation.Clockwise180: 
                        return 180;
                    case Rotation.Clockwise270: 
                        return 270;
                    default: 
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public bool RequiresActualWork()
        {
            return Scale != 1.0 || Rotate != Rotation.None || NeedsResampling;
        }
    }
}
