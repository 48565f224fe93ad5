/*
 * Renders a WPF element into a bitmap, optionally rotated, and writes bitmaps to a file through a
 * WPF encoder. GetBitmapPage swaps in a rotation LayoutTransform, lays the element out again at
 * its current actual size and renders it into a Pbgra32 target. It restores the previous transform
 * even when rendering throws. SaveUsingEncoder chains that render with SaveFrames, and
 * GetEncoderForFormat supplies the encoder from a short format key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RFViewer
{
    static class ElementRenderer
    {
        /// <summary>
        ///     Saves a <see cref="FrameworkElement"/> to a file using the given encoder.
        /// </summary>
        public static void SaveUsingEncoder(string fileName, FrameworkElement element, BitmapEncoder encoder, int pixelWidth, int pixelHeight, double dpiX, double dpiY, double rotation)
        {
            var bitmap = GetBitmapPage(element, pixelWidth, pixelHeight, dpiX, dpiY, rotation);
            SaveFrames(fileName, new[] { bitmap }, encoder);
        }

        /// <summary>
        /// Keys must match exactly and are case-sensitive. "tiffg3" and "tiffg4" select CCITT Group
        /// 3 and Group 4 TIFF compression, and any other key throws ArgumentOutOfRangeException.
        /// </summary>
        public static BitmapEncoder GetEncoderForFormat(string format)
        {
            switch (format)
            {
                case "png":
                    return new PngBitmapEncoder();
                case "jpeg":
                    return new JpegBitmapEncoder();
                case "tiffg3":
                    return new TiffBitmapEncoder {Compression = TiffCompressOption.Ccitt3};
                case "tiffg4":
                    return new TiffBitmapEncoder {Compression = TiffCompressOption.Ccitt4};
                default:
                    throw new ArgumentOutOfRangeException("format");
            }
        }

        public static RenderTargetBitmap GetBitmapPage(FrameworkElement element, int pixelWidth, int pixelHeight, double dpiX, double dpiY, double rotation)
        {
            var rotateTransform = new TransformGroup();
            rotateTransform.Children.Add(new RotateTransform(rotation));
            var oldTransform = element.LayoutTransform;
            element.LayoutTransform = rotateTransform;
            RenderTargetBitmap renderTargetBitmap;
            try
            {
                // The current rendered size is truncated to whole units and used to measure and
                // arrange the element again, so the new rotation transform takes effect before
                // rendering.
                var height = (int)element.ActualHeight;
                var width = (int)element.ActualWidth;
                element.Measure(new Size(width, height));
                element.Arrange(new Rect(new Point(0, 0), new Size(width, height)));

                element.UpdateLayout();
                // The rotation is truncated to int before the modulo. For 0 or 180 the requested
                // size and DPI are kept, while 90, -90 or 90.7 (truncated to 90) swap width with
                // height and dpiX with dpiY, giving a landscape target.
                var pageIsPortrait = (int)rotation % 180 == 0;
                renderTargetBitmap = new RenderTargetBitmap(
                    pageIsPortrait ? pixelWidth : pixelHeight,
                    pageIsPortrait ? pixelHeight : pixelWidth,
                    pageIsPortrait ? dpiX : dpiY,
                    pageIsPortrait ? dpiY : dpiX,
                    PixelFormats.Pbgra32
                );
                renderTargetBitmap.Render(element);
            }
            finally
            {
                // Restoring the old transform here leaves the on-screen element as it was, whether
                // or not rendering succeeded.
                element.LayoutTransform = oldTransform;
            }

            return renderTargetBitmap;
        }

        /// <summary>
        /// Saves a set of <see cref="BitmapSource"/> frames to a file using the given encoder.
        /// </summary>
        public static void SaveFrames(string fileName, IEnumerable<BitmapSource> bitmaps, BitmapEncoder bitmapEncoder)
        {
            // Frames are appended to the encoder passed in, so a reused encoder would also write
            // the frames of earlier calls. Several bitmaps produce a multi-frame file where the
            // format allows it, as TIFF does.
            foreach (var frame in bitmaps.Select(BitmapFrame.Create))
            {
                bitmapEncoder.Frames.Add(frame);
            }

            // File.Create overwrites an existing file at this path.
            using (var fileStream = File.Create(fileName))
            {
                bitmapEncoder.Save(fileStream);
            }
        }
    }
}
