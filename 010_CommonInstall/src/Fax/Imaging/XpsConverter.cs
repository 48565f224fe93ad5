using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Xml;
using Fax.Collections;
using Fax.Imaging.Render;
using Fax.IO;
using IoRectangle = System.Drawing.Rectangle;
using IoPoint = System.Drawing.Point;
using DrawingSize = System.Drawing.Size;
using DrawingPoint = System.Drawing.Point;
using MediaPoint = System.Windows.Point;
using MediaSize = System.Windows.Size;
using DrawingRectangle = System.Drawing.Rectangle;
using Fax.Localization;

namespace Fax.Imaging
{
    /// <summary>
    /// Helper class for converting to and from the Xps format.
    /// </summary>
    public static class XpsConverter
    {
        #region From Fax

        /// <summary>
        /// Converts a Fax (Tiff/Jpeg/etc.) to an Xps.
        /// </summary>
        /// <param name="faxFiles">Fax source files.  One Xps page is created per fax file.</param>
        /// <param name="xpsFile">Destination Xps location.  The Xps file must not currently exist.</param>
        /// <remarks>
        /// The XPS is created with default sizes -- normally LTR.  The image is contained within the pageFile and, whenever
        /// necessary, will be shrunk to fit properly.
        /// </remarks>
        public static void FromFax(IEnumerable<string> faxFiles, string xpsFile)
        {
            XpsHelper.WpfInvoker(() => FromFaxSta(faxFiles, xpsFile));
        }

        static void FromFaxSta(IEnumerable<string> pageFiles, string xpsFile)
        {
            // Stays true when pageFiles yields nothing; the document is still created and closed
            // first, so an empty input leaves an XPS file on disk before the ArgumentException is
            // thrown.
            var isEmpty = true;
            // The disposer outlives the XpsDocument block, so temporary PNG copies are deleted
            // only after the package is closed and no page part still needs reading from them.
            using (var disposer = new BatchDisposer())
            using (var xpsDocument = new XpsDocument(xpsFile, FileAccess.Write))
            {
                var sequenceWriter = xpsDocument.AddFixedDocumentSequence();
                IXpsFixedDocumentWriter documentWriter = sequenceWriter.AddFixedDocument();
                foreach (var pageFile in pageFiles)
                {
                    isEmpty = false;
                    //Create a Fixed Page object
                    IXpsFixedPageWriter pageWriter = documentWriter.AddFixedPage();

                    ImageFormat imageFormat;
                    string sourcePath;
                    ImageDescriptor imageMetrics;
                    using (var image = Image.FromFile(pageFile))
                    {
                        // Only JPEG and TIFF pass through unchanged; any other raw format, such as
                        // BMP or GIF, is re-encoded to PNG in a temporary file.
                        imageFormat = FilterToXpsSupportedRasterTypes(image.RawFormat);
                        // Formats are compared by Guid because ImageFormat instances from an image
                        // are not guaranteed to be the same objects as the static properties.
                        if (imageFormat.Guid != image.RawFormat.Guid)
                        {
                            //Xps only supports various raster formats; convert to Png (lossless) if it doesn't match.
                            var tempFile = FileHelper.GetTempFile();
                            disposer.Add(tempFile);
                            sourcePath = tempFile.Path;
                            imageFormat = ImageFormat.Png;
                            image.Save(sourcePath, imageFormat);
                        }
                        else
                        {
                            sourcePath = pageFile;
                            imageFormat = image.RawFormat;
                        }

                        //Get a copy of the scan area for later
                        imageMetrics = new ImageDescriptor(null, null, image.Width, image.Height, image.HorizontalResolution,
                                                           image.VerticalResolution);
                    }

                    //Create the image and copy the full CCITT-G3/G4 raster
                    var image2 = pageWriter.AddImage(RasterToXpsImageType(imageFormat));
                    using (var readStream = File.OpenRead(sourcePath))
                    using (var writeStream = image2.GetStream())
                        foreach (var chunk in GetChunks(readStream, 4096))
                            writeStream.Write(chunk, 0, chunk.Length);
                    // The image part must be committed before the page markup refers to its Uri.
                    image2.Commit();


                    XmlWriter xw = pageWriter.XmlWriter;
                    {
                        //Write the markup which specifies the graphics.
                        WriteXml(xw, image2.Uri.ToString(), imageMetrics);

                        pageWriter.Commit();
                    }
                }

                // Commits go from the innermost writer outward: pages, then the document, then the
                // sequence.
                documentWriter.Commit();
                sequenceWriter.Commit();

                xpsDocument.Close();
            }

            if (isEmpty)
                throw new ArgumentException(new LocalizedString(typeof (XpsConverter), "NoPageFiles", "Cannot build an XPS when there are no page files."), "pageFiles");
        }

        /// <summary>
        /// Yields the same buffer instance on every full-size chunk, so a caller must consume each
        /// chunk before advancing; collecting them into a list would hold repeated references to
        /// one array.
        /// </summary>
        static IEnumerable<byte[]> GetChunks(Stream stream, int maxChunkSize)
        {
            byte[] chunk = new byte[maxChunkSize];
            // Length is sampled once, so the stream must be seekable and must not grow while
            // chunks are taken. Example: 10000 bytes gives chunks of 4096, 4096 and 1808.
            long length = stream.Length;
            while (length > 0)
            {
                long count = Math.Min(length, maxChunkSize);
                if (count != chunk.Length)
                    chunk = new byte[count];

                // The Read return value is ignored, so this relies on a file stream filling the
                // whole request; a short read would yield a chunk whose tail holds stale bytes
                // from the previous iteration.
                stream.Read(chunk, 0, (int)count);
                yield return chunk;

                length -= count;
            }
        }

        static ImageFormat FilterToXpsSupportedRasterTypes(ImageFormat format)
        {
            //Xps only supports various raster formats; otherwise convert
            if (format.Guid == ImageFormat.Jpeg.Guid || format.Guid == ImageFormat.Tiff.Guid)
                return format;
            return ImageFormat.Png;
        }

        static XpsImageType RasterToXpsImageType(ImageFormat format)
        {
            if (format.Guid == ImageFormat.Jpeg.Guid)
                return XpsImageType.JpegImageType;
            if (format.Guid == ImageFormat.Tiff.Guid)
                return XpsImageType.TiffImageType;
            return XpsImageType.PngImageType;
        }

        /// <summary>
        /// Writes the fixed page markup that places the image on a letter-sized page.
        /// </summary>
        static ImageDescriptor WriteXml(XmlWriter xmlWriter, string imageResource, ImageDescriptor sourceDescriptor)
        {
            // XPS page units are 1/96 inch, so all pixel sizes below are inches times 96; letter
            // portrait becomes 816 x 1056.
            const double dpi = 96;

            //Assume the printer will autofit only when page cropping and rotation isn't needed.
            var autoFitSettings = new FaxFormatterAutoFitSettings()
                                      {
                                          AllowReductionToFit = true,
                                          AllowCroppingToFit = false,
                                          AllowSlightCroppingToFit = false,
                                          AllowRotateToFit = false
                                      };

            var formatterSettings = new FaxFormatterSettings {AutoFitSettings = autoFitSettings};

            var availableTargets = new List<FaxFormatterTargetSettings>();
            formatterSettings.AvailableTargets = availableTargets;

            // Both orientations of letter are offered so the formatter can pick whichever suits
            // the image, even though rotation itself is disabled.
            availableTargets.Add(new FaxFormatterTargetSettings
                                     {
                                         Target = new ImageDescriptor(8.5, 11, null, null, dpi, dpi),
                                     });
            availableTargets.Add(new FaxFormatterTargetSettings
                                     {
                                         Target = new ImageDescriptor(11, 8.5, null, null, dpi, dpi),
                                     });

            var logic = FaxFormatter.Format(sourceDescriptor, formatterSettings);
            var content = logic.Target;

            var targetPageBounds = new SizeF(content.PixelWidth, content.PixelHeight);

            //Scale to the DPI That will be applied later
            var sz = new MediaSize(sourceDescriptor.Width*logic.Scale*dpi,
                                   sourceDescriptor.Height*logic.Scale*dpi);

            // Centres the placed image; a negative offset would only occur if the formatter chose
            // a scale larger than the page allows.
            var position = new MediaPoint( //Fit into the scaled page
                (targetPageBounds.Width - sz.Width)/2,
                (targetPageBounds.Height - sz.Height)/2);

            // InvariantCulture keeps the decimal separator distinct from the list separators, as
            // the page size attributes do.
            var strAdjusted = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", position.X, position.Y, sz.Width, sz.Height);

                //Since the dpi are now all at dpi, the actual box that the source needs to fit into is the same as the Source image pixel width/height,
            string strSourceRect = string.Format(CultureInfo.InvariantCulture, "0,0,{0},{1}",
                                                 // Step 5: Place the final rectangle in XPS Compatible Coorindates
                                                 // stick to the source image pixel width
                                                 sourceDescriptor.Width*dpi, sourceDescriptor.Height*dpi);

            //Configure the page and the image
            xmlWriter.WriteStartElement("FixedPage");
            xmlWriter.WriteAttributeString("Width", targetPageBounds.Width.ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteAttributeString("Height", targetPageBounds.Height.ToString(CultureInfo.InvariantCulture));
            // The XPS namespace is written as a plain attribute on the root FixedPage element.
            xmlWriter.WriteAttributeString("xmlns", "http://schemas.microsoft.com/xps/2005/06");
            xmlWriter.WriteAttributeString("xml:lang", "en-US");
            xmlWriter.WriteStartElement("Path");
                        
            xmlWriter.WriteStartElement("Path.Fill");
            xmlWriter.WriteStartElement("ImageBrush");
            xmlWriter.WriteAttributeString("TileMode", "None");
            xmlWriter.WriteAttributeString("Viewbox", strSourceRect);
            xmlWriter.WriteAttributeString("ViewboxUnits", "Absolute");
            xmlWriter.WriteAttributeString("Viewport", strAdjusted);
            xmlWriter.WriteAttributeString("ViewportUnits", "Absolute");
            xmlWriter.WriteAttributeString("ImageSource", imageResource);
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("Path.Data");
            xmlWriter.WriteStartElement("PathGeometry");
            xmlWriter.WriteStartElement("PathFigure");
            xmlWriter.WriteAttributeString("StartPoint", "0,0");
            xmlWriter.WriteAttributeString("IsClosed", "true");
            xmlWriter.WriteStartElement("PolyLineSegment");
            // The path covers the whole page, so the image brush is only visible where its
            // viewport falls inside the page.
            xmlWriter.WriteAttributeString("Points",
                                           string.Format(CultureInfo.InvariantCulture, "{0},0 {0},{1} 0,{1}", targetPageBounds.Width,
                                                         targetPageBounds.Height));
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
            return content;
        }

        #endregion

        #region From Xaml

        /// <summary>
        /// Converts Xaml to an Xps
        /// </summary>
        /// <param name="xamlFile">Xaml source text file.</param>
        /// <param name="xpsFile">Xps destination file.</param>
        public static void FromXaml(string xamlFile, string xpsFile)
        {
            XpsHelper.WpfInvoker(() => FromXamlSta(xamlFile, xpsFile));
        }

        static void FromXamlSta(string xamlFile, string xpsFile)
        {
            using (var textReader = new StreamReader(xamlFile, Encoding.UTF8))
            using (var xmlReader = XmlReader.Create(textReader))
            {
                // Any root element that is not an IDocumentPaginatorSource, such as a plain
                // control, is rejected here before the XPS file is created.
                var source = XamlReader.Load(xmlReader) as IDocumentPaginatorSource;
                if (source == null)
                    throw
                        new NotSupportedException(new LocalizedString(typeof (XpsConverter), "ExpectedDocumentPaginatorSource",
                                                                     "Text file contains invalid characters and cannot be converted."));

                using (var xpsDocument = new XpsDocument(xpsFile, FileAccess.Write))
                {
                    var writer = XpsDocument.CreateXpsDocumentWriter(xpsDocument);

                    //Write the single page.
                    writer.Write(source.DocumentPaginator);
                    xpsDocument.Close();
                }
            }
        }

        #endregion

        #region Xps To Raster

        public static void ToRaster(string xpsFile, FaxFormatterWork[] work, string faxFile)
        {
            ToRaster(xpsFile, 0, -1, work, faxFile);
        }

        public static void ToRaster(string xpsFile, int pageStart, int pageCount, FaxFormatterWork[] work, string faxFile)
        {
            using (var stream = new FileStream(faxFile, FileMode.Create, FileAccess.ReadWrite))
                ToRaster(xpsFile, pageStart, pageCount, work, stream);
        }

        public static void ToRaster(string xpsFile, FaxFormatterWork[] work, Stream stream)
        {
            ToRaster(xpsFile, 0, -1, work, stream);
        }

        public static void ToRaster(string xpsFile, int pageStart, int pageCount, FaxFormatterWork[] work, Stream stream)
        {
            XpsHelper.WpfInvoker(() => ToRasterSta(xpsFile, pageStart, pageCount, work, stream));
        }

        public static void ToRaster(string xpsFile, int pageStart, int pageCount, FaxFormatterWork[] work, Func<int, string> getFileName)
        {
            XpsHelper.WpfInvoker(() => ToRasterSta(xpsFile, pageStart, pageCount, work, getFileName));
        }

        static IEnumerable<BitmapSource> ToRasterPages(string xpsFile, int pageStart, int pageCount, FaxFormatterWork[] work)
        {
            using (var xpsDocument = new XpsDocument(xpsFile, FileAccess.Read))
            {
                var sequence = xpsDocument.GetFixedDocumentSequence();
                if (sequence == null)
                    throw new InvalidOperationException(new LocalizedString(typeof (XpsConverter), "ExpectedFixedDocumentSequence",
                                                                            "XPS file is expected to contain a fixed document sequence."));

                var paginator = sequence.DocumentPaginator;

                // A pageCount of -1 means all pages from pageStart to the end of the document.
                if (pageCount == -1)
                    pageCount = paginator.PageCount - pageStart;

                for (var i = 0; i < pageCount; ++i)
                {
                    // work is indexed relative to pageStart, so work[0] describes page pageStart
                    // rather than page zero.
                    if (work.Length <= i)
                        throw
                            new ArgumentOutOfRangeException("work",
                                                            new LocalizedString(typeof (XpsConverter), "PageIndexOutOfRange",
                                                                                "Cannot render page {0}.  Formatter work has {1} pages.", i,
                                                                                work.Length));
                    yield return RenderPage(paginator, pageStart + i, work[i]);
                }

                //XpsDocument fails to dispose everything if this object is not explicitly closed.
                xpsDocument.Close();
            }
        }

        static void ToRasterSta(string xpsFile, int pageStart, int pageCount, FaxFormatterWork[] work,
                                          Func<int, string> getFileName)
        {
            var i = 0;
            foreach (var bitmap in ToRasterPages(xpsFile, pageStart, pageCount, work))
            {
                using (var stream = new FileStream(getFileName(i), FileMode.Create, FileAccess.ReadWrite))
                {
                    // Each page gets its own encoder, so per-page formats in work may differ in
                    // this overload.
                    var encoder = GetRasterEncoder(work[i].FileFormat);
                    BitmapFrame frame = BitmapFrame.Create(bitmap);
                    encoder.Frames.Add(frame);
                    encoder.Save(stream);
                    i++;
                }
            }
        }

        static void ToRasterSta(string xpsFile, int pageStart, int pageCount, FaxFormatterWork[] work,
                                          Stream faxFileStream)
        {
            // Only the first work entry's format is used, so all pages share one multi-frame
            // encoder and output file.
            var bitmapEncoder = GetRasterEncoder(work.First().FileFormat);
            foreach (var bitmap in ToRasterPages(xpsFile, pageStart, pageCount, work))
            {
                    BitmapMetadata metadata = null;
                    if (bitmapEncoder is TiffBitmapEncoder)
                    {
                        metadata = new BitmapMetadata("tiff");
                        metadata.Comment = "Jackalope";
                        // Tag 292 is the TIFF T4Options field, written as zero on every frame.
                        metadata.SetQuery("/ifd/{ushort=292}", 0);
                    }

                    BitmapFrame frame = BitmapFrame.Create(bitmap, null, metadata, null);
                    bitmapEncoder.Frames.Add(frame);
            }
            bitmapEncoder.Save(faxFileStream);
        }

        static BitmapSource RenderPage(DocumentPaginator paginator, int pageIndex, FaxFormatterWork work)
        {
            if (pageIndex >= paginator.PageCount)
                throw new ArgumentOutOfRangeException("pageIndex");


            using (var page = paginator.GetPage(pageIndex))
            {
                /*
                 * This code has real fundamental problems when paginators exceed the maximum supported page width in WPF.
                 * The scale factors calculated by FaxFormatter are based off of measurement -- which caps out at the maximum pixel size supported
                 * by WPF.  Thus, everything here calculates on that value.
                 * 
                 * As a result: when the xps page is larger than the max page size we should fax it and the fax is very small.
                 */
                if ((int) (page.Size.Width + .5) != work.Source.PixelWidth)
                    throw new InvalidOperationException(new LocalizedString(typeof (XpsConverter), "UnexpectedSourceWidth",
                                                                            "The element's width does not match the expected width.  Expected: {0}; Actual:{1}",
                                                                            page.Size.Width, work.Source.PixelWidth));
                if ((int) (page.Size.Height + .5) != work.Source.PixelHeight)
                    throw new InvalidOperationException(new LocalizedString(typeof (XpsConverter), "UnexpectedSourceHeight",
                                                                            "The element's height does not match the expected height.  Expected: {0}; Actual:{1}",
                                                                            page.Size.Height, work.Source.PixelHeight));

                return Render(page.Visual, work);
            }
        }

        /// <summary>
        /// Renders a page and scales to fit
        /// In the true spirit of the Xps workarounds, this method uses RenderTargetBitmaps in expansive ways.
        /// </summary>
        static BitmapSource Render(Visual page, FaxFormatterWork work)
        {
            var source = work.Source;
            var sourceContent = source.GetContentArea();

            //Center the page in the middle
            ((FixedPage) page).HorizontalAlignment = HorizontalAlignment.Center;
            ((FixedPage) page).VerticalAlignment = VerticalAlignment.Center;

            // Measurements are conveted first to pixel dimensions
            var target = new RenderTargetBitmap(work.Target.PixelWidth, work.Target.PixelHeight, work.Target.HorizontalResolution,
                                                work.Target.VerticalResolution, PixelFormats.Default);

            //Clip the page to the content region
            var clip = new ContainerVisual();
            clip.Clip =
                new RectangleGeometry(new Rect(source.CalculateContentPixelLeft(), source.CalculateContentPixelTop(),
                                               sourceContent.CalculateContentPixelWidth(),
                                               sourceContent.CalculateContentPixelHeight()));

            //Add it to the page
            clip.Children.Add(page);

            //Release some resources like line drawings, etc.
            ReleaseXpsPageResourcesHack(page);

            //Add a white page
            var drawing = new DrawingVisual();
            using (var ctx = drawing.RenderOpen())
                ctx.DrawRectangle(System.Windows.Media.Brushes.White, null, new Rect(0, 0, work.Target.PixelWidth, work.Target.PixelHeight));

            //First pass renders the white page
            target.Render(drawing);

            // With no scale the clip is rendered straight onto the target; otherwise it is
            // rasterised at source size first so scaling and rotation act on bitmaps.
            if (work.Scale == 1)
            {
                // Passing the height twice turns about (h/2, h/2), which puts a 90 turn (the only
                // one the formatter asks for) at the origin, as the scaled branch's TransformedBitmap
                // does whatever the centre; 180 and 270 would need other centres.
                clip.Transform = GetRotationTransform(work.Rotate, sourceContent.PixelHeight, sourceContent.PixelHeight);

                //Lay the resulting page over the target
                target.Render(clip);
            }
            else
            {
                // We have to scale to 1 and then then rotate separately.  otherwise scaling is lost and anti-aliasing goes to hell.
                // we do this by rendering the clip to a target, then adding an additional transformation on top of that.
                var unscaled = new RenderTargetBitmap(sourceContent.PixelWidth, sourceContent.PixelHeight,
                                                      sourceContent.HorizontalResolution, sourceContent.VerticalResolution,
                                                      PixelFormats.Default);

                // The clip is sized to the content area, so any part of the page outside it is
                // dropped before scaling.
                unscaled.Render(clip);

                //Scale it
                var scaled = new TransformedBitmap();
                scaled.BeginInit();
                scaled.Source = unscaled;
                scaled.Transform = new ScaleTransform(work.Scale, work.Scale, 0, 0);
                scaled.EndInit();

                //Rotate it
                var rotated = new TransformedBitmap();
                rotated.BeginInit();
                rotated.Source = scaled;
                rotated.Transform = GetRotationTransform(work.Rotate, sourceContent.PixelWidth, sourceContent.PixelHeight);
                rotated.EndInit();

                //Render the resulting page in a drawing set to high quality and draw it over the target
                var group = new DrawingGroup();
                // The scaling mode is read from a static field so internal callers can change the
                // quality used for every later render.
                RenderOptions.SetBitmapScalingMode(group, XpsConverter.ToRasterBitmapScalingMode);

                group.Children.Add(new ImageDrawing(rotated, new Rect(0, 0, rotated.PixelWidth, rotated.PixelHeight)));
                var groupVisual = new DrawingVisual();

                using (var ctx = groupVisual.RenderOpen())
                    ctx.DrawDrawing(group);

                target.Render(groupVisual);
                // Called again after rendering because the page was attached to the clip and drawn
                // into several bitmaps.
                ReleaseXpsPageResourcesHack(page);
            }

            return target;
        }

        /// <summary>
        /// Rotation is about the centre of the given box; only quarter turns and None are accepted.
        /// </summary>
        static Transform GetRotationTransform(Rotation rotation, double width, double height)
        {
            switch (rotation)
            {
                case Rotation.Clockwise90:
                    return new RotateTransform(90, width/2, height/2);
                case Rotation.Clockwise180:
                    return new RotateTransform(180, width/2, height/2);
                case Rotation.Clockwise270:
                    return new RotateTransform(270, width/2, height/2);
                case Rotation.None:
                    return Transform.Identity;
                default:
                    throw new ArgumentOutOfRangeException("rotation",
                                                          new LocalizedString(typeof (XpsConverter), "GetRotationTransform.RotationOutOfRange",
                                                                              "Rotation {0} is not supported.", rotation));
            }
        }


        /// <summary>
        /// The real issue here is that the XpsToRaster methods breaks one page into multiple frames.  When saving, it seems that the rasters 
        /// hang onto the original page being used for those various frames.  The result is that it uses only resources needed for the last page.
        /// </summary>
        internal static void ReleaseXpsPageResourcesHack(Visual page)
        {
            ((FixedPage) page).UpdateLayout();
        }

        internal static void ReleaseXpsPageResourcesHack(DocumentPage page)
        {
            ReleaseXpsPageResourcesHack(page.Visual);
        }

        internal static BitmapScalingMode ToRasterBitmapScalingMode = BitmapScalingMode.HighQuality;

        #endregion

        #region Interpret Format

        /// <summary>
        /// Only the two CCITT formats produce fax-style TIFF compression; the other formats ignore
        /// colour mode unless the bitmap was prepared for them.
        /// </summary>
        public static BitmapEncoder GetRasterEncoder(FaxFileFormat fileFormat)
        {
            switch (fileFormat)
            {
                case FaxFileFormat.CcittG3:
                    return new TiffBitmapEncoder() {Compression = TiffCompressOption.Ccitt3};
                case FaxFileFormat.CcittG4:
                    return new TiffBitmapEncoder() {Compression = TiffCompressOption.Ccitt4};
                case FaxFileFormat.Jpeg:
                    return new JpegBitmapEncoder();
                case FaxFileFormat.Gif:
                    return new GifBitmapEncoder();
                case FaxFileFormat.Bmp:
                    return new BmpBitmapEncoder();
                case FaxFileFormat.Png:
                    return new PngBitmapEncoder();
                case FaxFileFormat.Wmp:
                    return new WmpBitmapEncoder();
            }
            throw new ArgumentOutOfRangeException("fileFormat");
        }

        public static System.Windows.Media.PixelFormat GetPixelFormat(FaxColorMode colorMode)
        {
            switch (colorMode)
            {
                case FaxColorMode.BlackAndWhite:
                    // BlackWhite is one bit per pixel, the depth CCITT compression needs.
                    return PixelFormats.BlackWhite;
                case FaxColorMode.Grayscale:
                    return PixelFormats.Gray8;
                case FaxColorMode.Color:
                    return PixelFormats.Default;
            }
            throw new ArgumentOutOfRangeException("colorMode");
        }

        public static Rect GetContentRect(ImageDescriptor image)
        {
            //Content dimensions in Media Dip
            return new Rect(image.CalculateContentPixelLeft(), image.CalculateContentPixelTop(),
                            image.CalculateContentPixelWidth(), image.CalculateContentPixelHeight());
        }

        #endregion
    }
}
