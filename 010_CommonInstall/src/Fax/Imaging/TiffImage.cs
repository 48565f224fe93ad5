using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Fax.Diagnostics;
using Fax.Localization;
using Fax.Imaging.Tiff;
using Fax.IO;

namespace Fax.Imaging
{
    /// <summary>
    /// Represents a color Tiff image.
    /// </summary>
    public class TiffImage : IDisposable
    {
        /// <summary>
        /// Represents a manager for logging.
        /// </summary>
        private static readonly Log Log = new Log("TiffImageClass", "Log for TiffImage.cs.");

        /// <summary>
        /// Underlying Image type.
        /// </summary>
        private Image internalImage;

        #region Constructor(s)

        /// <summary>
        /// Represents the <see cref="PropertyItem"/> tags that will be added when saving the image.
        /// </summary>
        private readonly List<PropertyItem> tags = new List<PropertyItem>();

        /// <summary>
        /// Create tiff from image.
        /// </summary>
        /// <param name="image">Raw image.</param>
        public TiffImage(Image image)
        {
            // The image is not copied, and Dispose disposes it, so this instance takes ownership.
            internalImage = image;
        }

        #endregion

        #region Static methods.  .Net Version that has support for multipage tiffs is static so these are created to make use.

        /// <summary>
        /// Loads Image from file.
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static TiffImage Load(string file)
        {
            // GDI+ keeps the file open until the image is disposed.
            return new TiffImage(Image.FromFile(file));
        }

        /// <summary>
        /// Loads Image from stream.
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static TiffImage Load(Stream stream)
        {
            // GDI+ requires the stream to stay open for as long as the image is alive.
            return new TiffImage(Image.FromStream(stream));
        }

        /// <summary>
        /// Gets the number of pages in the image.
        /// </summary>
        /// <returns>Number of pages in the image</returns>
        public int GetPageCount()
        {
            // Counts along the page dimension only, whereas Pages switches to the time dimension
            // for GIF.
            return internalImage.GetFrameCount(FrameDimension.Page);
        }

        /// <summary>
        /// Gets the number of pages in the image
        /// </summary>
        /// <param name="filename">File location</param>
        /// <returns>Number of pages in the image</returns>
        public static int GetPageCount(string filename)
        {
            return Imaging.Tiff.TiffHelper.GetImageCount(filename);
        }

        /// <summary>
        /// Gets Image codec
        /// </summary>
        /// <param name="mimeType">mine type required.</param>
        /// <returns>Image Codec</returns>
        public static ImageCodecInfo GetTiffCodec(string mimeType)
        {
            // Returns the last encoder with a matching MIME type, or null if none matches.
            ImageCodecInfo result = null;
            foreach (ImageCodecInfo ici in ImageCodecInfo.GetImageEncoders())
                if (ici.MimeType == mimeType)
                    result = ici;
            return result;
        }

        /// <summary>
        /// Gets the compression for a bitmap
        /// </summary>
        /// <param name="bitmap">the bitmap to get the compression from</param>
        /// <returns>the EncoderValue for the compression</returns>
        public static EncoderValue GetCompression(Image bitmap)
        {
            int[] bitmapPropertiesIds = bitmap.PropertyIdList;
            // 0x103 is the TIFF Compression tag (259). If it is absent, the TIFF default applies,
            // which is uncompressed.
            int index = Array.IndexOf(bitmapPropertiesIds, 0x103);
            if (index < 0)
                return EncoderValue.CompressionNone;
            PropertyItem[] bitmapProperties = bitmap.PropertyItems;
            // TIFF compression codes differ from the EncoderValue numbering.
            ushort compressionTag = BitConverter.ToUInt16(bitmapProperties[index].Value, 0);
            switch (compressionTag)
            {
                case 1:
                    return EncoderValue.CompressionNone;
                case 2:
                    return EncoderValue.CompressionRle;
                case 3:
                    return EncoderValue.CompressionCCITT3;
                case 4:
                    return EncoderValue.CompressionCCITT4;
                case 5:
                    return EncoderValue.CompressionLZW;
                default:
                    // Codes other than 1 to 5 are passed through as raw numbers, with no mapping
                    // to EncoderValue.
                    return (EncoderValue)compressionTag;
            }
        }

        #endregion

        #region Iterate all pages.

        /// <summary>
        /// Gets a <see cref="PropertyItem"/> tag in bytes.
        /// </summary>
        /// <param name="id">tag id.</param>
        /// <param name="value">tag value.</param>
        /// <returns>tag as bytes.</returns>
        private static PropertyItem CreateTag(int id, ulong value)
        {
            // PropertyItem has no public constructor, so it is created through reflection.
            PropertyItem tag = (PropertyItem)Activator.CreateInstance(typeof(PropertyItem), true);
            tag.Id = id;
            // Type 4 is TIFF LONG. Value holds the 8 little-endian bytes of the ulong, but Len 4
            // limits it to the low 32 bits; for example, 300 becomes 2C 01 00 00.
            tag.Len = 4;
            tag.Type = 4;
            using (MemoryStream ms = new MemoryStream(4))
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    bw.Write(value);
                    tag.Value = ms.GetBuffer();
                    return tag;
                }
            }
        }

        /// <summary>
        /// Gets the tiff pages as an <see cref="IEnumerable{T}"/>.
        /// </summary>
        public IEnumerable<Image> Pages
        {
            // Every element is the same Image object with a different active frame. Use each page
            // before advancing, and never dispose it.
            get { return PageIterator(internalImage); }
        }

        /// <summary>
        /// Gets a tiff images pages
        /// </summary>
        /// <param name="image">Image to get pages from</param>
        /// <returns>an iterable of pages from the image</returns>
        private static IEnumerable<Image> PageIterator(Image image)
        {
            // GIF stores its frames on the time dimension; every other format uses pages.
            var dimension = image.RawFormat.Guid == ImageFormat.Gif.Guid ? FrameDimension.Time : FrameDimension.Page;
            int frameCount = image.GetFrameCount(dimension);
            for (int frame = 0; frame < frameCount; frame++)
            {
                // This changes the shared image's active frame, so two enumerations running at
                // once would interfere.
                image.SelectActiveFrame(dimension, frame);
                yield return image;
            }
        }

        /// <summary>
        /// Iterates pages for all images files provided.
        /// </summary>
        /// <param name="files">Files to loop through.</param>
        /// <returns>Page iterator for each file</returns>
        private static IEnumerable<Image> FilesPageIterator(IEnumerable<string> files)
        {
            // Files are opened lazily, one at a time. The first file's image is left undisposed
            // here, because the save loop keeps it as the target for SaveAdd and disposes it
            // itself.
            bool firstFile = true;
            foreach (var file in files.Select(Image.FromFile))
            {
                // Later files are disposed once all their pages have been yielded and added.
                // Ending the enumeration early disposes the current file through the using.
                var previousImage = firstFile ? null : file;
                using (previousImage)
                {
                    foreach (var page in PageIterator(file))
                    {
                        yield return page;
                    }
                }

                firstFile = false;
            }
        }

        #endregion

        /// <summary>
        /// Save multipage tiff file.
        /// </summary>
        /// <param name="files">Files to combine.</param>
        /// <param name="outputFilename">Output file name '\\machine\folder\file.tif' or 'c:\tiff\file.tif'.</param>
        /// <param name="encoding">Encoding to use when outputMultipageTiff file.</param>
        /// <returns>Number of pages in combined Tiffs.</returns>
        public static int CreateMultipageTiff(ICollection<string> files, string outputFilename, EncoderValue encoding = EncoderValue.CompressionCCITT4)
        {
            if (files.Count == 0)
            {
                throw new ArgumentException((string)new LocalizedString(typeof(TiffImage), "FilesRequiredToCreateMPTIFF", "There must be at least one file."), "files");
            }

            // Compares the name strings ordinally, ignoring case.
            if (files.FirstOrDefault(fileName => string.Compare(fileName, outputFilename, StringComparison.OrdinalIgnoreCase) == 0) != null)
            {
                throw new InvalidOperationException((string)new LocalizedString(typeof(TiffImage), "tiffFileSame", "The output filename cannot be the same as the input filename to avoid read/write conflicts."));
            }

            // disposePages is true, so the first file's image, which FilesPageIterator leaves
            // open, gets disposed.
            return CreateMultipageTiff(outputFilename, encoding, new List<PropertyItem>(), FilesPageIterator(files));
        }

        /// <summary>
        /// Save the Tiff image to a file.
        /// </summary>
        /// <param name="outputFilename">Output file name '\\machine\folder\file.tif' or 'c:\tiff\file.tif'.</param>
        /// <param name="compression">The type of compression to use.</param>
        /// <returns>Number of pages in combined Tiff.</returns>
        public int Save(string outputFilename, EncoderValue compression)
        {
            // The pages belong to internalImage, so they must not be disposed. The stored tags are
            // applied to every page.
            return CreateMultipageTiff(outputFilename, compression, tags, Pages, false);
        }

        /// <summary>
        /// Save the Tiff image to a file
        /// </summary>
        /// <param name="image">The image to save</param>
        /// <param name="outputFilename">Output file name '\\machine\folder\file.tif' or 'c:\tiff\file.tif'.</param>
        /// <param name="compression">The type of compression to use.</param>
        /// <returns>The number of pages saved</returns>
        public static int Save(Image image, string outputFilename, EncoderValue compression)
        {
            // The caller keeps ownership of the image.
            return CreateMultipageTiff(outputFilename, compression, new PropertyItem[] { }, new Image[] { image }, false);
        }

        /// <summary>
        /// Creates a multipage tiff from a list of tiff images as bytes.
        /// </summary>
        /// <param name="outputFilename">The file name to save to.</param>
        /// <param name="compression">Compression format.</param>
        /// <param name="tags">The tag <see cref="List{T}"/> to use when saving tiff.</param>
        /// <param name="pagesToEnumerate"> <see cref="IEnumerable{T}"/> of <see cref="Image"/> to use when saving the combined </param>
        /// <returns>Number of pages added to tiff.</returns>
        public static int CreateMultipageTiff(string outputFilename, EncoderValue compression, IEnumerable<PropertyItem> tags, IEnumerable<Image> pagesToEnumerate)
        {
            // The caller's first page image is disposed once the save ends.
            return CreateMultipageTiff(outputFilename, compression, tags, pagesToEnumerate, true);
        }

        /// <summary>
        /// Creates a multipage tiff, optionally leaving the enumerated source pages undisposed.
        /// </summary>
        private static int CreateMultipageTiff(string outputFilename, EncoderValue compression, IEnumerable<PropertyItem> tags, IEnumerable<Image> pagesToEnumerate, bool disposePages)
        {
            var start = DateTime.UtcNow;
            // GDI+ multipage sequence: Save with MultiFrame for the first page, SaveAdd with
            // FrameDimensionPage for each later page, then a SaveAdd with Flush to finish.
            var firstParams = new EncoderParameters(2);
            var multipageIntermediateParams = new EncoderParameters(2);
            var multipageFinalParams = new EncoderParameters(1);
            var codecInfo = GetTiffCodec("image/tiff");

            if (codecInfo == null)
            {
                throw new InvalidOperationException((string)new LocalizedString(typeof(TiffImage), "tiffCodec", "Cannot load TIFF codec for creating multipage tiffs."));
            }

            firstParams.Param[0] = new EncoderParameter(Encoder.SaveFlag, (Int32)EncoderValue.MultiFrame);
            firstParams.Param[1] = new EncoderParameter(Encoder.Compression, (Int32)compression);
            multipageIntermediateParams.Param[0] = new EncoderParameter(Encoder.SaveFlag, (Int32)EncoderValue.FrameDimensionPage);
            multipageIntermediateParams.Param[1] = new EncoderParameter(Encoder.Compression, (Int32)compression);
            multipageFinalParams.Param[0] = new EncoderParameter(Encoder.SaveFlag, (Int32)EncoderValue.Flush);

            Image compressedImage = null;
            Image firstPage = null;

            try
            {
                int pageCount = 0;
                foreach (Image image in pagesToEnumerate)
                {
                    Image image2 = image;
                    // CCITT encoders need 1bpp input, so other formats are converted. The cast
                    // throws if the page is not a Bitmap.
                    if (compression == EncoderValue.CompressionCCITT3 || compression == EncoderValue.CompressionCCITT4)
                    {
                        if (image.PixelFormat != PixelFormat.Format1bppIndexed)
                        {
                            image2 = ConvertToBitonal((Bitmap)image);
                        }
                    }

                    foreach (var tag in tags)
                    {
                        // When no conversion happened, this alters the source image itself.
                        image2.SetPropertyItem(tag);
                    }

                    if (compressedImage == null)
                    {
                        // First image -- create the file with SaveFlag = MultiFrame.
                        image2.Save(outputFilename, codecInfo, firstParams);
                        // Every later SaveAdd must go through the image the file was first saved
                        // from.
                        compressedImage = image2;
                        // Kept so the finally block can tell whether compressedImage is a
                        // converted copy.
                        firstPage = image;
                    }
                    else
                    {
                        // Additional images -- add to the file with SaveFlag = FrameDimensionPage.
                        // You can reuse the EncoderParameters object if the settings do not change between frames.
                        compressedImage.SaveAdd(image2, multipageIntermediateParams);
                    }

                    ++pageCount;
                }

                // With no pages, no file is created and 0 is returned.
                if (compressedImage != null)
                {
                    // When finished, flush the file -- SaveFlag = Flush.
                    compressedImage.SaveAdd(multipageFinalParams);
                }

                return pageCount;
            }
            catch (ExternalException ex)
            {
                // GDI+ errors surface as ExternalException. They are rethrown with the error code
                // as the message and the original as the inner exception.
                throw new Win32Exception(ex.ErrorCode.ToString(CultureInfo.InvariantCulture), ex);
            }
            finally
            {
                // A converted copy is always disposed. A caller's own page is disposed only when
                // disposePages is set.
                if (compressedImage != null && (disposePages || compressedImage != firstPage))
                {
                    compressedImage.Dispose();
                }

                // Skipped when firstPage is the same object, which was already disposed above.
                if (firstPage != null && disposePages && firstPage != compressedImage)
                {
                    firstPage.Dispose();
                }

                Log.Info(LogLevel.Debug, "CreateMultipageTiff took {0} seconds to execute.", (DateTime.UtcNow - start).TotalSeconds);
            }
        }

        /// <summary>
        /// Determines whether a bitmap image has the T4 options tag.
        /// </summary>
        /// <param name="image">The image to check for the tag.</param>
        /// <returns>True if the image has the tag, otherwise false.</returns>
        public static bool HasT4OptionsTag(Image image)
        {
            const int T4Options = 292;
            return HasTag(image, T4Options);
        }
        /// <summary>
        /// Determines whether an image has the tag with the specified id
        /// </summary>
        /// <param name="image">The image to check for the tag</param>
        /// <param name="tagId">The id of the image to check</param>
        /// <returns>True if the image has the tag, otherwise false.</returns>
        public static bool HasTag(Image image, int tagId)
        {
            try
            {
                // GetPropertyItem throws when the tag is absent; any exception here counts as
                // absent.
                image.GetPropertyItem(tagId);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Combines 2 TIFF images into 1.
        /// </summary>
        /// <param name="file1">First file location.</param>
        /// <param name="file2">Second file location.</param>
        /// <param name="outputFilename">Location to save combined TIFF file</param>
        /// <returns>Number of pages in combined TIFF.</returns>
        public static int CombineTiffs(string file1, string file2, string outputFilename)
        {
            // Uses the default CCITT4 compression, so colour pages come out bitonal.
            return CreateMultipageTiff(new[] { file1, file2 }, outputFilename);
        }

        /// <summary>
        /// Gets a specific page of an image resized to the original <see cref="Size"/>.
        /// </summary>
        /// <param name="page">Page number to get.</param>
        /// <param name="pixelFormat">Image Type to optionally return.</param>
        /// <returns>Page of Image.</returns>
        public Image GetPage(int page, PixelFormat pixelFormat)
        {
            if (page >= internalImage.GetFrameCount(FrameDimension.Page))
            {
                throw new ArgumentOutOfRangeException("page", (string)new LocalizedString(GetType(), "GetPagePageArgumentTooLarge", "Page value of {0} is invalid.  Page must be less than the number of pages in the image.", page));
            }

            if (page < 0)
            {
                throw new ArgumentOutOfRangeException("page", (string)new LocalizedString(GetType(), "GetPagePageArgumentNegative", "Page value of {0} is invalid.  Page must be greater than zero.", page));
            }

            // This changes internalImage's active frame. The clone is independent and belongs to
            // the caller.
            internalImage.SelectActiveFrame(FrameDimension.Page, page);
            return ImageHelper.Clone(internalImage, pixelFormat);
        }

        /// <summary>
        /// Gets a specific page of an image resized to the original <see cref="Size"/>.
        /// </summary>
        /// <param name="page">Page number to get.</param>
        /// <returns>Page of Image.</returns>
        public Image GetPage(int page)
        {
            if (page >= internalImage.GetFrameCount(FrameDimension.Page))
            {
                throw new ArgumentOutOfRangeException("page", (string)new LocalizedString(GetType(), "GetPage1PageArgumentTooLarge", "Page value of {0} is invalid.  Page must be less than the number of pages in the image.", page));
            }

            if (page < 0)
            {
                throw new ArgumentOutOfRangeException("page", (string)new LocalizedString(GetType(), "GetPage1PageArgumentNegative", "Page value of {0} is invalid.  Page must be greater than zero.", page));
            }

            internalImage.SelectActiveFrame(FrameDimension.Page, page);
            return ImageHelper.Clone(internalImage, internalImage.PixelFormat);
        }

        /// <summary>
        /// Gets a specific page of an image resized to a given <see cref="Size"/>.
        /// </summary>
        /// <param name="page">page number of image to get.</param>
        /// <param name="size">the size of the page</param>
        /// <returns>Page of Image.</returns>
        public Image GetPage(int page, Size size)
        {
            if (page >= internalImage.GetFrameCount(FrameDimension.Page))
            {
                throw new ArgumentOutOfRangeException("page", (string)new LocalizedString(GetType(), "GetPage2PageArgumentTooLarge", "Page value of {0} is invalid.  Page must be less than the number of pages in the image.", page));
            }

            if (page < 0)
            {
                throw new ArgumentOutOfRangeException("page", (string)new LocalizedString(GetType(), "GetPage2PageArgumentNegative", "Page value of {0} is invalid.  Page must be greater than zero.", page));
            }

            internalImage.SelectActiveFrame(FrameDimension.Page, page);
            // Scales the selected frame to the requested size.
            return new Bitmap(internalImage, size);
        }

        /// <summary>
        /// Disposes all resources.
        /// </summary>
        public void Dispose()
        {
            internalImage.Dispose();
            internalImage = null;
        }

        /// <summary>
        /// Converts an input bitmap to its bitonal, 1-bit-per-pixel form for black and white fax transmission
        /// </summary>
        /// <param name="original">Original bitmap (can be any color depth)</param>
        /// <returns>A bitmap with 1 bit per pixel</returns>
        public static Bitmap ConvertToBitonal(Bitmap original)
        {
            // Cloning means the caller always gets a new bitmap to own.
            if (original.PixelFormat == PixelFormat.Format1bppIndexed)
            {
                return (Bitmap)original.Clone();
            }

            Bitmap source;
            // Other formats are redrawn as 32bpp ARGB so the threshold can assume 4 bytes per
            // pixel. The resolution is copied first so that DrawImageUnscaled, which honours DPI,
            // maps pixels 1:1.
            if (original.PixelFormat != PixelFormat.Format32bppArgb)
            {
                source = new Bitmap(original.Width, original.Height, PixelFormat.Format32bppArgb);
                source.SetResolution(original.HorizontalResolution, original.VerticalResolution);

                using (Graphics gDest = Graphics.FromImage(source))
                {
                    gDest.DrawImageUnscaled(original, 0, 0);
                }
            }
            else
            {
                source = original;
            }

            BitmapData sourceData = source.LockBits(new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            int dataLength = sourceData.Stride * sourceData.Height;
            byte[] sourceBuffer = new byte[dataLength];

            Marshal.Copy(sourceData.Scan0, sourceBuffer, 0, dataLength);
            // After unlocking, only sourceData's size fields are read; Scan0 is no longer valid.
            source.UnlockBits(sourceData);

            if (source != original)
            {
                source.Dispose();
            }

            Bitmap bitonalBitmap = new Bitmap(sourceData.Width, sourceData.Height, PixelFormat.Format1bppIndexed);
            bitonalBitmap.SetResolution(original.HorizontalResolution, original.VerticalResolution);

            BitmapData bitonalData = bitonalBitmap.LockBits(new Rectangle(0, 0, bitonalBitmap.Width, bitonalBitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);

            // For example, a 1728-pixel fax line is 216 bytes, already a multiple of 4.
            byte[] converted = SimpleThresholdBw(sourceBuffer, sourceData.Width, sourceData.Height, sourceData.Stride, bitonalData.Stride);
            // In a new 1bpp bitmap, index 0 is black and 1 is white, so set bits mean white.
            Marshal.Copy(converted, 0, bitonalData.Scan0, bitonalData.Stride * sourceData.Height);

            bitonalBitmap.UnlockBits(bitonalData);

            return bitonalBitmap;
        }

        /// <summary>
        /// Performs simple 1-bit-per-pixel black and white threshold conversion experimentally fitted
        /// specifically for fax client and scanner images
        /// Contrast off:
        ///     pixel is black if R + G + B &lt; 128 * 3
        /// Contrast on:
        ///     pixel is black if R + G + B &lt; 255 * 2
        /// Because the server doesn't have an FDI which provides a 'contrast' button, we decided that basing the
        /// decision off of the upper limit seemed closest to the Contrast=Off state
        /// This algorithm is fast (runs through the entire image in 1-2 seconds in a release build)
        /// and since this is a final refactor and cleanup of old code and not core functionality, I don't believe
        /// any further refinements to the algorithm are needed unless we find odd behavior with certain media
        /// converted by this algorithm
        /// </summary>
        /// <param name="sourceBuffer">32 bit per pixel image (4 bytes per pixel)</param>
        /// <param name="width">image width</param>
        /// <param name="height">image height</param>
        /// <param name="srcStride">source stride value</param>
        /// <param name="dstStride">destination stride value</param>
        /// <returns>A 1-bit-per-pixel buffer of the source used for a bitonal image</returns>
        public static byte[] SimpleThresholdBw(byte[] sourceBuffer, int width, int height, int srcStride, int dstStride)
        {
            // dstStride must be at least ceil(width / 8), srcStride at least 4 * width, and
            // sourceBuffer at least srcStride * height bytes.
            byte[] destBuffer = new byte[dstStride * height];

            //4 channels, ignore the alpha channel
            int read = 0;
            int write = 0;
            for (int y = 0; y < height; y++)
            {
                // Pixels are packed from the high bit down, leftmost pixel first, as
                // Format1bppIndexed expects.
                byte mask = 0x80;  //this is our current bit
                int x = read;
                int cx = write;
                byte currentData = 0;
                for (int xx = 0; xx < width; xx++)
                {
                    int value = sourceBuffer[x] + sourceBuffer[x + 1] + sourceBuffer[x + 2];
                    // For example, grey 128,128,128 sums to 384 and comes out white. Transparent
                    // areas left by the redraw are 0,0,0 and come out black.
                    if (value > 382)
                        currentData |= mask;

                    if (mask == 0x01)
                    {
                        destBuffer[cx++] = currentData;
                        mask = 0x80;   //reset our bit position
                        currentData = 0;
                    }
                    else
                        mask >>= 1;
                    // Format32bppArgb pixels lie in memory as B, G, R, A, so the first three bytes
                    // are the colours and alpha is skipped.
                    x += 4;  //skip 4 bytes, the alpha, red, green, blue channel
                }

                // For example, a width of 10 writes 2 bytes; the second holds 2 pixels in its top
                // bits and zeros below.
                if (mask != 0x80)  //save leftovers
                    destBuffer[cx] = currentData;

                // Both buffers pad each row, so rows advance by stride rather than width.
                read += srcStride;
                write += dstStride;
            }
            return destBuffer;
        }

        /// <summary>
        /// Tags accumulate and are applied to every page on Save. SetPropertyItem replaces a tag
        /// with the same id, so the last value added wins.
        /// </summary>
        public void SetTag(int id, ulong value)
        {
            this.tags.Add(CreateTag(id, value));
        }
    }
}
