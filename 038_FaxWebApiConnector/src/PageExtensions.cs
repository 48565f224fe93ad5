/*
 * Resizes document pages. Each Adjust first converts pixel counts to a requested dpi while keeping
 * the size in inches, then scales the pixels, then stores in Scale the ratio of the new width in
 * inches to the old. The list Adjust derives one factor from the widest or tallest page, so all
 * pages keep their relative sizes; the single-page Adjust fits one page on its own. Resize then
 * resamples an image to a page's adjusted size and returns PNG bytes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Fax.WebApi.Connector
{
    public static class PageExtensions
    {
        /// <summary>
        /// Throws ArgumentException when both width and height are given, and returns an empty set
        /// unchanged. With neither given, scale stays 1.0 and only the dpi conversion applies.
        /// </summary>
        public static void Adjust(this IEnumerable<IPage> pages, double? hdpi, double? vdpi, int? pixelWidth, int? pixelHeight)
        {
            if (pixelWidth.HasValue && pixelHeight.HasValue)
            {
                throw new ArgumentException("Both width and height cannot be specified: when one value is specified the other must be null.");
            }
            // The sequence is materialized so that the pages changed below are the same objects
            // read afterwards, even when the caller passes a lazy sequence.
            pages = pages.ToList();
            if (!pages.Any())
                return;

            var reference = pages.First();
            double width0 = reference.PixelWidth / reference.HorizontalResolution;
            var scale = 1.0;

            // Example: the widest page is 1728 px at 204 dpi, which is 8.47 in. A pixelWidth of
            // 864 with no hdpi gives 4.235 in and a scale of 0.5, so every page is halved.
            if (pixelWidth.HasValue)
            {
                var widest = GetWidest(pages); // pick the widest page from the list..
                double width1 = widest.PixelWidth / widest.HorizontalResolution;
                double usedHdpi = hdpi.HasValue ? hdpi.GetValueOrDefault() : widest.HorizontalResolution; // ..use the widest page's resolution if no resolution specified by the user
                double pixelW = (double)pixelWidth;
                double width2 = pixelW / usedHdpi;
                scale = width2 / width1;
            }
            else if (pixelHeight.HasValue)
            {
                var tallest = GetTallest(pages); // pick the tallest page from the list..
                double height1 = tallest.PixelHeight / tallest.VerticalResolution;
                double usedVdpi = vdpi.HasValue ? vdpi.GetValueOrDefault() : tallest.VerticalResolution;  // ..use the tallest page's resolution if no resolution specified by the user
                double pixelH = (double)pixelHeight;
                double height2 = pixelH / usedVdpi;
                scale = height2 / height1;
            }
            pages.Adjust(hdpi, vdpi, scale);

            // Measured on the first page, so dpi changes cancel out: the example above gives 0.5,
            // and every page receives this same value.
            double width3 = reference.PixelWidth / reference.HorizontalResolution;
            double finalScale = width3 / width0;
            foreach (var page in pages)
            {
                page.Scale = finalScale;
            }
        }

        public static void Adjust(this IEnumerable<IPage> pages, double? hdpi, double? vdpi, double scale)
        {
            foreach (var page in pages)
            {
                page.Adjust(hdpi, vdpi, scale);
            }
        }

        /// <summary>
        /// Converting 1728 px at 204 dpi to 100 dpi gives round(847.06) = 847 px. The scale then
        /// multiplies the converted pixels and rounds again. This overload does not set the page's
        /// Scale.
        /// </summary>
        public static void Adjust(this IPage page, double? hdpi, double? vdpi, double scale)
        {
            if (hdpi.HasValue)
            {
                page.PixelWidth = (int)Math.Round(page.PixelWidth / page.HorizontalResolution * hdpi.Value);
                page.HorizontalResolution = hdpi.Value;
            }
            if (vdpi.HasValue)
            {
                page.PixelHeight = (int)Math.Round(page.PixelHeight / page.VerticalResolution * vdpi.Value);
                page.VerticalResolution = vdpi.Value;
            }
            page.PixelWidth = (int)Math.Round(page.PixelWidth * scale);
            page.PixelHeight = (int)Math.Round(page.PixelHeight * scale);
        }

        /// <summary>
        /// The scale is derived after the dpi conversion, so the requested side is met exactly and
        /// the other side keeps the aspect ratio: a 1728 x 2200 page asked for width 864 becomes
        /// 864 x 1100. Giving both sides throws ArgumentException.
        /// </summary>
        public static void Adjust(this IPage page, double? hdpi, double? vdpi, int? pixelWidth, int? pixelHeight)
        {
            if (pixelWidth.HasValue && pixelHeight.HasValue)
            {
                throw new ArgumentException("Both width and height cannot be specified: when one value is specified the other must be null.");
            }
            double referenceWidth = page.PixelWidth / page.HorizontalResolution;
            if (hdpi.HasValue)
            {
                page.PixelWidth = (int)Math.Round(page.PixelWidth / page.HorizontalResolution * hdpi.Value);
                page.HorizontalResolution = hdpi.Value;
            }
            if (vdpi.HasValue)
            {
                page.PixelHeight = (int)Math.Round(page.PixelHeight / page.VerticalResolution * vdpi.Value);
                page.VerticalResolution = vdpi.Value;
            }
            if (pixelWidth.HasValue)
            {
                var scale = (pixelWidth.Value / (double)page.PixelWidth);
                page.PixelWidth = (int)Math.Round(page.PixelWidth * scale);
                page.PixelHeight = (int)Math.Round(page.PixelHeight * scale);
            }
            else if (pixelHeight.HasValue)
            {
                var scale = (pixelHeight.Value / (double)page.PixelHeight);
                page.PixelWidth = (int)Math.Round(page.PixelWidth * scale);
                page.PixelHeight = (int)Math.Round(page.PixelHeight * scale);
            }
            // This is the ratio of widths in inches: a pure dpi change gives about 1.0, and the
            // halving example gives 0.5.
            double finalWidth = page.PixelWidth / page.HorizontalResolution;
            page.Scale = (finalWidth / referenceWidth);
        }

        /// <summary>
        /// Compares width in inches, not in pixels. Ties keep the earliest page, and an empty
        /// sequence returns null; GetTallest does the same over height.
        /// </summary>
        public static IPage GetWidest(this IEnumerable<IPage> pages)
        {
            IPage selected = null;
            double max = -1.0;
            foreach (var page in pages)
            {
                double width = page.PixelWidth / page.HorizontalResolution;
                if (width > max)
                {
                    max = width;
                    selected = page;
                }
            }
            return selected;
        }

        public static IPage GetTallest(this IEnumerable<IPage> pages)
        {
            IPage selected = null;
            double max = -1.0;
            foreach (var page in pages)
            {
                double height = page.PixelHeight / page.VerticalResolution;
                if (height > max)
                {
                    max = height;
                    selected = page;
                }
            }
            return selected;
        }

        /// <summary>
        /// Resolutions are doubles and are compared within 0.001; integer pixel sizes must match
        /// exactly.
        /// </summary>
        public static bool IsSameSizeAndResolution(this IPage page, IPage other)
        {
            const double epsilon = 0.001;
            return (
                (Math.Abs(page.HorizontalResolution - other.HorizontalResolution) < epsilon)
                &&
                (Math.Abs(page.VerticalResolution - other.VerticalResolution) < epsilon)
                &&
                (page.PixelWidth == other.PixelWidth)
                &&
                (page.PixelHeight == other.PixelHeight)
                );
        }

        /// <summary>
        /// Decodes the bytes with System.Drawing, resamples them to the page's pixel size, records
        /// the page's dpi and encodes PNG whatever the input format was. Bytes that cannot be
        /// decoded make the Bitmap constructor throw.
        /// </summary>
        public static byte[] Resize(this IPage page, byte[] image)
        {
            using (var input = new MemoryStream(image))
            using (var src = new Bitmap(input))
            using (var dst = new Bitmap(src, page.PixelWidth, page.PixelHeight))
            {
                dst.SetResolution((float)page.HorizontalResolution, (float)page.VerticalResolution);
                using (var memoryStream = new MemoryStream())
                {
                    dst.Save(memoryStream, ImageFormat.Png);
                    // ToArray copies only the written PNG bytes, not the stream's larger internal
                    // array.
                    return memoryStream.ToArray();
                }
            }
        }
    }
}
