/*
 * Pixel helpers for cropping and background removal. The two System.Drawing methods copy a
 * rectangle out of an image file, either into a bitmap of just that size or onto a white canvas of
 * full size at its original position. Both copy the source resolution and release the file before
 * returning, and the caller owns the new bitmap. The WPF methods share Monochromize, which
 * compares each pixel with the top-left one to decide between background and foreground.
 * MakeTransparent keeps foreground pixels unchanged, and MakeMonochromeTransparent recolours them.
 * Background pixels become fully transparent zero.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RFViewer
{
    internal static class ImagingHelper
    {
        public static System.Drawing.Bitmap ImageFromSelection(string currentFileName, int x, int y, int width, int height)
        {
            using (var image = System.Drawing.Image.FromFile(currentFileName))
            {
                var target = new System.Drawing.Bitmap(width, height);
                target.SetResolution(image.HorizontalResolution, image.VerticalResolution);
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(target))
                {
                    // The source rectangle (x, y, width, height) is drawn at the target's origin,
                    // so the result contains only the selected region.
                    g.DrawImage(image, 0, 0, new System.Drawing.Rectangle(x, y, width, height), System.Drawing.GraphicsUnit.Pixel);
                }

                return target;
            }
        }

        public static System.Drawing.Bitmap FullSizeImageFromSelection(string currentFileName, int x, int y, int width, int height)
        {
            using (var image = System.Drawing.Image.FromFile(currentFileName))
            {
                var target = new System.Drawing.Bitmap(image.Width, image.Height);
                target.SetResolution(image.HorizontalResolution, image.VerticalResolution);
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(target))
                {
                    // A white fill first means everything outside the selected rectangle comes out
                    // white rather than transparent.
                    g.FillRectangle(System.Drawing.Brushes.White, 0, 0, target.Width, target.Height);
                    g.DrawImage(image, x, y, new System.Drawing.Rectangle(x, y, width, height), System.Drawing.GraphicsUnit.Pixel);
                }

                return target;
            }
        }

        public static WriteableBitmap MakeTransparent(BitmapSource sourceImage)
        {
            return Monochromize(sourceImage, (dark, srcPixel) => dark ? srcPixel : 0);
        }

        public static WriteableBitmap MakeMonochromeTransparent(BitmapSource sourceImage, Color color)
        {
            // Packs the colour as A, R, G, B from high byte to low. Read as a little-endian uint,
            // this matches BGRA32 memory order.
            var monoColor = (uint)color.A << 24 | (uint)color.R << 16 | (uint)color.G << 8 | color.B;
            // The output alpha byte is the bitwise OR of the colour's alpha and the source alpha,
            // so an opaque colour always yields opaque foreground pixels.
            return Monochromize(sourceImage, (dark, srcPixel) => dark ? monoColor | (srcPixel & 0xFF000000) : 0);
        }

        private static WriteableBitmap Monochromize(BitmapSource sourceImage, Func<bool, uint, uint> getPixel)
        {
            if (sourceImage.Format != PixelFormats.Bgra32)
            {
                // WriteablePixels will not function properly for pixel widths that are not BGRA32
                sourceImage = new FormatConvertedBitmap(sourceImage, PixelFormats.Bgra32, null, 0);
            }

            var writeableBitmap = new WriteableBitmap(sourceImage.PixelWidth, sourceImage.PixelHeight, sourceImage.DpiX, sourceImage.DpiY, PixelFormats.Bgra32, null);
            var pixels = new uint[writeableBitmap.PixelWidth * writeableBitmap.PixelHeight * 4];
            var outPixels = new uint[writeableBitmap.PixelWidth * writeableBitmap.PixelHeight * 4];
            // Stride is in bytes, and BGRA32 uses 4 bytes per pixel, so one uint holds one whole
            // pixel.
            var pixelStride = writeableBitmap.PixelWidth * 4;
            sourceImage.CopyPixels(pixels, pixelStride, 0);
            // The top-left pixel is the reference background colour for the whole image.
            var corner = pixels[0];
            for (var i = 0; i < pixels.Length; ++i)
            {
                // Absolute differences from the corner for the blue, green and red channels, in
                // that order.
                var delta = new[]
                {
                    Math.Abs((int)(corner & 0xFF) - (int)(pixels[i] & 0xFF)),
                    Math.Abs((int)((corner >> 8) & 0xFF) - (int)((pixels[i] >> 8) & 0xFF)),
                    Math.Abs((int)((corner >> 16) & 0xFF) - (int)((pixels[i] >> 16) & 0xFF)),
                };
                var a = ((pixels[i] & 0xFF000000) >> 24) / 255d;
                // A pixel counts as foreground only when its alpha is above 0.25 and some channel
                // difference, scaled by alpha, exceeds 63. Against a white corner, opaque grey 200
                // (difference 55) turns transparent, while grey 180 (difference 75) is kept. At
                // half alpha, a difference of 100 scales to 50 and is dropped.
                outPixels[i] = getPixel(
                    a > 1 / 4d && (delta[0] * a > 64-1 ||
                    delta[1] * a > 64-1 ||
                    delta[2] * a > 64-1),
                    pixels[i]
                );
            }

            writeableBitmap.WritePixels(new Int32Rect(0, 0, writeableBitmap.PixelWidth, writeableBitmap.PixelHeight), outPixels, pixelStride, 0);
            return writeableBitmap;
        }
    }
}
