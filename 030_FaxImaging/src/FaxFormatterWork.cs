/*
 * Result of fitting one source to one target: the source, which may be cropped, plus the target,
 * scale, rotation, padding and quality score. FaxFormatter later adds the output color mode and
 * file format. RequiresActualWork reports whether source and target differ in scale, rotation,
 * content pixels, margins or size beyond small tolerances.
 */
using System;

namespace Fax.Imaging {
    [Serializable]
    public class FaxFormatterWork {
        public ImageDescriptor Source {
            get;
            set;
        }

        public ImageDescriptor Target {
            get;
            set;
        }

        public double Scale {
            get;
            set;
        }

        public Rotation Rotate {
            get;
            set;
        }

        public FaxFileFormat FileFormat {
            get;
            set;
        }

        public FaxColorMode ColorMode {
            get;
            set;
        }

        public Border Padding {
            get;
            set;
        }

        /// <summary>
        /// Compares content sizes in pixels, so a difference in resolution alone also counts.
        /// </summary>
        public bool NeedsResampling {
            get {
                var sourceContentWidth = Source.CalculateContentPixelWidth();
                var sourceContentHeight = Source.CalculateContentPixelHeight();
                var targetContentWidth = Target.CalculateContentPixelWidth();
                var targetContentHeight = Target.CalculateContentPixelHeight();

                return sourceContentWidth != targetContentWidth || sourceContentHeight != targetContentHeight;
            }
        }

        /// <summary>
        /// Scale 1 and no rotation mean the page is left unchanged; Quality starts at 0.
        /// </summary>
        public FaxFormatterWork() {
            Scale = 1;
            Rotate = Rotation.None;
        }

        public double Quality {
            get;
            set;
        }

        public double RotationAngle {
            get {
                switch (Rotate) {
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

        /// <summary>
        /// Scale, rotation and resampling are checked first. After that, margins may differ by up
        /// to 0.05, and the target may be up to 10 pixels larger in each dimension, before work is
        /// needed. A target that is smaller in pixels is caught only through the content-size
        /// comparison.
        /// </summary>
        public bool RequiresActualWork() {
            var result = Scale != 1 || Rotate != Rotation.None || NeedsResampling;

            if (!result) {
                result = Math.Abs(Target.Margin.Top - Source.Margin.Top) > 0.05 ||
                            Math.Abs(Target.Margin.Bottom - Source.Margin.Bottom) > 0.05 ||
                            Math.Abs(Target.Margin.Left - Source.Margin.Left) > 0.05 ||
                            Math.Abs(Target.Margin.Right - Source.Margin.Right) > 0.05 ||
                            Target.PixelHeight > Source.PixelHeight + 10 ||
                            Target.PixelWidth > Source.PixelWidth + 10;
            }
            return result;
        }
    }
}
