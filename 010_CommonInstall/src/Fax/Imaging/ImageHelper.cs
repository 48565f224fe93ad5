using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using Fax.IO;
using Fax.Localization;

namespace Fax.Imaging
{
    /// <summary>
    /// Enumerates helper functions for <see cref="System.Drawing.Image"/> files.
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// Gets the <see cref="System.Drawing.Imaging.ImageFormat"/> from content type.
        /// </summary>
        /// <param name="contentType">The content type.</param>
        /// <returns>The image format associated with the content type.</returns>
        public static ImageFormat FormatFromContentType(string contentType)
        {
            // Throws NotSupportedException for any content type the lookup does not map, so
            // callers that can handle unknown types should call TryGetFormatFromContentType
            // instead.
            ImageFormat format;
            if (!TryGetFormatFromContentType(contentType, out format))
                throw new NotSupportedException(new LocalizedString(typeof(ImageHelper), "FormatFromContentUnsupportedContentType", "The content type {0} is not supported.", contentType));

            return format;
        }

        /// <summary>
        /// Tries to get the <see cref="System.Drawing.Imaging.ImageFormat"/> from content type.
        /// </summary>
        /// <param name="contentType">The content type.</param>
        /// <param name="format">The format associated with the content type.</param>
        /// <returns>true if the content type is supported, false otherwise.</returns>
        public static bool TryGetFormatFromContentType(string contentType, out ImageFormat format)
        {
            // Matching is exact and case-sensitive, so "IMAGE/PNG" or a type carrying parameters
            // such as a charset is reported as unsupported.
            switch (contentType)
            {
                case "image/gif":
                    format = ImageFormat.Gif;
                    return true;
                case "image/tiff":
                    format = ImageFormat.Tiff;
                    return true;
                case "image/jpeg":
                    format = ImageFormat.Jpeg;
                    return true;
                case "image/png":
                    format = ImageFormat.Png;
                    return true;
                case "image/bmp":
                    format = ImageFormat.Bmp;
                    return true;
                case "image/x-icon":
                    format = ImageFormat.Icon;
                    return true;
                default:
                    // The out value is MemoryBmp on failure only to satisfy definite assignment;
                    // callers must check the return value before using it.
                    format = ImageFormat.MemoryBmp;
                    return false;
            }
        }

        /// <summary>
        /// Gets the content type from image format.
        /// </summary>
        /// <param name="imageFormat">The image format.</param>
        /// <returns>The MIME type of the image format.</returns>
        public static string ContentTypeFromFormat(ImageFormat imageFormat)
        {
            // Formats are compared by Guid because separately created ImageFormat instances for
            // the same format are different objects, so reference equality would fail.
            if (imageFormat.Guid == ImageFormat.Gif.Guid)
                return "image/gif";
            if (imageFormat.Guid == ImageFormat.Tiff.Guid)
                return "image/tiff";
            if (imageFormat.Guid == ImageFormat.Jpeg.Guid)
                return "image/jpeg";
            if (imageFormat.Guid == ImageFormat.Png.Guid)
                return "image/png";
            if (imageFormat.Guid == ImageFormat.Bmp.Guid)
                return "image/bmp";
            if (imageFormat.Guid == ImageFormat.Icon.Guid)
                return "image/x-icon";
            throw new NotSupportedException(new LocalizedString(typeof(ImageHelper), "ContentTypeFromFormatUnsupportedContentType", "The image format {0} is not supported.", imageFormat));
        }

        /// <summary>
        /// Gets the image format from GUID.
        /// </summary>
        /// <param name="imageFormatGuid">The GUID</param>
        /// <returns>The image format associated with this GUID</returns>
        public static ImageFormat FormatFromGuid(Guid imageFormatGuid)
        {
            // Unlike the content-type mappings, this list also covers Emf, Exif, MemoryBmp and
            // Wmf, so a format found here can still be rejected by ContentTypeFromFormat.
            foreach (var format in new [] {ImageFormat.Bmp, ImageFormat.Emf, ImageFormat.Exif, ImageFormat.Gif, ImageFormat.Icon, ImageFormat.Jpeg, ImageFormat.MemoryBmp, ImageFormat.Png, ImageFormat.Tiff, ImageFormat.Wmf})
            {
                var formatGuid = format.Guid;
                if (formatGuid.CompareTo(imageFormatGuid) == 0)
                {
                    return format;
                }
            }
            throw new NotSupportedException(new LocalizedString(typeof(ImageHelper), "UnsupportedImageFormatGuid", "The image format GUID {0} is not supported.", imageFormatGuid));
        }

        /// <summary>
        /// Gets the extension of the file for a given content type.
        /// </summary>
        /// <param name="contentType">The content type.</param>
        /// <returns>The extension.</returns>
        public static string ExtensionFromContentType(string contentType)
        {
            // XPS is accepted here although it is not an image format, and the extension is
            // returned without a leading dot.
            switch (contentType)
            {
                case "image/gif":
                    return "gif";
                case "image/tiff":
                    return "tif";
                case "image/jpeg":
                    return "jpg";
                case "image/png":
                    return "png";
                case "image/bmp":
                    return "bmp";
                case "image/x-icon":
                    return "ico";
                case "application/vnd.ms-xpsdocument":
                    return "xps";
            }
            throw new NotSupportedException(new LocalizedString(typeof(ImageHelper), "ExtensionFromContentUnsupportedContentType", "The content type {0} is not supported.", contentType));
        }

        /// <summary>
        /// Gets the content type from an extension.
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <returns>The content type.</returns>
        public static string ContentTypeFromExtension(string extension)
        {
            // Lower-casing uses the invariant culture so that extensions such as "TIF" match the
            // same way under every UI culture; a null extension throws before the switch.
            switch (extension.ToLower(CultureInfo.InvariantCulture))
            {
                case "bmp":
                case ".bmp":
                    return "image/bmp";
                case "tif":
                case "tiff":
                case ".tif":
                case ".tiff":
                    return "image/tiff";
                case "jpg":
                case ".jpg":
                case "jpeg":
                case ".jpeg":
                    return "image/jpeg";
                case "gif":
                case ".gif":
                    return "image/gif";
                case "png":
                case ".png":
                    return "image/png";
                case "xps":
                case ".xps":
                    return "application/vnd.ms-xpsdocument";
                case "ico":
                case ".ico":
                    return "image/x-icon";
                default:
                    throw new ArgumentOutOfRangeException("extension");
            }
        }

        /// <summary>
        /// Gets the image format from an extension.
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <returns>The image format.</returns>
        public static ImageFormat FormatFromExtension(string extension)
        {
            // Accepts Wmf and Emf, which ContentTypeFromExtension rejects, and rejects "xps",
            // which ContentTypeFromExtension accepts.
            switch (extension.ToLower(CultureInfo.InvariantCulture))
            {
                case "bmp":
                case ".bmp":
                    return ImageFormat.Bmp;
                case "tif":
                case "tiff":
                case ".tif":
                case ".tiff":
                    return ImageFormat.Tiff;
                case "jpg":
                case ".jpg":
                case "jpeg":
                case ".jpeg":
                    return ImageFormat.Jpeg;
                case "gif":
                case ".gif":
                    return ImageFormat.Gif;
                case "png":
                case ".png":
                    return ImageFormat.Png;
                case "wmf":
                case ".wmf":
                    return ImageFormat.Wmf;
                case "emf":
                case ".emf":
                    return ImageFormat.Emf;
                case "ico":
                case ".ico":
                    return ImageFormat.Icon;
                default:
                    throw new ArgumentOutOfRangeException("extension");
            }
        }

        /// <summary>
        /// Gets the image format from a fax file format.
        /// </summary>
        /// <param name="faxFileFormat">The fax file format.</param>
        /// <returns>The image format.</returns>
        public static ImageFormat ImageFormatFromFaxFileFormat(FaxFileFormat faxFileFormat)
        {
            switch (faxFileFormat)
            {
                // Both CCITT group 3 and group 4 documents are stored as TIFF, so the compression
                // scheme is lost in this mapping.
                case FaxFileFormat.CcittG3:
                case FaxFileFormat.CcittG4:
                    return ImageFormat.Tiff;
                case FaxFileFormat.Jpeg:
                    return ImageFormat.Jpeg;
                case FaxFileFormat.Gif:
                    return ImageFormat.Gif;
                case FaxFileFormat.Bmp:
                    return ImageFormat.Bmp;
                case FaxFileFormat.Png:
                    return ImageFormat.Png;
                default:
                    throw new NotSupportedException(
                        string.Format(
                            new LocalizedString(typeof(ImageHelper), "UnsupportedFaxFileFormat",
                                "The fax file format {0} is not supported."), faxFileFormat));
            }
        }

        #region Sizes

        /// <summary>
        /// Gets a consistent pixel size based on a target size or the source size if the target is not set.
        /// </summary>
        /// <param name="target">The target size.</param>
        /// <param name="source">The original pixel size.</param>
        /// <returns>The new size.</returns>
        public static Size GetConsistentSize(Size target, ImageDescriptor source)
        {
            // The target pixel size is read at a fixed 200 by 200 resolution, so the returned
            // pixel size keeps that resolution regardless of the source's.
            return GetConsistentDescriptor(ImageDescriptor.FromPixelsAndResolution(target.Width, target.Height, 200, 200), source).PixelSize;
        }

        /// <summary>
        /// Gets a consistent size descriptor based on a target size in inch or the source size if the target is not set.
        /// </summary>
        /// <param name="target">The target size.</param>
        /// <param name="source">The original pixel size.</param>
        /// <returns>The new size and resolution.</returns>
        public static ImageDescriptor GetConsistentDescriptor(ImageDescriptor target, ImageDescriptor source)
        {
            // A zero or NaN dimension means "not set". When both are unset the source descriptor
            // is returned unchanged, including its resolution.
            if ((target.Width == 0 || double.IsNaN(target.Width)) && (target.Height == 0 || double.IsNaN(target.Height)))
            {
                return source;
            }
            // A missing width is derived from the source aspect ratio. For example, with a source
            // of 8.5 by 11 and a target height of 22, the width becomes 8.5/11*22 = 17.
            if (target.Width == 0 || double.IsNaN(target.Width))
            {
                return ImageDescriptor.FromInchesAndResolution(
                    source.Width/source.Height*target.Height,
                    target.Height,
                    target.HorizontalResolution,
                    target.VerticalResolution);
            }
            // A missing height is derived the same way from the source aspect ratio. A zero source
            // dimension gives an infinite or NaN result rather than an exception.
            if (target.Height == 0 || double.IsNaN(target.Height))
            {
                return ImageDescriptor.FromInchesAndResolution(
                    target.Width,
                    source.Height/source.Width*target.Width,
                    target.HorizontalResolution,
                    target.VerticalResolution);
            }
            // When both dimensions are set the target is returned as is, even if its aspect ratio
            // differs from the source's.
            return target;
        }
        #endregion
        #region Pages
        /// <summary>
        /// Gets a page enumerator.
        /// </summary>
        /// <param name="faxFiles">The source fax files.</param>
        /// <returns>An enumerator that returns the pages of the source fax files, in the order given.</returns>
        public static IEnumerable<Image> GetPages(IEnumerable<string> faxFiles)
        {
            foreach (var faxFile in faxFiles)
            {
                foreach (var page in GetPages(faxFile))
                    yield return page;
            }
        }
        /// <summary>
        /// Gets a page enumerator.
        /// </summary>
        /// <param name="imageFile">The source imageFile.</param>
        /// <returns>An enumerator that returns the pages of the source fax file.</returns>
        public static IEnumerable<Image> GetPages(string imageFile)
        {
            // The loaded image is disposed only once the enumeration finishes or is disposed, so
            // pages must be used before moving past the last one, and an abandoned enumerator
            // should be disposed.
            using (var image = TiffImage.Load(imageFile))
            {
                foreach (var page in image.Pages)
                    yield return page;
            }
        }
        /// <summary>
        /// Gets a page enumerator.
        /// </summary>
        /// <param name="imageFile">The source image file.</param>
        /// <param name="pageStart">The first page index.</param>
        /// <param name="pageCount">The number of pages to take.</param>
        /// <returns>An enumerator that returns the pages of the source fax files, in the order given.</returns>
        public static IEnumerable<Image> GetPages(string imageFile, int pageStart, int pageCount)
        {
            // Because this is lazy, pages before pageStart are still read in order to skip them.
            var result = GetPages(imageFile).Skip(pageStart);
            // A pageCount of -1 means "all remaining pages"; other negative counts make Take
            // return nothing.
            if (pageCount != -1)
            {
                result = result.Take(pageCount);
            }
            return result;
        }
        /// <summary>
        /// Gets pages files from raw pages.
        /// </summary>
        /// <param name="images">The source pages.</param>
        /// <returns>The equivalent pages files containing the images in the temp tiff format.</returns>
        private static IEnumerable<FileHelper.TempFile> GetPageFiles(IEnumerable<Image> images)
        {
            FileHelper.TempFile file;
            foreach (var image in images)
            {
                // Each page gets its own temporary file, and the caller owns every file yielded
                // and must clean it up.
                file = FileHelper.GetTempFile();
                image.Save(file);
                yield return file;
            }
        }
        #endregion
        #region Manipulation
        /// <summary>
        /// Creates a <see cref="System.Drawing.Image"/> of the target pixel format that is identical to the image visually.
        /// </summary>
        /// <param name="image">The source image.</param>
        /// <param name="format">The target pixel format.</param>
        /// <returns>The cloned image.</returns>
        public static Image Clone(Image image, PixelFormat format)
        {
            // The clone keeps the source's pixel dimensions and DPI, so DrawImageUnscaled copies
            // pixel for pixel without resizing.
            var result = new Bitmap(image.Width, image.Height, format);
            result.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            using (var bitmapGraphic = Graphics.FromImage(result))
                bitmapGraphic.DrawImageUnscaled(image, 0, 0);

            return result;
        }
        /// <summary>
        /// Breaks down an <see cref="Image"/> file into its pages, creating one temporary file for each page.
        /// </summary>
        /// <param name="inputFile">The input file.</param>
        /// <returns>An IEnumerable containing the temp files.</returns>
        public static IEnumerable<FileHelper.TempFile> ToPageFiles(string inputFile)
        {
            // The result is lazy, so no file is opened and no temporary file is created until it
            // is enumerated.
            return GetPageFiles(GetPages(new[] {inputFile}));
        }
        #endregion
    }
}
