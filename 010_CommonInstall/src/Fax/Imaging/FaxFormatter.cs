using System;
using System.Collections.Generic;
using System.Linq;

namespace Fax.Imaging
{
    /// <summary>
    /// Provides methods for resizing and cropping images to fit a specified fax format.
    /// </summary>
    public static class FaxFormatter
    {
        /// <summary>
        /// Formats all of the given source images according to the given formatter settings.
        /// </summary>
        /// <param name="sourceDescriptors">The source images to be formatted.</param>
        /// <param name="settings">The settings that describe how the images will be formatted.</param>
        /// <exception cref="ArgumentNullException"><paramref name="settings"/> is <see langword="null" />.</exception>
        /// <returns>An array containing the results from working on each image as required to format it to a fax format.</returns>
        public static FaxFormatterWork[] Format(IEnumerable<ImageDescriptor> sourceDescriptors, FaxFormatterSettings settings)
        {
            return sourceDescriptors.Select(source => Format(source, settings)).ToArray();
        }

        /// <summary>
        /// Formats the given source image according to the given formatter settings.
        /// </summary>
        /// <param name="source">The source image to be formatted.</param>
        /// <param name="settings">The settings that describe how the image will be formatted.</param>
        /// <exception cref="ArgumentNullException"><paramref name="settings"/> is <see langword="null" />.</exception>
        /// <exception cref="InvalidOperationException"><paramref name="settings"/> does not contain any targets.</exception>
        /// <returns>An object containing the result from working on the given image as required to format it to the given fax format.</returns>
        public static FaxFormatterWork Format(ImageDescriptor source, FaxFormatterSettings settings)
        {
            if (settings == null) 
                throw new ArgumentNullException("settings");

            if (settings.AvailableTargets.Count == 0) 
                throw new InvalidOperationException((string)new Localization.LocalizedString(typeof(FaxFormatter), "NoTargets", "At least one target must be defined in the settings."));

            var foundFormats = new List<FaxFormatterWork>();
            foreach (var target in settings.AvailableTargets)
            {
                // A per-target setting replaces the shared auto-fit settings entirely; the two are
                // not merged.
                var faxSettings = target.CustomAutoFitSettings ?? settings.AutoFitSettings;
                var format = AutoFit(source, target.Target, faxSettings);

                foundFormats.Add(format);

                // Stops trying further targets once one fits without loss, so later targets are
                // never evaluated and earlier targets take precedence.
                if (format.Quality >= 1.0) // existing fax is perfect.
                    break;
            }

            // Picks the highest quality among the targets tried; on equal quality,
            // OrderByDescending is stable, so the earlier target in AvailableTargets wins.
            var success = foundFormats.OrderByDescending(b => b.Quality).First();
            if (success.Quality <= 0.0) 
                throw new InvalidOperationException((string)new Localization.LocalizedString(typeof(FaxFormatter), "CannotBeFormattedException", "The source image cannot be formatted to one of the specified formats via the given methods."));

            // Options are applied only after the best target is chosen, so they never affect which
            // target wins.
            ApplyOptions(success, settings.Options);

            success.ColorMode = settings.ColorMode;
            success.FileFormat = settings.FileFormat;

            return success;
        }

        private static void ApplyOptions(FaxFormatterWork work, FaxFormatterOptions options)
        {
            if (work == null) throw new ArgumentNullException("work");
            if (work.Quality <= 0.0) throw new ArgumentException("work");

            // Options only act on work that was not already scaled; a reduced result keeps the
            // scale that auto-fit gave it.
            if (work.Scale == 1.0)
            {
                if (options.StretchToFill)
                {
                    // Stretching replaces the unit scale with one that fits the source content
                    // into the target content, scaling up when the source is smaller.
                    work.Scale = CalculateScaleToFit(work.Source.GetContentArea(), work.Target.GetContentArea());
                }
                else if (options.HorizontalAlignment != HorizontalAlignment.Left)
                {
                    throw new NotImplementedException();
                }
                else if (options.VerticalAlignment != VerticalAlignment.Top)
                {
                    throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Calculates the nearest, best fit for the source image to the target image.
        /// </summary>
        public static FaxFormatterWork AutoFit(ImageDescriptor source, ImageDescriptor target, FaxFormatterAutoFitSettings autoFitSettings)
        {
            if (autoFitSettings == null) throw new ArgumentNullException("autoFitSettings");

            // Rotation is only attempted when the unrotated fit is imperfect, and it must score
            // strictly higher to be kept, so ties keep the unrotated result.
            var work = AutoFitWithoutRotation(source, target, autoFitSettings);

            // try rotating by 90 degrees clockwise
            if (work.Quality < 1.0 && autoFitSettings.AllowRotateToFit)
            {
                var rotatedSourceArea = source.Rotate(Rotation.Clockwise90);

                var rotatedWork = AutoFitWithoutRotation(rotatedSourceArea, target, autoFitSettings);
                if (rotatedWork.Quality > work.Quality)
                {
                    // The fit was computed on a rotated copy; rotating it back by 270 restores the
                    // source orientation while Rotate records that it is displayed rotated.
                    rotatedWork.Source = rotatedWork.Source.Rotate(Rotation.Clockwise270);
                    work = rotatedWork;

                    // mark the image as displayed rotated by 90 degrees
                    work.Rotate = Rotation.Clockwise90;

                    // resize the padding to reflect change to rotated displaying of image
                    work.Padding = new Border(work.Padding.Bottom, work.Padding.Left, work.Padding.Top, work.Padding.Right);
                }
            }

            return work;
        }

        private static FaxFormatterWork AutoFitWithoutRotation(ImageDescriptor source, ImageDescriptor target, FaxFormatterAutoFitSettings autoFitSettings)
        {
            var work = new FaxFormatterWork { Source = source, Target = target };

            var effectiveSource = source.GetContentArea();
            var effectiveTarget = target.GetContentArea();

            // convert widths and heights to 2 decimal place floor values
            double effectiveSourceWidth = Math.Floor(effectiveSource.Width * 100) / 100;
            double effectiveSourceHeight = Math.Floor(effectiveSource.Height * 100) / 100;

            if (effectiveSourceWidth <= effectiveTarget.Width && effectiveSourceHeight <= effectiveTarget.Height)
            {
                work.Quality = 1.0;

                // add an padding border that centers the image in the target area
                double heightMargin = (effectiveTarget.height - effectiveSource.height) / 2.0;
                double widthMargin = (effectiveTarget.width - effectiveSource.width) / 2.0;
                work.Padding = new Border(widthMargin, heightMargin, widthMargin, heightMargin);
            }
            else
            {
                double cropWidth = effectiveSource.Width - effectiveTarget.Width;
                double cropHeight = effectiveSource.Height - effectiveTarget.Height;
                
                // Differences are in content-area units, and a negative difference means that axis
                // already fits.
                var fitsWithSlightCroppingOnly = cropWidth <= autoFitSettings.SlightCroppingLimit && cropHeight <= autoFitSettings.SlightCroppingLimit;
                var isConsideredCroppingAtAll = autoFitSettings.AllowCroppingToFit || (autoFitSettings.AllowSlightCroppingToFit && fitsWithSlightCroppingOnly);

                if (isConsideredCroppingAtAll)
                {
                    var crop = CalculateCropping(cropWidth, autoFitSettings.HorizontalCroppping, cropHeight, autoFitSettings.VerticalCropping);
                    work.Source = new ImageDescriptor(source, crop);

                    // the fewer the delta, the better the quality.
                    if (fitsWithSlightCroppingOnly)
                    {
                        // Cropping within the slight limit scores as a perfect fit, so it beats
                        // any reduction.
                        work.Quality = 1.0;
                    }
                    else
                    {
                        // Each axis adds up to 0.125, reduced by the fraction cropped, so crop
                        // results score between 0.75 and 1.0; for example, cropping 1 off an
                        // extent of 10 on one axis only gives 0.75 + 0.1125 + 0.125 = 0.9875.
                        Func<double, double, double> adjustToMaximumQuality = (difference, extent) => ((1.0 - Math.Max(0, difference) / extent) * 0.125);
                        work.Quality = 0.75 + adjustToMaximumQuality(cropWidth, Math.Max(effectiveTarget.Width, effectiveSource.Width)) + adjustToMaximumQuality(cropHeight, Math.Max(effectiveTarget.Height, effectiveSource.Height));
                    }
                }
                else
                {
                    // Reduction is considered only when cropping is not allowed, so a crop result
                    // hides any reduction result for the same target.
                    double scale = CalculateScaleToFit(effectiveSource, effectiveTarget);
                    var fitsWithSlightReductionOnly = (1.0 - scale) <= autoFitSettings.SlightReductionLimit;
                    var isConsideredReducingAtAll = autoFitSettings.AllowReductionToFit || (autoFitSettings.AllowSlightReductionToFit && fitsWithSlightReductionOnly);

                    if (isConsideredReducingAtAll)
                    {
                        work.Scale = scale;

                        if (fitsWithSlightReductionOnly)
                        {
                            work.Quality = 1.0;
                        }
                        else
                        {
                            // we are going to 'give it a try' by reducing image
                            work.Quality = 0.5 + (0.1 * scale);
                        }
                    }
                    else
                    {
                        // the image just won't fit this auto-fit setting
                        work.Quality = 0.0;
                    }
                }
            }

            return work;
        }

        private static Border CalculateCropping(double cropWidth, HorizontalCrop horizontalCrop, double cropHeight, VerticalCrop verticalCrop)
        {
            double cropLeft = 0.0, cropRight = 0.0, cropTop = 0.0, cropBottom = 0.0;
            switch (horizontalCrop)
            {
                case HorizontalCrop.Left:
                    cropLeft = cropWidth;
                    break;
                case HorizontalCrop.Right:
                    cropRight = cropWidth;
                    break;
                case HorizontalCrop.Both:
                    cropLeft = cropWidth / 2.0;
                    cropRight = cropWidth / 2.0;
                    break;
                default: 
                    throw new ArgumentOutOfRangeException();
            }

            switch (verticalCrop)
            {
                case VerticalCrop.Top:
                    cropTop = cropHeight;
                    break;
                case VerticalCrop.Bottom:
                    cropBottom = cropHeight;
                    break;
                case VerticalCrop.Both:
                    cropTop = cropHeight / 2.0;
                    cropBottom = cropHeight / 2.0;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // A negative difference on an axis that already fits is clamped to zero, so that axis
            // is never padded by the crop.
            return new Border(Math.Max(0, cropLeft), Math.Max(0, cropTop), Math.Max(0, cropRight), Math.Max(0, cropBottom));
        }

        private static double CalculateScaleToFit(ImageDescriptor source, ImageDescriptor target)
        {
            var success = 1.0;

            // Equal sizes keep a scale of 1.0. Of the two candidate scales, width is preferred; if
            // neither fits, 1.0 is returned.
            if (source.Width != target.Width || source.Height != target.Height)
            {
                // if width or height is greater then scale down
                if (source.Width > target.Width || source.Height > target.Height)
                {
                    double? scaleToWidth = target.Width / source.Width;
                    // Scales above 1.0 are rejected here because this branch only shrinks.
                    if (scaleToWidth > 1.0 || scaleToWidth * source.Height > target.Height)
                    {
                        // at this scale, height doesn't fit
                        scaleToWidth = null;
                    }

                    double? scaleToHeight = target.Height / source.Height;
                    if (scaleToHeight > 1.0 || scaleToHeight * source.Width > target.Width)
                    {
                        // at this scale, width doesn't fit
                        scaleToHeight = null;
                    }

                    if (scaleToWidth != null)
                    {
                        success = scaleToWidth.Value;
                    }
                    else if (scaleToHeight != null)
                    {
                        success = scaleToHeight.Value;
                    }
                }
                else
                {
                    // otherwise scale up
                    double? scaleToWidth = target.Width / source.Width;
                    if (scaleToWidth * source.Height > target.Height)
                    {
                        // at this scale, height doesn't fit
                        scaleToWidth = null;
                    }

                    double? scaleToHeight = target.Height / source.Height;
                    if (scaleToHeight * source.Width > target.Width)
                    {
                        // at this scale, width doesn't fit
                        scaleToHeight = null;
                    }

                    if (scaleToWidth != null)
                    {
                        success = scaleToWidth.Value;
                    }
                    else if (scaleToHeight != null)
                    {
                        success = scaleToHeight.Value;
                    }
                }
            }
            return success;
        }
    }
}
