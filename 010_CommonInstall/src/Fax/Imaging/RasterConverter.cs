/*
 * Turns raster images and text into fax-ready bitmaps and multipage TIFF files. The single-image
 * Format draws the source's content area into the padded content area of a white bitmap sized by
 * the target descriptor, then turns it to the requested rotation. The other Format overloads run
 * images, or every page of each file, through that method lazily, and either save each result to
 * its own file or write them all to one CCITT4 TIFF. FromText splits text into page bitmaps by
 * measuring how much fits on each page, and writes them as a CCITT3 TIFF.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Fax.Localization;
using ImageDescriptor = Fax.Imaging.ImageDescriptor.ImageDescriptor;

namespace Fax.Imaging
{
    public static class RasterConverter
    {
        public static Image Format(Image imageSource, FaxFormatterWork work)
        {
            // A clone is returned rather than the source, so the caller always gets its own image
            // to dispose.
            if (!work.RequiresActualWork())
                return (Image) imageSource.Clone();

            LocalizedString unsupportedRotationMessage = new LocalizedString(
                typeof (RasterConverter), "UnsupportedTargetRotation", "Rotation of {0} is not supported.", work.Rotate);

            ImageDescriptor descriptor;
            // For quarter turns the canvas is laid out in the opposite orientation, so the final
            // RotateFlip brings it back to the target shape. For example, with Clockwise90 the
            // target is rotated by 270, the content is drawn on that canvas, and the 90 degree
            // turn lands it on the target. A half turn keeps width and height, so Clockwise180
            // uses the target as is.
            switch (work.Rotate)
            {
                case Rotation.None:
                    descriptor = work.Target;
                    break;
                case Rotation.Clockwise90:
                    descriptor = work.Target.Rotate(Rotation.Clockwise270);
                    break;
                case Rotation.Clockwise180:
                    descriptor = work.Target;
                    break;
                case Rotation.Clockwise270:
                    descriptor = work.Target.Rotate(Rotation.Clockwise90);
                    break;
                default:
                    throw new NotSupportedException(unsupportedRotationMessage);
            }

            Bitmap result = new Bitmap(descriptor.PixelWidth, descriptor.PixelHeight);
            try
            {
                result.SetResolution((float) descriptor.HorizontalResolution, (float) descriptor.VerticalResolution);
                using (Graphics graphics = Graphics.FromImage(result))
                {
                    // Destination honours work.Padding while the source rectangle uses a default
                    // Border. DrawImage scales the source rectangle to fit the destination.
                    Rectangle targetImageContentArea = new Rectangle(
                        descriptor.CalculateContentPixelLeft(work.Padding),
                        descriptor.CalculateContentPixelTop(work.Padding),
                        descriptor.CalculateContentPixelWidth(work.Padding),
                        descriptor.CalculateContentPixelHeight(work.Padding));
                    
                    Rectangle sourceImageArea = new Rectangle(
                        work.Source.CalculateContentPixelLeft(default(Border)),
                        work.Source.CalculateContentPixelTop(default(Border)),
                        work.Source.CalculateContentPixelWidth(default(Border)),
                        work.Source.CalculateContentPixelHeight(default(Border)));
                    
                    // Clearing first makes the padding around the drawn content white rather than
                    // transparent.
                    graphics.Clear(Color.White);
                    graphics.DrawImage(imageSource, targetImageContentArea, sourceImageArea, GraphicsUnit.Pixel);
                }

                // Case order does not matter in C#; the default branch is reached only for a value
                // the first switch would already have rejected.
                switch (work.Rotate)
                {
                    case Rotation.Clockwise90:
                        result.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        return result;
                    case Rotation.Clockwise180:
                        result.RotateFlip(RotateFlipType.Rotate180FlipNone);
                        return result;
                    case Rotation.Clockwise270:
                        result.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        return result;
                    default:
                        throw new NotSupportedException(unsupportedRotationMessage);
                    case Rotation.None:
                        return result;
                }
            }
            catch
            {
                // Disposes the bitmap on any failure, including in DrawImage or RotateFlip, before
                // rethrowing. On success the caller owns the returned bitmap.
                result.Dispose();
                throw;
            }
        }

        public static IEnumerable<Image> Format(IEnumerable<ImageWork> sourceImages)
        {
            // Lazy: nothing is formatted until enumerated, and each enumeration creates new images
            // that the consumer must dispose.
            return sourceImages.Select(sourceImage => Format(sourceImage.Image, sourceImage.Work));
        }

        public static IEnumerable<Image> Format(IEnumerable<ImageFileWork> sourceImageFiles)
        {
            // An iterator, so files are opened only as the sequence is consumed. Pages come out in
            // file order, each formatted with its own file's work.
            foreach (var sourceImageFile in sourceImageFiles)
            {
                foreach (var page in ImageHelper.GetPages(sourceImageFile.FileName))
                {
                    var image = RasterConverter.Format(page, sourceImageFile.Work);
                    yield return image;
                }
            }
        }

        /// <summary>
        /// Wraps Format so each page after the first is disposed when the consumer asks for the
        /// next one or stops enumerating. A using on null is allowed and does nothing, so the first
        /// page is never disposed here.
        /// </summary>
        private static IEnumerable<Image> FormatDispose(IEnumerable<ImageFileWork> sourceImageFiles)
        {
            bool first = true;
            foreach (var page in Format(sourceImageFiles))
            {
                using (first ? null : page) // dispose all but the first page once the consumer moves on
                {
                    yield return page;
                }

                first = false;
            }
        }

        public static void Format(IEnumerable<ImageFileWork> sourceImageFiles,
                                  IEnumerable<string> outputImageFiles,
                                  ImageFormat format)
        {
            // Zip stops at the shorter sequence: source pages beyond the number of output names
            // are never formatted, and extra names are ignored. Each image is disposed right after
            // it is saved.
            foreach (var fileWork in Format(sourceImageFiles).Zip(outputImageFiles, (image, outputFileName) => new { image, outputFileName }))
            {
                using (fileWork.image)
                {
                    fileWork.image.Save(fileWork.outputFileName, format);
                }
            }
        }

        public static void Format(IEnumerable<ImageFileWork> sourceImageFiles, string outputTifFile)
        {
            // Pages are produced lazily through FormatDispose as CreateMultipageTiff enumerates
            // them, with CCITT4 compression and no extra property items.
            TiffImage.CreateMultipageTiff(
                outputTifFile,
                EncoderValue.CompressionCCITT4,
                new List<PropertyItem>(),
                FormatDispose(sourceImageFiles));
        }

        /// <summary>
        /// Write the supplied text to a multiple page tif image.  The text will fill the entire image specified in the target.
        /// </summary>
        /// <param name="sourceText">text to write</param>
        /// <param name="targetDescriptor">target description.  uses only the size</param>
        /// <param name="targetFile">write the image(s) to this file</param>
        /// <param name="font">use the specified font.  It is the caller's responsibility to dispose this font</param>
        public static void FromText(string sourceText, ImageDescriptor targetDescriptor, string targetFile, Font font)
        {
            // Pages are generated only while CreateMultipageTiff enumerates PaginateText, so the
            // font must stay alive until this call returns.
            TiffImage.CreateMultipageTiff(
                targetFile,
                EncoderValue.CompressionCCITT3,
                new PropertyItem[0],
                PaginateText(sourceText, font, targetDescriptor));
        }

        /// <summary>
        /// Write the supplied text to a multiple page tif image.  The text will fill the entire image specified in the target.
        /// </summary>
        /// <param name="sourceText">text to write</param>
        /// <param name="targetDescriptor">target description.  uses only the size</param>
        /// <param name="targetFile">write the image(s) to this file</param>
        public static void FromText(string sourceText, ImageDescriptor targetDescriptor, string targetFile)
        {
            // The font outlives every page, because all pagination happens inside the nested call
            // before this using block ends.
            using (Font font = new Font("Arial", 14))
            {
                FromText(sourceText, targetDescriptor, targetFile, font);
            }
        }

        private static IEnumerable<Image> PaginateText(string sourceText, Font font, ImageDescriptor targetDescriptor)
        {
            // Technically this should encapsulated in a stream delegate and disposed in an event handler that,
            // but this at least corrects the immediate resource issues.
            using (SolidBrush blackBrush = new SolidBrush(Color.Black))
            {
                // Holds the text not yet placed on a page; it shrinks by the number of characters
                // rendered on each page.
                string measurableText = sourceText;
                PointF area = new PointF(targetDescriptor.CalculateContentPixelLeft(default(Border)),
                                         targetDescriptor.CalculateContentPixelTop(default(Border)));
                SizeF areaSize = new SizeF(targetDescriptor.CalculateContentPixelWidth(default(Border)),
                                           targetDescriptor.CalculateContentPixelHeight(default(Border)));
                RectangleF printArea = new RectangleF(area, areaSize);

                // Text that is empty from the start yields no pages.
                while (measurableText.Length > 0)
                {
                    using (Bitmap result = new Bitmap(targetDescriptor.PixelWidth, targetDescriptor.PixelHeight))
                    {
                        result.SetResolution((float) targetDescriptor.HorizontalResolution,
                                             (float) targetDescriptor.VerticalResolution);

                        int rendered;
                        int linesRendered;

                        using (Graphics graphics = Graphics.FromImage(result))
                        {
                            graphics.Clear(Color.White);
                            // MeasureString and DrawString use the same size and
                            // StringFormat.GenericTypographic, so the count of characters that fit
                            // agrees with what is drawn. DrawString clips to printArea, so only
                            // those characters appear on this page.
                            graphics.MeasureString(measurableText, font, areaSize, StringFormat.GenericTypographic,
                                                   out rendered, out linesRendered);
                            graphics.DrawString(measurableText, font, blackBrush, printArea,
                                                StringFormat.GenericTypographic);
                        }

                        // A page that fits no characters would never shorten the text, and the
                        // loop would not end.
                        if (rendered == 0)
                        {
                            LocalizedString message =
                                new LocalizedString(typeof (RasterConverter), "NoTextRendered",
                                                    "No text could be fit on to the page.  Text area may be too small.");
                            throw new InvalidOperationException(message);
                        }

                        // Example: 500 characters with 180 fitting leaves the 320 characters from
                        // index 180 for the next page.
                        measurableText = measurableText.Substring(rendered);

                        // The bitmap is disposed when the consumer resumes the iterator, so each
                        // page must be fully used before the next one is requested.
                        yield return result;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pairs an in-memory image with the work that describes how to format it.
    /// </summary>
    public class ImageWork
    {
        public System.Drawing.Image Image { get; set; }
        public FaxFormatterWork Work { get; set; }
    }

    /// <summary>
    /// Pairs an image file name with the work applied to every page in that file.
    /// </summary>
    public class ImageFileWork
    {
        public string FileName { get; set; }
        public FaxFormatterWork Work { get; set; }
    }

    /// <summary>
    /// Immutable pair of horizontal and vertical values. Its default value has both set to zero.
    /// </summary>
    public struct Resolution
    {
        private readonly double horizontal;
        private readonly double vertical;

        public Resolution(double horizontal, double vertical)
        {
            this.horizontal = horizontal;
            this.vertical = vertical;
        }

        public double Vertical
        {
            get { return vertical; }
        }

        public double Horizontal
        {
            get { return horizontal; }
        }
    }
}
