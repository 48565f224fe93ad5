using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using Fax;
using Fax.Imaging;
using Fax.IO;
using Fax.Localization;

namespace Fax.Imaging
{
    /// <summary>
    /// Provides a host of helper functions for working with images.
    /// </summary>
    public static class ImageHelper
    {     
        /// <summary>
        /// Converts a mime content type to an ImageFormat.
        /// </summary>
        /// <param name="contentType">The image content type.</param>
        /// <returns>The image format.</returns>
        /// <exception cref="System.NotSupportedException">The image content type is not supported -or- the contentType parameter is null.</exception>
        public static ImageFormat FormatFromContentType(string contentType)
        {
            ImageFormat format;
            // Null or unknown content types both end up here, so both throw NotSupportedException
            // instead of ArgumentNullException.
            if (!TryGetFormatFromContentType(contentType, out format))
            {
                throw new NotSupportedException((string)new LocalizedString(typeof(ImageHelper), "FormatFromContentUnsupportedContentType", "The content type {0} is not supported.", new object[] { contentType }));
            }

            return format;
        }

        /// <summary>
        /// Converts an image content type to an ImageFormat.
        /// </summary>
        /// <param name="contentType">The image content type.</param>
        /// <param name="format">The image format, or MemoryBmp if the content type was not recognized.</param>
        /// <returns>True if the image content type was recognized, false otherwise.</returns>
        public static bool TryGetFormatFromContentType(string contentType, out ImageFormat format)
        {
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
                    // MemoryBmp is the failure value; callers must use the return value rather
                    // than the format to tell whether the type was recognised. A null content type
                    // falls through to here.
                    format = ImageFormat.MemoryBmp;
                    return false;
            }
        }

        /// <summary>
        /// Converts an ImageFormat to a mime content type.
        /// </summary>
        /// <param name="imageFormat">The image format.</param>
        /// <returns>The mime content type.</returns>
        /// <exception cref="System.NotSupportedException">The image format is not supported.</exception>
        public static string ContentTypeFromFormat(ImageFormat imageFormat)
        {
            // Formats are compared by Guid because ImageFormat instances with the same Guid are
            // not always the same object.
            if (imageFormat.Guid == ImageFormat.Gif.Guid)
            {
                return "image/gif";
            }
            else if (imageFormat.Guid == ImageFormat.Tiff.Guid)
            {
                return "image/tiff";
            }
            else if (imageFormat.Guid == ImageFormat.Jpeg.Guid)
            {
                return "image/jpeg";
            }
            else if (imageFormat.Guid == ImageFormat.Png.Guid)
            {
                return "image/png";
            }
            else if (imageFormat.Guid == ImageFormat.Bmp.Guid)
            {
                return "image/bmp";
            }
            else if (imageFormat.Guid == ImageFormat.Icon.Guid)
            {
                return "image/x-icon";
            }
            else
            {
                throw new NotSupportedException((string)new LocalizedString(typeof(ImageHelper), "ContentTypeFromFormatUnsupportedContentType", "The image format {0} is not supported.", new object[] { imageFormat }));
            }
        }

        /// <summary>
        /// Converts an image format GUID to an ImageFormat object.
        /// </summary>
        /// <param name="imageFormatGuid">A GUID representing an image format.</param>
        /// <returns>The image format.</returns>
        /// <exception cref="System.NotSupportedException">The image format is not supported.</exception>
        public static ImageFormat FormatFromGuid(Guid imageFormatGuid)
        {
            ImageFormat[] formats = new ImageFormat[] 
            {
                ImageFormat.Bmp,
                ImageFormat.Emf,
                ImageFormat.Exif,
                ImageFormat.Gif,
                ImageFormat.Icon,
                ImageFormat.Jpeg,
                ImageFormat.MemoryBmp,
                ImageFormat.Png,
                ImageFormat.Tiff,
                ImageFormat.Wmf
            };

            foreach (ImageFormat format in formats)
            {
                // The list covers every format that ImageFormat names, so any other Guid throws.
                if (format.Guid.CompareTo(imageFormatGuid) == 0)
                {
                    return format;
                }
            }

            throw new NotSupportedException((string)new LocalizedString(typeof(ImageHelper), "UnsupportedImageFormatGuid", "The image format GUID {0} is not supported.", new object[] { imageFormatGuid }));
        }

        /// <summary>
        /// Converts an mime content type to a file extension.
        /// </summary>
        /// <param name="contentType">The image content type.</param>
        /// <returns>The normal file extension associated with an image.</returns>
        /// <exception cref="System.NotSupportedException">The image content type is not supported.</exception>
        public static string ExtensionFromContentType(string contentType)
        {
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

                // XPS maps to an extension here, yet TryGetFormatFromContentType does not
                // recognise it, because it has no ImageFormat.
                case "application/vnd.ms-xpsdocument":
                    return "xps";

                default:
                    throw new NotSupportedException((string)new LocalizedString(typeof(ImageHelper), "ExtensionFromContentUnsupportedContentType", "The content type {0} is not supported.", new object[] { contentType }));
            }
        }

        /// <summary>
        /// Returns the image content type that maps to a file extension.
        /// </summary>
        /// <param name="extension">The file extension associated with an image.</param>
        /// <returns>The image content type.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">The image extension is not recognized.</exception>
        public static string ContentTypeFromExtension(string extension)
        {
            // Matching is case-insensitive and accepts the extension with or without its leading
            // dot; a null extension throws before the switch.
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
        /// Returns the image format that maps to a file extension.
        /// </summary>
        /// <param name="extension">The file extension extension associated with an image.</param>
        /// <returns>The image format.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">The image file extension is not recognized.</exception>
        public static ImageFormat FormatFromExtension(string extension)
        {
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

                // WMF and EMF are recognised here but have no content type in
                // ContentTypeFromExtension.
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
        /// Retrieves the ImageFormat for a fax file format.
        /// </summary>
        /// <param name="faxFileFormat">The fax file format.</param>
        /// <returns>The image format.</returns>
        /// <exception cref="System.NotSupportedException">The fax file format is not supported.</exception>
        public static ImageFormat ImageFormatFromFaxFileFormat(FaxFileFormat faxFileFormat)
        {
            switch (faxFileFormat)
            {
                // Both CCITT group 3 and group 4 faxes are stored as TIFF, so this mapping loses
                // the compression scheme.
                case FaxFileFormat.CcittG3:
                    return ImageFormat.Tiff;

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
                    throw new NotSupportedException(string.Format((string)new LocalizedString(typeof(ImageHelper), "UnsupportedFaxFileFormat", "The fax file format {0} is not supported."), faxFileFormat));
            }
        }

        /// <summary>
        /// Retrieves a pixel size for an image descriptor.
        /// </summary>
        /// <param name="target">The target image descriptor.</param>
        /// <param name="source">The source image descriptor.</param>
        /// <returns>The computed size.</returns>
        public static Size GetConsistentSize(Size target, ImageDescriptor source)
        {
            // The target is taken as pixels at 200 by 200 dpi, so a zero width or height is filled
            // in from the source proportions before the pixel size is read back.
            return ImageHelper.GetConsistentDescriptor(ImageDescriptor.FromPixelsAndResolution(target.Width, target.Height, 200.0, 200.0), source).PixelSize;
        }

        /// <summary>
        /// Retrieves a descriptor consistent with a source descriptor.
        /// </summary>
        /// <param name="target">The target descriptor.</param>
        /// <param name="source">The source descriptor.</param>
        /// <returns>The computed descriptor.</returns>
        public static ImageDescriptor GetConsistentDescriptor(ImageDescriptor target, ImageDescriptor source)
        {
            // Zero and NaN both mean unspecified. With both dimensions unspecified, the source
            // descriptor is returned as it is.
            if ((target.Width == 0.0 || Double.IsNaN(target.Width)) && (target.Height == 0.0 || Double.IsNaN(target.Height)))
            {
                return source;
            }

            if (target.Width == 0.0 || Double.IsNaN(target.Width))
            {
                // The width follows the source aspect ratio: a source 8.5 by 11 with a target
                // height of 22 gives a width of 8.5 / 11 * 22 = 17. A source height of zero yields
                // an infinite or NaN width.
                return ImageDescriptor.FromInchesAndResolution((source.Width / source.Height) * target.Height, target.Height, target.HorizontalResolution, target.VerticalResolution);
            }

            if (target.Height == 0.0 || Double.IsNaN(target.Height))
            {
                // The height follows the source aspect ratio: a source 8.5 by 11 with a target
                // width of 17 gives a height of 11 / 8.5 * 17 = 22.
                return ImageDescriptor.FromInchesAndResolution(target.Width, (source.Height / source.Width) * target.Width, target.HorizontalResolution, target.VerticalResolution);
            }

            return target;
        }

        /// <summary>
        /// Retrieves the pages of a collection of image files.
        /// </summary>
        /// <param name="faxFiles">The image files.</param>
        /// <returns>The pages. The user must call Dispose on these pages after use.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Ownership passed to user.")]
        public static IEnumerable<Image> GetPages(IEnumerable<string> faxFiles)
        {
            foreach (var faxFile in faxFiles)
            {
                foreach (var page in ImageHelper.GetPages(faxFile))
                {
                    yield return page;
                }
            }
        }

        /// <summary>
        /// Retrieves the pages of an image file.
        /// </summary>
        /// <param name="imageFile">The image file path.</param>
        /// <returns>The pages. The user must call Dispose on these pages after use.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Ownership passed to user.")]
        public static IEnumerable<Image> GetPages(string imageFile)
        {
            // The source image is disposed only when enumeration finishes or the enumerator is
            // disposed, so a caller that stops early without disposing the enumerator keeps the
            // file open; the yielded pages belong to the caller.
            using (var image = TiffImage.Load(imageFile))
            {
                foreach (var page in image.Pages)
                {
                    yield return page;
                }
            }
        }

        /// <summary>
        /// Retrieves the pages of an image file.
        /// </summary>
        /// <param name="imageFile">The image file path.</param>
        /// <param name="pageStart">The start index.</param>
        /// <param name="pageCount">The number of pages.</param>
        /// <returns>The pages. The user must call Dispose on these pages after use.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Ownership passed to user.")]
        public static IEnumerable<Image> GetPages(string imageFile, int pageStart, int pageCount)
        {
            // Skip and Take are lazy; pages before pageStart are still produced by the loader and
            // are not disposed here. A pageCount of -1 means all remaining pages.
            var pages = ImageHelper.GetPages(imageFile).Skip(pageStart);
            if (pageCount != -1)
            {
                pages = pages.Take(pageCount);
            }

            return pages;
        }

        private static IEnumerable<FileHelper.TempFile> GetPageFiles(IEnumerable<Image> images)
        {
            foreach (var image in images)
            {
                // Each page becomes its own temporary file, written as the sequence is enumerated;
                // the page image itself is not disposed here.
                var file = FileHelper.GetTempFile();
                // Save with only a path keeps the image's own raw format where the image has one.
                image.Save((string)file);
                yield return file;
            }
        }

        /// <summary>
        /// Clones the specified image, converting the pixel format if indicated.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="format">The new pixel format.</param>
        /// <returns>The new image.</returns>
        public static Image Clone(Image image, PixelFormat format)
        {
            // Drawing into a new bitmap converts pixel formats; DrawImageUnscaled still honours
            // resolution, so the resolution is copied first to keep the drawing at a one to one
            // pixel scale.
            Bitmap bitmap = new Bitmap(image.Width, image.Height, format);
            bitmap.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.DrawImageUnscaled(image, 0, 0);
            }

            return bitmap;
        }

        /// <summary>
        /// Converts the pages of an image file to image files.
        /// </summary>
        /// <param name="inputFile">The input image file.</param>
        /// <returns>The image files. The user must call Delete on these files after use.</returns>
        public static IEnumerable<FileHelper.TempFile> ToPageFiles(string inputFile)
        {
            // Nothing is written until the result is enumerated, and every enumeration writes a
            // new set of temporary files.
            return GetPageFiles(ImageHelper.GetPages(new string[] { inputFile }));
        }//ToPageFiles
    }//ImageHelper

    public class PclGenerator
    {
        private int currentPage;
        private readonly List<string> imagePaths;
        private readonly List<Image> images;
        private System.Drawing.Printing.PaperSize paperSize;
        private readonly PaperKind paperKind;

        public PclGenerator(List<Image> imageList, PaperKind paperSize)
        {
            images = imageList;
            paperKind = paperSize;
        }

        public PclGenerator(List<string> imagePaths, PaperKind paperSize)
        {
            this.imagePaths = imagePaths;
            paperKind = paperSize;
        }

        /// <summary>
        /// Load a PclGenerator
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <param name="paperSize">Size of the paper.</param>
        public static PclGenerator Load(string fileName, PaperKind paperSize)
        {
            return new PclGenerator(new List<string> { fileName }, paperSize);
        }

        public void GeneratePcl(string printerName, string pclPath)
        {
            // Resetting the index lets the same generator print again; without it a second call
            // would start past the last page and index out of range.
            currentPage = 0;
            var printDocument = new PrintDocument
            {
                PrinterSettings =
                {
                    PrinterName = printerName,
                    PrintToFile = true,
                    PrintFileName = pclPath
                }
            };
            printDocument.PrintPage += GeneratePage;
            // If the printer offers no paper size of the requested kind, paperSize keeps its
            // previous value, which is null on the first call, and QueryPageSettings then assigns
            // that value.
            for (int i = 0; i < printDocument.PrinterSettings.PaperSizes.Count; i++)
            {
                if (printDocument.PrinterSettings.PaperSizes[i].Kind == paperKind)
                {
                    paperSize = printDocument.PrinterSettings.PaperSizes[i];
                    break;
                }
            }
            // The handler is attached before Print so each page, including the first, gets the
            // chosen paper size and zero margins.
            printDocument.QueryPageSettings += QueryPageSettings;
            printDocument.Print();
        }

        private void QueryPageSettings(object sender, QueryPageSettingsEventArgs e)
        {
            e.PageSettings.PaperSize = paperSize;
            e.PageSettings.Margins = new Margins(0, 0, 0, 0);
        }

        private void GeneratePage(object sender, PrintPageEventArgs e)
        {
            bool isImagesNull = images == null;
            // Exactly one of the two lists is set, depending on the constructor used; when images
            // is null the paths list supplies the page count and each page is loaded from disk as
            // it is printed.
            int numberOfPages = isImagesNull ? imagePaths.Count : images.Count;
            var image = isImagesNull ? Image.FromFile(imagePaths[currentPage]) : images[currentPage];
            // using on a null expression is allowed and disposes nothing, so only images loaded
            // here from a path are disposed; images passed in by the caller stay owned by the
            // caller.
            using (isImagesNull ? image : null)
            {
                // The whole source image in pixels is stretched onto the printable area, so the
                // aspect ratio is not kept; a 1728 by 2200 pixel page is drawn into whatever width
                // and height the paper offers.
                e.Graphics.DrawImage(image, new RectangleF(0, 0, e.PageSettings.PrintableArea.Width, e.PageSettings.PrintableArea.Height), new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
            }
            // The page index advances before the comparison, so with three images the handler
            // draws pages 0, 1 and 2 and sets HasMorePages to false after the third.
            e.HasMorePages = (++currentPage) < numberOfPages;
        }
    }
}
