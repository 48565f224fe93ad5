using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Fax.Diagnostics;
using Fax.Imaging.Tiff;
using Fax.Localization;

namespace Fax.Imaging
{
    /// <summary>
    /// Represents a TIFF image, capable of holding multiple pages.
    /// </summary>
    public class TiffImage : IDisposable
    {
        private static readonly Log Log = new Log("TiffImageClass", "Log for TiffImage.cs.");
        /// <summary>
        /// Owned by this instance and disposed in Dispose; the page accessors switch its active
        /// frame.
        /// </summary>
        private Image internalImage;
        /// <summary>
        /// Filled by SetTag and applied to every page only by the instance Save.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Fax.Imaging.TiffImage",
             Justification = "Constructor does nothing but initialize the tags object (which calls no other code).")]
        private readonly List<PropertyItem> tags = new List<PropertyItem>();

        /// <summary>
        /// Takes ownership of image, since Dispose disposes it.
        /// </summary>
        public TiffImage(Image image)
        {
            internalImage = image;
        }

        /// <summary>
        /// Loads an image from a file.
        /// </summary>
        /// <param name="file">The file to load.</param>
        /// <returns>The tiff image handler.</returns>
        public static TiffImage Load(string file)
        {
            // GDI+ keeps the file open until the image is disposed.
            return new TiffImage(Image.FromFile(file));
        }

        /// <summary>
        /// Loads an image from a stream.
        /// </summary>
        /// <param name="stream">The stream to load.</param>
        /// <returns>The tiff image handler.</returns>
        public static TiffImage Load(Stream stream)
        {
            // GDI+ needs the stream to stay open for the life of the image, so it must not be
            // closed before this instance is disposed.
            var image = Image.FromStream(stream);

            return new TiffImage(image);
        }

        /// <summary>
        /// Allows the user to enumerate through the pages.
        /// </summary>
        public IEnumerable<Image> Pages
        {
            get
            {
                return PageIterator(internalImage);
            }
        }

        /// <summary>
        /// This method returns an iterator over the pages of a tiff image.
        /// </summary>
        /// <param name="image">The multiframe image to iterate over.</param>
        /// <returns>The pages of the multiframe image.</returns>
        private static IEnumerable<Image> PageIterator(Image image)
        {
            // GIF stores its frames along the time dimension; other formats store them along the
            // page dimension.
            var frameDimension = image.RawFormat.Guid == ImageFormat.Gif.Guid
                ? FrameDimension.Time
                : FrameDimension.Page;
            int pageCount = image.GetFrameCount(frameDimension);
            for (int pageIndex = 0; pageIndex < pageCount; pageIndex++)
            {
                // Every iteration yields the same Image with a different active frame. A page must
                // be used before advancing, because held references all show the last frame
                // selected.
                image.SelectActiveFrame(frameDimension, pageIndex);
                yield return image;
            }
        }

        /// <summary>
        /// Creates a sequential iterator that returns the pages from each image passed in.
        /// </summary>
        /// <param name="files">The files to iterate over.</param>
        /// <returns>A list of all the pages across all files.</returns>
        private static IEnumerable<Image> FilesPageIterator(IEnumerable<string> files)
        {
            // The first file's image is not disposed here. CreateMultipageTiff keeps it, or its
            // converted copy, as the target of every later SaveAdd and disposes it itself. Later
            // files are disposed once their pages have been consumed.
            bool first = true;

            // Select is lazy, so each file is opened only when the previous one is finished.
            foreach (Image image in files.Select(Image.FromFile))
            {
                Image disposable = first ? null : image;
                try
                {
                    foreach (Image page in PageIterator(image))
                        yield return page;
                }
                finally
                {
                    // Runs when the consumer moves past a file's last page or disposes the
                    // enumerator early, so an aborted save still releases the current file.
                    if (disposable != null)
                        disposable.Dispose();
                    first = false;
                }
            }
        }

        /// <summary>
        /// Combines a set of single or multipage TIFF images into a single multipage 
        /// tiff image.
        /// </summary>
        /// <param name="files">The collection of files to combine.</param>
        /// <param name="outputFilename">The output filename to contain the combined tiff.</param>
        /// <param name="encoding">The encoding to use when creating the image.</param>
        /// <returns>The number of pages in the resulting multipage tiff.</returns>
        public static int CreateMultipageTiff(ICollection<string> files, string outputFilename, EncoderValue encoding = EncoderValue.CompressionCCITT4)
        {
            if (files.Count == 0)
            {
                throw new ArgumentException(new LocalizedString(typeof(TiffImage), "FilesRequiredToCreateMPTIFF", "There must be at least one file."), "files");
            }

            // Inputs stay open while the output is written, so the output must not be one of them.
            // File names are compared case-insensitively.
            if (files.FirstOrDefault(fileName => String.Compare(fileName, outputFilename, StringComparison.OrdinalIgnoreCase) == 0) != null)
            {
                throw new InvalidOperationException(new LocalizedString(typeof (TiffImage), "tiffFileSame",
                    "The output filename cannot be the same as the input filename to avoid read/write conflicts."));
            }

            // This overload disposes the first page when the save ends.
            return CreateMultipageTiff(outputFilename, encoding,
                new List<PropertyItem>(),
                FilesPageIterator(files));
        }

        /// <summary>
        /// Saves a multipage TIFF.
        /// </summary>
        /// <param name="outputFilename">The output filename.</param>
        /// <param name="compression">The compression to apply.</param>
        /// <returns>The number of pages saved.</returns>
        public int Save(string outputFilename, EncoderValue compression)
        {
            // disposePages is false so internalImage stays usable after saving.
            return CreateMultipageTiff(outputFilename, compression, tags, Pages, false);
        }

        /// <summary>
        /// Saves a multipage TIFF.
        /// </summary>
        /// <param name="image">The image to save.</param>
        /// <param name="outputFilename">The output filename.</param>
        /// <param name="compression">The compression to apply.</param>
        /// <returns>The number of pages saved.</returns>
        public static int Save(Image image, string outputFilename, EncoderValue compression)
        {
            // The caller keeps ownership of image; only a converted copy is disposed.
            return CreateMultipageTiff(outputFilename, compression, new PropertyItem[0], new[] {image}, false);
        }

        /// <summary>
        /// Creates a multipage tiff.
        /// </summary>
        /// <param name="outputFilename">The output file path.</param>
        /// <param name="compression">The compression to use.</param>
        /// <param name="tags">The tags to apply to the tiff.</param>
        /// <param name="pagesToEnumerate">All of the pages to save to the file.</param>
        /// <returns>The number of pages saved.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
            Justification = "Complex because of all of the checks and fallbacks; not really complex and doesn't need to be split into helper methods.")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope",
            Justification = "Don't know why the internal objects are not being disposed, OR we should keep just SaveAdd().")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Detects any file error and prevents trying to delete a file that wasn't created.")]
        public static int CreateMultipageTiff(string outputFilename, EncoderValue compression, IEnumerable<PropertyItem> tags, IEnumerable<Image> pagesToEnumerate)
        {
            return CreateMultipageTiff(outputFilename, compression, tags, pagesToEnumerate, true);
        }

        /// <summary>
        /// Creates a multipage tiff, optionally leaving the enumerated source pages undisposed.
        /// </summary>
        private static int CreateMultipageTiff(string outputFilename, EncoderValue compression, IEnumerable<PropertyItem> tags, IEnumerable<Image> pagesToEnumerate, bool disposePages)
        {
            DateTime startTime = DateTime.UtcNow;

            EncoderParameters encoderParameters = new EncoderParameters(2);

            EncoderParameters saveAddParameters = new EncoderParameters(2);
            EncoderParameters saveParameters = new EncoderParameters(1);

            ImageCodecInfo tiffCodec = GetTiffCodec("image/tiff");

            if (tiffCodec == null)
            {
                throw new InvalidOperationException(
                    new LocalizedString(typeof(TiffImage), "tiffCodec", "Cannot load TIFF codec for creating multipage tiffs."));
            }

            // Use a create multipage save mode
            encoderParameters.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.MultiFrame);
            encoderParameters.Param[1] = new EncoderParameter(Encoder.Compression, (long)compression);

            // Append for the rest of the images.
            saveAddParameters.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.FrameDimensionPage);
            saveAddParameters.Param[1] = new EncoderParameter(Encoder.Compression, (long)compression);

            // Flush the save.
            saveParameters.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.Flush);

            Image result = null;
            Image firstPage = null;
            int imageCount;

            try
            {
                imageCount = 0;

                foreach (Image imageToAdd in pagesToEnumerate)
                {
                    Image blended = imageToAdd;

                    // Conversion code taken from http://msdn.microsoft.com/en-us/library/ms844598.aspx
                    if (compression == EncoderValue.CompressionCCITT4 || compression == EncoderValue.CompressionCCITT3)
                    {
                        // CCITT compression only encodes 1-bit images, so other formats are first
                        // thresholded into a new bitmap. The cast throws for images that are not
                        // bitmaps.
                        if (imageToAdd.PixelFormat != PixelFormat.Format1bppIndexed)
                        {
                            blended = ConvertToBitonal((Bitmap) imageToAdd);
                        }
                    }

                    // Tags are applied to each page before it is saved; a tag id listed twice ends
                    // up with the later value.
                    foreach (PropertyItem tag in tags)
                    {
                        blended.SetPropertyItem(tag);
                    }

                    // The first page starts the file and becomes the object every later page is
                    // appended through, so it must stay alive until the flush. firstPage remembers
                    // the source in case conversion made a copy.
                    if (result == null)
                    {
                        blended.Save(outputFilename, tiffCodec, encoderParameters);

                        result = blended;
                        firstPage = imageToAdd;
                    }
                    else
                    {
                        result.SaveAdd(blended, saveAddParameters);
                    }

                    imageCount += 1;
                }

                // Without this final flush the file stays open and incomplete.
                if (result != null)
                {
                    result.SaveAdd(saveParameters);
                }
                return imageCount;
            }
            catch (ExternalException e)
            {
                // GDI+ failures surface as ExternalException, whose error code becomes the message
                // of the thrown Win32Exception.
                throw new Win32Exception(e.ErrorCode.ToString(CultureInfo.InvariantCulture), e);
            }
            finally
            {
                // When result differs from firstPage it is a converted copy and is always
                // disposed. Otherwise it is the source page, disposed only with disposePages. The
                // second check skips the source when it is the same object, so nothing is disposed
                // twice.
                if (result != null && (disposePages || result != firstPage))
                {
                    result.Dispose();
                }

                if (firstPage != null && disposePages && firstPage != result)
                {
                    firstPage.Dispose();
                }

                // Logged on failure as well as on success.
                Log.Info(LogLevel.Diagnostic, "CreateMultipageTiff took {0} seconds to execute.", (DateTime.UtcNow - startTime).TotalSeconds);
            }
        }

        /// <summary>
        /// Returns true if this image has a t4 options tag, otherwise it returns false.
        /// </summary>
        /// <param name="image">The image to check.</param>
        /// <returns>True if the image has a t4 options tag, otherwise false.</returns>
        public static bool HasT4OptionsTag(Image image)
        {
            return HasTag(image, TiffConstants.TAG_T4OPTIONS);
        }

        /// <summary>
        /// Detects whether a given tiff image has the specified tag.
        /// </summary>
        /// <param name="image">The image to scan.</param>
        /// <param name="tagId">The tag identifier to find.</param>
        /// <returns>Whether or not the image contains the given tag.</returns>
        public static bool HasTag(Image image, int tagId)
        {
            try
            {
                // GetPropertyItem throws when the image lacks the tag, so any exception is read as
                // the tag being absent.
                image.GetPropertyItem(tagId);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// This function is here for backwards library compatibility purposes (the parameters are switched among other
        /// things) and CreateMultipageTiff should be used instead for efficiency.
        /// </summary>
        /// <param name="file1">The file which should be the first page in the fax.</param>
        /// <param name="file2">The file which should be the cover page.</param>
        /// <param name="outputFilename">The output filename to use when creating the joined file.</param>
        /// <returns>The number of pages in the resulting tif file.</returns>
        public static int CombineTiffs(string file1, string file2, string outputFilename)
        {
            // Pages of file1 come first, followed by those of file2.
            return CreateMultipageTiff(new[] {file1, file2}, outputFilename, EncoderValue.CompressionCCITT4);
        }

        /// <summary>
        /// Gets the codec to use when saving TIFF images to the designated pixel format.
        /// </summary>
        /// <param name="mimeType">The MIME type of the codec to load.</param>
        /// <returns>The codec to use when saving the images.</returns>
        public static ImageCodecInfo GetTiffCodec(string mimeType)
        {
            ImageCodecInfo codec = null;
            // Returns the last matching encoder, or null when none matches.
            foreach (ImageCodecInfo item in ImageCodecInfo.GetImageEncoders())
            {
                if (item.MimeType == mimeType)
                {
                    codec = item;
                    // IMPORTANT!  Do not use break here.  It could have unintended consequences.
                    // using break will cause the codec to be undisposed on Windows 2008 servers.
                    // When these codecs are not disposed, it will fail on subsequent calls.
                }
            }
            return codec;
        }

        /// <summary>
        /// Gets the total number of pages in the image.
        /// </summary>
        /// <returns>The total number of pages in the image.</returns>
        public int GetPageCount()
        {
            // Counts frames along the page dimension only.
            return internalImage.GetFrameCount(FrameDimension.Page);
        }

        /// <summary>
        /// Gets the total number of pages in the image.
        /// </summary>
        /// <param name="filename">The filename to check.</param>
        /// <returns>The total number of pages in the image.</returns>
        public static int GetPageCount(string filename)
        {
            return TiffHelper.GetImageCount(filename);
        }

        /// <summary>
        /// Gets the compression used by a tiff image.
        /// </summary>
        /// <param name="bitmap">The bitmap to check.</param>
        /// <returns>The type of compression used to store the tiff.</returns>
        public static EncoderValue GetCompression(Image bitmap)
        {
            int[] ids = bitmap.PropertyIdList;

            // Relies on PropertyIdList and PropertyItems listing tags in the same order. A missing
            // tag is reported as uncompressed.
            int pos = Array.IndexOf(ids, TiffConstants.TAG_COMPRESSION);

            if (pos < 0)
            {
                return EncoderValue.CompressionNone;
            }

            PropertyItem[] propertyItem = bitmap.PropertyItems;

            // TIFF compression codes differ from the EncoderValue numbering.
            ushort compressionTag = BitConverter.ToUInt16(propertyItem[pos].Value, 0);
            // Codes other than 1–5 are cast unchanged, so the result may not be a named
            // EncoderValue member.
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
                    return (EncoderValue) compressionTag;
            }
        }

        /// <summary>
        /// Gets any page of a tiff file that the user may want.
        /// </summary>
        /// <param name="page">The page to return.  All pages are zero based.</param>
        /// <param name="pixelFormat">The pixel format to convert the resulting image to.</param>
        /// <returns>The image that corresponds to the page provided.</returns>
        public Image GetPage(int page, PixelFormat pixelFormat)
        {
            // The upper bound is checked before the sign; both cases throw
            // ArgumentOutOfRangeException. Selecting a frame leaves internalImage on that page
            // afterwards.
            if (page >= internalImage.GetFrameCount(FrameDimension.Page))
            {
                throw new ArgumentOutOfRangeException("page",
                                                      new LocalizedString(GetType(), "GetPagePageArgumentTooLarge", 
                                                                          "Page value of {0} is invalid.  Page must be less than the number of pages in the image.", 
                                                                          page));
            }

            if (page < 0)
            {
                throw new ArgumentOutOfRangeException("page",
                                                      new LocalizedString(GetType(), "GetPagePageArgumentNegative", 
                                                                          "Page value of {0} is invalid.  Page must be greater than zero.", 
                                                                          page));
            }


            internalImage.SelectActiveFrame(FrameDimension.Page, page);

            return ImageHelper.Clone(internalImage, pixelFormat);
        }

        /// <summary>
        /// Gets any page of a tiff file that the user may want.
        /// </summary>
        /// <param name="page">The page to return.  All pages are zero based.</param>
        /// <returns>The image that corresponds to the page provided.</returns>
        public Image GetPage(int page)
        {
            if (page >= internalImage.GetFrameCount(FrameDimension.Page))
            {
                throw new ArgumentOutOfRangeException("page", 
                    new LocalizedString(GetType(), "GetPage1PageArgumentTooLarge", 
                        "Page value of {0} is invalid.  Page must be less than the number of pages in the image.", page));
            }

            if (page < 0)
            {
                throw new ArgumentOutOfRangeException("page",
                    new LocalizedString(GetType(), "GetPage1PageArgumentNegative",
                        "Page value of {0} is invalid.  Page must be greater than zero.", page));
            }

            internalImage.SelectActiveFrame(FrameDimension.Page, page);

            return ImageHelper.Clone(internalImage, internalImage.PixelFormat);
        }

        /// <summary>
        /// Gets any page of a tiff file that the user may want.
        /// </summary>
        /// <param name="page">The page to return.  All pages are zero based.</param>
        /// <param name="size">The end resolution of the image.</param>
        /// <returns>The image that corresponds to the page provided.</returns>
        public Image GetPage(int page, Size size)
        {
            if (page >= internalImage.GetFrameCount(FrameDimension.Page))
            {
                throw new ArgumentOutOfRangeException("page", 
                    new LocalizedString(GetType(), "GetPage2PageArgumentTooLarge", 
                        "Page value of {0} is invalid.  Page must be less than the number of pages in the image.", page));
            }

            if (page < 0)
            {
                throw new ArgumentOutOfRangeException("page",
                    new LocalizedString(GetType(), "GetPage2PageArgumentNegative",
                        "Page value of {0} is invalid.  Page must be greater than zero.", page));
            }

            internalImage.SelectActiveFrame(FrameDimension.Page, page);

            // Returns a new bitmap scaled to size, owned by the caller.
            return new Bitmap(internalImage, size);
        }

        /// <summary>
        /// Disposes of the object and prepares it for garbage collection.
        /// </summary>
        public void Dispose()
        {
            // A second call does nothing; after disposal the other instance members fail on the
            // null image.
            if (internalImage != null)
            {
                internalImage.Dispose();
            }
            internalImage = null;
        }

        /// <summary>
        /// Converts an image into a 1-bit bitmap; pixels brighter than 50% are set, all others are cleared.
        /// </summary>
        /// <param name="original">Original Bitmap</param>
        /// <returns>The converted bitmap.</returns>
        public static Bitmap ConvertToBitonal(Bitmap original)
        {
            // Always returns a new bitmap owned by the caller, even for 1-bit input. original is
            // never disposed.
            if (original.PixelFormat == PixelFormat.Format1bppIndexed)
            {
                return (Bitmap)original.Clone();
            }

            // Convert to 32-bit first.
            Bitmap source;
            // Redrawing into 32bpp ARGB gives every pixel four bytes (blue, green, red, alpha) for
            // the threshold pass. Copying the resolution keeps DrawImageUnscaled pixel-for-pixel.
            if (original.PixelFormat != PixelFormat.Format32bppArgb)
            {
                source = new Bitmap(original.Width, original.Height, PixelFormat.Format32bppArgb);
                source.SetResolution(original.HorizontalResolution, original.VerticalResolution);

                using (Graphics g = Graphics.FromImage(source))
                {
                    g.DrawImageUnscaled(original, 0, 0);
                }
            }
            else
            {
                source = original;
            }

            // Lock source bits
            BitmapData bd = source.LockBits(new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            // Stride includes any row padding; at 32bpp it is width×4, for example 400 for a
            // 100-pixel row.
            int byteCount = bd.Stride*bd.Height;

            // Copy source bits
            byte[] srcBytes = new byte[byteCount];
            Marshal.Copy(bd.Scan0, srcBytes, 0, byteCount);
            // Bits are copied out before unlocking so the temporary can be disposed before the
            // destination is created. bd's dimensions remain usable afterwards.
            source.UnlockBits(bd);
            if (source != original)
            {
                source.Dispose();
            }

            // Create destination bitmap
            Bitmap destination = new Bitmap(bd.Width, bd.Height, PixelFormat.Format1bppIndexed);
            destination.SetResolution(original.HorizontalResolution, original.VerticalResolution);
            // Lock Destination bits
            BitmapData dd = destination.LockBits(new Rectangle(0, 0, destination.Width, destination.Height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);

            // Do conversion from source to destination.
            byte[] dstBytes = SimpleThresholdBw(srcBytes, bd.Width, bd.Height, bd.Stride, dd.Stride);


            // Copy results to destination.
            Marshal.Copy(dstBytes, 0, dd.Scan0, dd.Stride*bd.Height);
            destination.UnlockBits(dd);
            return destination;
        }

        /// <summary>
        /// Converts a buffer of 32-bit images into a 1-bit image.  Simple Threshold assumes the source and destination buffers are the same width
        /// </summary>
        /// <param name="sourceBuffer">Source Buffer</param>
        /// <param name="width">Width of the source and destination buffer</param>
        /// <param name="height">Height of the source and destination buffer</param>
        /// <param name="srcStride">Source stride</param>
        /// <param name="dstStride">Destination stride - 1 bit image</param>
        /// <returns>Returns a destination buffer with the 1-bit image.</returns>
        public static byte[] SimpleThresholdBw(byte[] sourceBuffer, int width, int height, int srcStride, int dstStride)
        {
            // Rows are addressed through the strides, so padding in either buffer is skipped.
            // srcStride must be at least width×4, and dstStride at least width/8 rounded up.
            var destinationBuffer = new byte[dstStride*height];

            var sourceIndex = 0;
            var destinationIndex = 0;
            for (var y = 0; y < height; y++)
            {
                // Each row starts at the leftmost bit (0x80) of a fresh byte.
                byte mask = 0x80;
                int sp = sourceIndex;
                int dp = destinationIndex;
                byte destinationValue = 0;
                // The three channels sum to 0–765, so a pixel is set when the sum reaches 383,
                // just over half. Alpha is ignored.
                int threshold = 382;
                int resultChannel;
                for (var x = 0; x < width; x++)
                {
                    // Sum the three colour channels.
                    resultChannel = sourceBuffer[sp] + sourceBuffer[sp + 1] + sourceBuffer[sp + 2];
                    if (resultChannel > threshold)
                    {
                        // A set bit selects palette entry 1, which is white in the default 1-bit
                        // palette.
                        destinationValue |= mask;
                    }
                    if (mask == 1)
                    {
                        destinationBuffer[dp++] = destinationValue;
                        mask = 128;
                        destinationValue = 0;
                    }
                    else
                    {
                        mask >>= 1;
                    }
                    sp += 4;
                }
                // Stores a partial last byte. For example, width 10 leaves two bits in the second
                // byte, with its low six bits zero.
                if (mask != 128)
                {
                    destinationBuffer[dp] = destinationValue;
                }
                destinationIndex += dstStride;
                sourceIndex += srcStride;
            }
            return destinationBuffer;
        }

        /// <summary>
        /// Sets a tag that is applied when saving multiple TIFFs.
        /// </summary>
        /// <param name="id">The id of the tag to apply.</param>
        /// <param name="value">The value of the tag when applied.</param>
        public void SetTag(int id, ulong value)
        {
            // Tags accumulate: an existing id gets another entry, and the later entry wins on
            // save.
            tags.Add(CreateTag(id, value));
        }

        /// <summary>
        /// Creates a PropertyItem tag for storing in TIFF files.
        /// </summary>
        /// <param name="id">The tag ID.</param>
        /// <param name="value">The unsigned long value of the tag.</param>
        /// <returns>The PropertyItem that contains the tag data.</returns>
        private static PropertyItem CreateTag(int id, ulong value)
        {
            // PropertyItem has no public constructor, so it is created through its non-public one.
            PropertyItem newTag = (PropertyItem) Activator.CreateInstance(typeof (PropertyItem), true);

            newTag.Id = id;
            // Type 4 is the TIFF LONG type. Len 4 covers the first four of the eight bytes
            // BinaryWriter writes for the ulong. Being little-endian, those are its low 32 bits,
            // so 300 is stored as 300.
            newTag.Len = 4;
            newTag.Type = 4; // Long type

            using (var bytes = new MemoryStream(sizeof(uint)))
            {
                using (var writer = new BinaryWriter(bytes))
                {
                    writer.Write(value);
                }

                // GetBuffer returns the stream's underlying array, which may be longer than the
                // eight bytes written; Len marks how much of it is the value.
                newTag.Value = bytes.GetBuffer();
                return newTag;
            }
        }
    }
}
