/*
 * Chooses how to fit a source page onto one of several fax page targets. Format walks the targets
 * in list order and asks AutoFit for a scored candidate for each one, using that target's own
 * auto-fit settings when it has them. It stops at the first candidate with quality 1 and keeps the
 * highest-scoring candidate. AutoFit tries the source as given and, when that is not perfect and
 * rotation is allowed, turned 90 degrees. AutoFitWithoutRotation chooses between fitting
 * unchanged, cropping and scaling down, and scores the result between 0 and 1. The chosen work
 * then receives the options, color mode and file format from the settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fax.Localization;

namespace Fax.Imaging {
    public static class FaxFormatter {
        /// <summary>
        /// Each source is formatted independently, and ToArray runs them all at once. A source that
        /// cannot be fitted throws, and no array is returned.
        /// </summary>
        public static FaxFormatterWork[] Format(IEnumerable<ImageDescriptor> sourceDescriptors, FaxFormatterSettings settings) {
            return sourceDescriptors.Select(source => Format(source, settings)).ToArray();
        }

        public static FaxFormatterWork Format(ImageDescriptor source, FaxFormatterSettings settings) {
            if (settings == null) {
                throw new ArgumentNullException("settings");
            }

            // With no targets the result list would be empty, so there would be nothing to choose
            // from below.
            if (settings.AvailableTargets.Count == 0) {
                throw new InvalidOperationException((string) new LocalizedString(typeof(FaxFormatter), "NoTargets", "At least one target must be defined in the settings."));
            }

            var results = new List<FaxFormatterWork>();

            foreach (var currentTarget in settings.AvailableTargets) {
                // Per-target settings replace the shared settings as a whole object, not field by
                // field.
                var currentAutoFitSettings = currentTarget.CustomAutoFitSettings ?? settings.AutoFitSettings;

                var candidate = AutoFit(source, currentTarget.Target, currentAutoFitSettings);
                results.Add(candidate);

                // Let's stop if the candidate is good enough already.
                if (candidate.Quality >= 1) {
                    break;
                }
            }

            // OrderByDescending is a stable sort, so when qualities are equal the target that came
            // earlier in the list wins.
            var bestResult = results.OrderByDescending(b => b.Quality).First();

            // A best quality of 0 means every target that was tried refused both cropping and
            // reduction.
            if (bestResult.Quality <= 0) {
                throw new InvalidOperationException((string) new LocalizedString(typeof(FaxFormatter), "CannotBeFormattedException", "The source image cannot be formatted to one of the specified formats via the given methods."));
            }

            // ApplyOptions rejects work of quality 0, which the check above already excludes.
            ApplyOptions(bestResult, settings.Options);
            bestResult.ColorMode = settings.ColorMode;
            bestResult.FileFormat = settings.FileFormat;

            return bestResult;
        }

        /// <summary>
        /// Acts only when the chosen work is unscaled, that is Scale is exactly 1. With
        /// StretchToFill, it replaces the scale with the factor that enlarges the source content
        /// area to fill the target content area.
        /// </summary>
        private static void ApplyOptions(FaxFormatterWork work, FaxFormatterOptions options) {
            if (work == null) {
                throw new ArgumentNullException("work");
            }

            if (work.Quality <= 0) {
                throw new ArgumentException("work");
            }

            // To implement options via the padding, the picture must fit at 100%:
            if (work.Scale == 1) {
                if (options.StretchToFill) {
                    work.Scale = CalculateScaleToFit(work.Source.GetContentArea(), work.Target.GetContentArea());
                } else if (options.HorizontalAlignment != HorizontalAlignment.Left) {
                    // Not implemented currently
                    throw new NotImplementedException();
                } else if (options.VerticalAlignment != VerticalAlignment.Top) {
                    // Not implemented currently:
                    throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Rotation is tried only when the plain fit is not perfect and AllowRotateToFit is set.
        /// The rotated result is kept only if it scores strictly higher, so a tie keeps the
        /// unrotated result.
        /// </summary>
        public static FaxFormatterWork AutoFit(ImageDescriptor source, ImageDescriptor target, FaxFormatterAutoFitSettings autoFitSettings) {
            if (autoFitSettings == null) {
                throw new ArgumentNullException("autoFitSettings");
            }

            var resultWithoutRotation = AutoFitWithoutRotation(source, target, autoFitSettings);

            if (resultWithoutRotation.Quality < 1 && autoFitSettings.AllowRotateToFit) {
                // Turning the source 90 degrees swaps its width and height before the same fitting
                // runs again.
                var rotatedSource = source.Rotate(Rotation.Clockwise90);
                var resultWithRotation = AutoFitWithoutRotation(rotatedSource, target, autoFitSettings);

                if (resultWithRotation.Quality > resultWithoutRotation.Quality) {
                    // The Source, including any cropping, is turned back with 270 so it describes
                    // the page as supplied. The turn still needed is carried in Rotate instead.
                    resultWithRotation.Source = resultWithRotation.Source.Rotate(Rotation.Clockwise270);
                    resultWithoutRotation = resultWithRotation;
                    // The padding rebuild below matches Padding.Rotate(Rotation.Clockwise90).
                    resultWithoutRotation.Rotate = Rotation.Clockwise90;

                    // Turning back the padding:
                    resultWithoutRotation.Padding = new Border(
                        resultWithoutRotation.Padding.Bottom,
                        resultWithoutRotation.Padding.Left,
                        resultWithoutRotation.Padding.Top,
                        resultWithoutRotation.Padding.Right);
                }
            }

            return resultWithoutRotation;
        }

        /// <summary>
        /// Tries three outcomes in order. First, the content fits as it is: quality 1 with centred
        /// padding. Second, cropping, if fully allowed or if both overhangs are within the slight
        /// limit. Third, scaling down, if fully allowed or if the reduction is within the slight
        /// limit. If none applies, quality is 0.
        /// </summary>
        private static FaxFormatterWork AutoFitWithoutRotation(ImageDescriptor source, ImageDescriptor target, FaxFormatterAutoFitSettings autoFitSettings) {
            var result = new FaxFormatterWork {
                Source = source, Target = target
            };

            var sourceContent = source.GetContentArea();
            var targetContent = target.GetContentArea();

            // The source size is cut down to two decimals before the fit test. So 8.2699 against a
            // target of 8.26 becomes 8.26 and still counts as fitting.
            var contentWidth = Math.Floor(sourceContent.Width * 100) / 100;
            var contentHeight = Math.Floor(sourceContent.Height * 100) / 100;

            // If the source already fits, there is no more work to do:
            if (contentWidth <= targetContent.Width && contentHeight <= targetContent.Height) {
                result.Quality = 1;
                // The spare room is split equally between the two sides. It uses the sizes before
                // truncation, so in the case above the padding is (8.26 - 8.2699) / 2, about
                // -0.005.
                var paddingHeight = (targetContent.height - sourceContent.height) / 2;
                var paddingWidth = (targetContent.width - sourceContent.width) / 2;
                result.Padding = new Border(paddingWidth, paddingHeight, paddingWidth, paddingHeight);
            } else {
                // Ok we cannot scale the margin down maybe cutting off a little bit. lets try
                var cropWidth = sourceContent.Width - targetContent.Width;
                // One overhang is negative when only the other dimension is too large.
                // CalculateCropping turns negative crops into 0.
                var cropHeight = sourceContent.Height - targetContent.Height;

                // A negative overhang always passes this limit test. The limit is in the same unit
                // as the content sizes.
                var correctSlightCropping = cropWidth <= autoFitSettings.SlightCroppingLimit && cropHeight <= autoFitSettings.SlightCroppingLimit;
                // When AllowCroppingToFit is set, this branch is always taken, so scaling is never
                // tried.
                var tryCropping = autoFitSettings.AllowCroppingToFit || (autoFitSettings.AllowSlightCroppingToFit && correctSlightCropping);
                if (tryCropping) {
                    var cropping = CalculateCropping(cropWidth, autoFitSettings.HorizontalCroppping, cropHeight, autoFitSettings.VerticalCropping);
                    result.Source = new ImageDescriptor(source, cropping);

                    if (correctSlightCropping) {
                        // A crop within the slight limits scores as perfect, even when full
                        // cropping was also allowed.
                        result.Quality = 1;
                    } else {
                        // Each dimension loses up to 0.125, in proportion to the cropped share of
                        // the larger extent. Example: cropping 1 off a width of 10 with no height
                        // overhang gives 0.75 + 0.9 × 0.125 + 0.125 = 0.9875.
                        Func<double, double, double> partCalculation = (difference, extent) => (1 - Math.Max(0, difference) / extent) * 0.125;

                        result.Quality = 0.75 + partCalculation(cropWidth, Math.Max(targetContent.Width, sourceContent.Width)) + partCalculation(cropHeight, Math.Max(targetContent.Height, sourceContent.Height));
                    }
                } else {
                    // The scale is uniform, so the aspect ratio is kept. needSlightScaling holds
                    // when 1 minus scale is at most the limit, for example scale 0.985 with the
                    // default limit of 0.02.
                    var scale = CalculateScaleToFit(sourceContent, targetContent);
                    var needSlightScaling = 1.0 - scale <= autoFitSettings.SlightReductionLimit;
                    var trySlightScaling = autoFitSettings.AllowSlightReductionToFit && needSlightScaling;
                    if (autoFitSettings.AllowReductionToFit || trySlightScaling) {
                        result.Scale = scale;

                        if (needSlightScaling) {
                            result.Quality = 1;
                        } else {
                            // A full reduction scores between 0.5 and 0.6, so any cropping result
                            // on another target outranks it. Example: scale 0.7 gives 0.57.
                            result.Quality = 0.5 + 0.1 * scale;
                        }
                    } else {
                        // Quality 0 marks this target as unusable. Format throws only if every
                        // target it tried ends at 0.
                        result.Quality = 0.0;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Puts the whole overhang on the chosen side, or splits it evenly for Both. Negative
        /// overhangs, where that dimension already fits, become 0. Enum values outside the listed
        /// ones throw.
        /// </summary>
        private static Border CalculateCropping(double cropWidth, HorizontalCrop horizontalCrop, double cropHeight, VerticalCrop verticalCrop) {
            var left = 0.0;
            var right = 0.0;
            var top = 0.0;
            var bottom = 0.0;

            switch (horizontalCrop) {
                case HorizontalCrop.Left:
                    left = cropWidth;
                    break;

                case HorizontalCrop.Right:
                    right = cropWidth;
                    break;

                case HorizontalCrop.Both:
                    left = cropWidth / 2;
                    right = cropWidth / 2;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            switch (verticalCrop) {
                case VerticalCrop.Top:
                    top = cropHeight;
                    break;

                case VerticalCrop.Bottom:
                    bottom = cropHeight;
                    break;

                case VerticalCrop.Both:
                    top = cropHeight / 2;
                    bottom = cropHeight / 2;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            return new Border(Math.Max(0, left), Math.Max(0, top), Math.Max(0, right), Math.Max(0, bottom));
        }

        /// <summary>
        /// Returns 1 when the sizes match. Otherwise it tries the width ratio and keeps it if the
        /// scaled height fits, then the height ratio. When shrinking, a ratio above 1 is rejected.
        /// Example: source 200×100 into 100×100 gives a width ratio of 0.5, and the height becomes
        /// 50, which fits.
        /// </summary>
        private static double CalculateScaleToFit(ImageDescriptor source, ImageDescriptor target) {
            var scale = 1.0;

            if (source.Width != target.Width || source.Height != target.Height) {
                var horizontalScale = (double?) null;
                var verticalScale = (double?) null;

                if (source.Width > target.Width || source.Height > target.Height) {
                    horizontalScale = target.Width / source.Width;
                    if (horizontalScale > 1 || horizontalScale * source.Height > target.Height) {
                        horizontalScale = null;
                    }

                    verticalScale = target.Height / source.Height;
                    if (verticalScale > 1.0 || verticalScale * source.Width > target.Width) {
                        verticalScale = null;
                    }
                } else {
                    horizontalScale = target.Width / source.Width;
                    if (horizontalScale * source.Height > target.Height) {
                        horizontalScale = null;
                    }

                    verticalScale = target.Height / source.Height;
                    if (verticalScale * source.Width > target.Width) {
                        verticalScale = null;
                    }
                }

                if (horizontalScale.HasValue) {
                    scale = horizontalScale.Value;
                } else if (verticalScale.HasValue) {
                    scale = verticalScale.Value;
                }
            }

            return scale;
        }
    }
}
