/*
 * Describes one page image along each axis by its length in inches, its pixel count and its pixels
 * per inch, and stores all three after working out the missing one from the two supplied. The
 * factory methods take inches, millimetres, pixels, XPS documents, TIFF files or raster images,
 * and the value-based ones all end in the validating constructor, which accepts exactly two of the
 * three values per axis. XPS pages are read by joining every fixed document into one page list,
 * slicing it by start and count, and reading each page's FixedPage size at 96 pixels per inch.
 * Rotate and the margin-taking constructor copy the stored measurements and attach a margin. The
 * content-area methods turn that margin, in inches, into pixel offsets and sizes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Windows.Xps.Packaging;
using Fax.Applications;
using Fax.Imaging.Tiff;
using Fax.Localization;
using Fax.Metrics.Performance;

namespace Fax.Imaging
{
    /// <summary>
    /// Reference to an image, which defines its detailed dimensions. All dimensions are fixed positions, but may be measured in both
    /// inches and pixels. Any particular converter is therefore free to choose between the dimension it can use most natively,
    /// comparing them if, perchance it knows both a resolution and the two dimensions.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "")]
    public struct ImageDescriptor
    {
        /// <summary>
        /// Width and height are in inches and resolutions in pixels per inch; the pixel counts are
        /// derived as width × resolution, rounded.
        /// </summary>
        public static ImageDescriptor FromInchesAndResolution(
            double width,
            double height,
            double horizontalResolution,
            double verticalResolution)
        {
            return new ImageDescriptor(width, height, null, null, horizontalResolution, verticalResolution);
        }

        /// <summary>
        /// Millimetres are divided by 25.4 to give inches, so 216 mm becomes about 8.504 in.
        /// </summary>
        public static ImageDescriptor FromMillimetersAndResolution(
            double width,
            double height,
            double horizontalResolution,
            double verticalResolution)
        {
            return FromInchesAndResolution(width/25.4, height/25.4, horizontalResolution, verticalResolution);
        }

        /// <summary>
        /// Inches are derived as pixels / resolution, so 1728 px at 203.2 ppi gives 8.5 in.
        /// </summary>
        public static ImageDescriptor FromPixelsAndResolution(
            int pixelWidth,
            int pixelHeight,
            double horizontalResolution,
            double verticalResolution)
        {
            return new ImageDescriptor(null, null, pixelWidth, pixelHeight, horizontalResolution, verticalResolution);
        }

        /// <summary>
        /// Resolution is derived as pixels / inches, so the two axes can end up with different
        /// resolutions.
        /// </summary>
        public static ImageDescriptor FromInchesAndPixels(
            double width,
            double height,
            int pixelWidth,
            int pixelHeight)
        {
            return new ImageDescriptor(width, height, pixelWidth, pixelHeight, null, null);
        }

        /// <summary>
        /// Example: 216 × 297 mm with 1728 × 2290 px gives 8.504 × 11.693 in, 203.2 ppi across and
        /// about 195.8 ppi down.
        /// </summary>
        public static ImageDescriptor FromMillimetersAndPixels(
            double width,
            double height,
            int pixelWidth,
            int pixelHeight)
        {
            return FromInchesAndPixels(width /25.4, height/25.4, pixelWidth, pixelHeight);
        }
        
        /// <summary>
        /// Reads every page; a page count of -1 means no limit after the start page.
        /// </summary>
        public static ImageDescriptor[] FromXpsDocument(string xpsFile)
        {
            return FromXpsDocumentHelper(xpsFile, 0, -1);
        }

        /// <summary>
        /// pageStart is zero-based because it feeds Skip; pageCount -1 takes every page from
        /// pageStart on.
        /// </summary>
        public static ImageDescriptor[] FromXpsDocument(string xpsFile, int pageStart, int pageCount)
        {
            return FromXpsDocumentHelper(xpsFile, pageStart, pageCount);
        }

        private static ImageDescriptor[] FromXpsDocumentHelper(string xpsFile, int pageStart, int pageCount)
        {
            return FromXpsDocumentWorker(xpsFile, pageStart, pageCount);
        }

        /// <summary>
        /// Opens the XPS file read-only, collects the requested page readers, then turns each one
        /// into a descriptor through GetPageDescriptor. Each stage is timed by a profiler record
        /// from ApplicationServices; the first record is ended by RecordResult once the file is
        /// open, not by a using block.
        /// </summary>
        private static ImageDescriptor[] FromXpsDocumentWorker(string xpsFile, int pageStart, int pageCount)
        {
            var topProfiler = ApplicationServices.Get<ProfilerProvider>()
                .Record("FromXpsDocumentWorker.OpenXps");
            // The using block disposes the package even when one of the checks below throws.
            using (var document = new XpsDocument(xpsFile, System.IO.FileAccess.Read))
            {
                topProfiler.RecordResult();
                IXpsFixedDocumentSequenceReader documentSequenceReader;
                IEnumerable<IXpsFixedPageReader> fixedPaths;
                IXpsFixedPageReader[] sequence;
                using (ApplicationServices.Get<ProfilerProvider>().Record("FromXpsDocumentWorker.FixedDocumentSequenceReader"))
                {
                    documentSequenceReader = document.FixedDocumentSequenceReader;
                    // A document without a fixed document sequence has no pages to read, so it is
                    // rejected before any page is enumerated.
                    if (documentSequenceReader == null)
                    {
                        throw new InvalidOperationException(new LocalizedString(
                            typeof(ImageDescriptor),
                            "ExpectedFixedDocumentSequenceReader",
                            "XPS file is expected to contain a fixed document sequence reader.")
                            );
                    }

                    // Pages of all fixed documents are joined into one sequence, so pageStart
                    // counts across documents: with two documents of 3 pages each, pageStart 4
                    // begins at the second page of the second document.
                    fixedPaths = documentSequenceReader.FixedDocuments
                        .SelectMany(fixedDoc => fixedDoc.FixedPages)

                        // limit results to requested subset of original document
                        .Skip(pageStart);
                    // Only -1 turns the limit off; a pageCount of 0 makes Take yield nothing,
                    // which the empty check below then rejects.
                    if (pageCount != -1)
                    {
                        fixedPaths = fixedPaths.Take(pageCount);
                    }
                    // Building the array fixes the page set once, so the count and the per-page
                    // loop see the same readers.
                    sequence = fixedPaths.ToArray();
                }


              

                int documentPageCount;
                using(ApplicationServices.Get<ProfilerProvider>().Record("FromXpsDocumentWorker.GetPageCount"))
                {
                    documentPageCount = sequence.Length;
                }
                // Also reached when pageStart is at or past the total page count, since Skip then
                // yields nothing.
                if (documentPageCount < 1)
                {
                    throw new InvalidOperationException(new LocalizedString(
                                                            typeof(ImageDescriptor),
                                                            "ExpectedFixedDocumentPages",
                                                            "XPS document must have pages.")
                        );
                }

                // With -1, or a pageCount larger than the number found, the array is sized from
                // the pages actually found.
                if (pageCount == -1 || pageCount > documentPageCount)
                {
                    pageCount = documentPageCount;
                }
                
                // After the clamp pageCount equals sequence.Length, because Take never returns
                // more pages than asked, so every loop index is inside the array.
                var result = new ImageDescriptor[pageCount];
                for (int i = 0; i < pageCount; i++)
                {
                    result[i] = GetPageDescriptor(sequence, i);
                }
                document.Close();
                return result;
            }
        }

        /// <summary>
        /// Reads the page's XML nodes in order and builds a descriptor from the first node named
        /// FixedPage; if the document ends without one, the page is rejected.
        /// </summary>
        private static ImageDescriptor GetPageDescriptor(IXpsFixedPageReader[] sequence, int i)
        {
            // Name is checked on every node, including end tags and text, so the first FixedPage
            // start tag met is the one used.
            var xmlReader = sequence[i].XmlReader;
            while (xmlReader.Read())
            {
                switch (xmlReader.Name)
                {
                    case "FixedPage":
                        var widthInInches = GetDoubleAttribute(xmlReader, "Width");
                        var heightInPixels = GetDoubleAttribute(xmlReader, "Height");

                        // Width and Height are rounded half up to whole pixels and taken as pixel
                        // counts at a fixed 96 per inch, so the size in inches follows as pixels /
                        // 96: a Width of 816 gives 8.5 in.
                        return new ImageDescriptor(null, null, (int) (widthInInches + .5), (int) (heightInPixels + .5), 96.0, 96.0);
                }
            }

            throw new InvalidOperationException(new LocalizedString(
                    typeof(ImageDescriptor),
                    "MissingFixedPage",
                    "XPS page must have a 'FixedPage' element.")
                    );
        }

        /// <summary>
        /// Reads the attribute on the reader's current element; a missing attribute throws with its
        /// name, and text that is not a number makes Double.Parse throw.
        /// </summary>
        private static double GetDoubleAttribute(XmlReader reader, string attributeName)
        {
            string resultString = reader.GetAttribute(attributeName);

            if (resultString == null)
            {
                throw new InvalidOperationException(new LocalizedString(
                    typeof(ImageDescriptor),
                    "MissingAttribute",
                    "Document should have a '{0}' attribute.",
                    attributeName
                    ));
            }

            // The value is parsed with the invariant culture, so the current culture's decimal
            // separator does not change how the value is read.
            return Double.Parse(resultString, System.Globalization.CultureInfo.InvariantCulture);
        }


        /// <summary>
        /// A pageCount of -1 is passed on to TiffHelper as null; any other value is passed
        /// unchanged.
        /// </summary>
        public static ImageDescriptor[] FromTiffFile(
            string sourceFile,
            int pageStart,
            int pageCount)
        {
            return TiffHelper.EnumerateImageDescriptors(sourceFile, pageStart, pageCount == -1 ? (int?)null : pageCount).ToArray();
        }

        /// <summary>
        /// Uses the bitmap's pixel size and its stored horizontal and vertical resolution; the
        /// inches are derived from them.
        /// </summary>
        public static ImageDescriptor FromRasterImage(System.Drawing.Image imageSource)
        {
            return FromPixelsAndResolution(imageSource.Width, imageSource.Height, imageSource.HorizontalResolution, imageSource.VerticalResolution);
        }
        
        /// <summary>
        /// pageStart and pageCount go to ImageHelper.GetPages as given, and each page image it
        /// returns becomes one descriptor.
        /// </summary>
        public static ImageDescriptor[] FromRasterFile(
            string rasterFile,
            int pageStart,
            int pageCount)
        {
            IEnumerable<Image> result = ImageHelper.GetPages(rasterFile, pageStart, pageCount);
            return result.Select(FromRasterImage).ToArray();
        }

        /// <summary>
        /// Each axis needs exactly two of its three measurements (inches, pixels, pixels per inch),
        /// and the third is derived below; any other combination throws InvalidOperationException.
        /// </summary>
        public ImageDescriptor(double? width,
                               double? height,
                               int? pixelWidth,
                               int? pixelHeight,
                               double? horizontalResolution,
                               double? verticalResolution)
        {
            if (width.HasValue && pixelWidth.HasValue && horizontalResolution.HasValue)
            {
                throw new InvalidOperationException(new LocalizedString(
                                                        typeof (ImageDescriptor),
                                                        "SuppliedAllThreeValues.Horizontal",
                                                        "Only two of the three horizontal measurements can be supplied.")
                    );
            }
            // The vertical axis follows the same rules, using height, pixel height and vertical
            // resolution.
            if (height.HasValue && pixelHeight.HasValue && verticalResolution.HasValue)
            {
                throw new InvalidOperationException(new LocalizedString(
                                                        typeof (ImageDescriptor),
                                                        "SuppliedAllThreeValues.Vertical",
                                                        "Only two of the three vertical measurements can be supplied.")
                    );
            }

            // This test passes only when two values are present: width and pixels, width and
            // resolution, or pixels and resolution. With width alone, the second clause holds and
            // it throws.
            if ((!width.HasValue && (!pixelWidth.HasValue || !horizontalResolution.HasValue))
                || (!pixelWidth.HasValue && (!width.HasValue || ! horizontalResolution.HasValue)))
            {
                throw new InvalidOperationException(new LocalizedString(
                                                        typeof (ImageDescriptor),
                                                        "SuppliedLessThanTwoValues.Horizontal",
                                                        "At least two of the three horizontal measurements must be supplied.")
                    );
            }
            if ((!height.HasValue && (!pixelHeight.HasValue || ! verticalResolution.HasValue))
                || (!pixelHeight.HasValue && (!height.HasValue || ! verticalResolution.HasValue)))
            {
                throw new InvalidOperationException(new LocalizedString(
                                                        typeof (ImageDescriptor),
                                                        "SuppliedLessThanTwoValues.Vertical",
                                                        "At least two of the three vertical measurements must be supplied.")
                    );
            }

            // Inches = pixels / resolution, pixels = inches × resolution rounded, resolution =
            // pixels / inches. Dividing the int by a double is done in floating point, so 1728 /
            // 203.2 gives 8.5 and is not truncated.
            this.width = width ?? pixelWidth.Value/horizontalResolution.Value;
            this.pixelWidth = pixelWidth ?? CalculatePixels(width.Value, horizontalResolution.Value);
            this.horizontalResolution = horizontalResolution ?? pixelWidth.Value/width.Value;

            this.height = height ?? pixelHeight.Value/verticalResolution.Value;
            this.pixelHeight = pixelHeight ?? CalculatePixels(height.Value, verticalResolution.Value);
            this.verticalResolution = verticalResolution ?? pixelHeight.Value/height.Value;

            // New descriptors start with an empty margin; only the Border-taking constructor sets
            // one.
            this.margin = new Border();
        }

        /// <summary>
        /// Copies every stored measurement as it is, with no checks and no derivation, and replaces
        /// only the margin.
        /// </summary>
        public ImageDescriptor(ImageDescriptor original, Border margin)
            : this(original.width, original.height, original.pixelWidth, original.pixelHeight, original.horizontalResolution, original.verticalResolution, margin)
        {

        }

        /// <summary>
        /// Assigns each value directly and skips the two-of-three checks; its callers here pass
        /// values taken from an existing descriptor.
        /// </summary>
        ImageDescriptor(double width,
                        double height,
                        int pixelWidth,
                        int pixelHeight,
                        double horizontalResolution,
                        double verticalResolution,
                        Border margin)
        {

            this.width = width;
            this.height = height;
            this.pixelWidth = pixelWidth;
            this.pixelHeight = pixelHeight;
            this.horizontalResolution = horizontalResolution;
            this.verticalResolution = verticalResolution;
            this.margin = margin;
        }

        /// <summary>
        /// Returns a copy with the margin rotated by margin.Rotate. Quarter turns also swap width
        /// with height, the pixel counts and the two resolutions, while None and the half turn keep
        /// them; any other value throws ArgumentOutOfRangeException.
        /// </summary>
        public ImageDescriptor Rotate(Rotation rotation)
        {
            Border updatedCrop = this.margin.Rotate(rotation);
            switch (rotation)
            {
                case Rotation.None:
                    return new ImageDescriptor(
                        this.width,
                        this.height,
                        this.pixelWidth,
                        this.pixelHeight,
                        this.horizontalResolution,
                        this.verticalResolution,
                        updatedCrop);

                // A 1728 × 2290 page at 203.2 × 195.8 ppi becomes 2290 × 1728 at 195.8 × 203.2
                // ppi.
                case Rotation.Clockwise90:
                    return new ImageDescriptor(
                        this.height,
                        this.width,
                        this.pixelHeight,
                        this.pixelWidth,
                        this.verticalResolution,
                        this.horizontalResolution,
                        updatedCrop);

                case Rotation.Clockwise180:
                    return new ImageDescriptor(
                        this.width,
                        this.height,
                        this.pixelWidth,
                        this.pixelHeight,
                        this.horizontalResolution,
                        this.verticalResolution,
                        updatedCrop);

                case Rotation.Clockwise270:
                    return new ImageDescriptor(
                        this.height,
                        this.width,
                        this.pixelHeight,
                        this.pixelWidth,
                        this.verticalResolution,
                        this.horizontalResolution,
                        updatedCrop);

                default:
                    throw new ArgumentOutOfRangeException("rotation");
            }
        }


        /// <summary>
        /// Pixels per inch
        /// </summary>
        public double HorizontalResolution
        {
            get { return this.horizontalResolution; }
        }

        /// <summary>
        /// Pixels per inch
        /// </summary>
        public double VerticalResolution
        {
            get { return this.verticalResolution; }
        }



        public int PixelWidth
        {
            get { return this.pixelWidth; }
        }

        public int PixelHeight
        {
            get { return this.pixelHeight; }
        }

        /// <summary>
        /// Packs the two pixel counts into a System.Drawing.Size.
        /// </summary>
        public Size PixelSize
        {
            get { return new Size(this.PixelWidth, this.PixelHeight); }
        }



        /// <summary>
        /// In inches, either as given or derived as pixels / resolution.
        /// </summary>
        public double Width
        {
            get { return this.width; }
        }

        public double Height
        {
            get { return this.height; }
        }

        /// <summary>
        /// Margin lengths are subtracted from the inch width and height below, so they are in
        /// inches as well.
        /// </summary>
        public Border Margin
        {
            get { return this.margin; }
        }



        /// <summary>
        /// Returns a descriptor for the area inside the margin at the same resolutions, with an
        /// empty margin. Pixel sizes are truncated, not rounded: 8.5 in less 0.25 in on each side
        /// at 203.2 ppi is 8.0 × 203.2 = 1625.6, so 1625 px, where CalculateContentPixelWidth gives
        /// 1626.
        /// </summary>
        public ImageDescriptor GetContentArea()
        {
            double innerWidth = this.Width - this.margin.Left - this.margin.Right;
            double innerHeight = this.Height - this.margin.Top - this.margin.Bottom;

            var innerPixelWidth = (int)(innerWidth * this.HorizontalResolution);
            var innerPixelHeight = (int)(innerHeight * this.VerticalResolution);


            return new ImageDescriptor(null,
                                       null,
                                       innerPixelWidth,
                                       innerPixelHeight,
                                       this.HorizontalResolution,
                                       this.VerticalResolution);
        }


        /// <summary>
        /// Pixel offset of the content's left edge: margin plus padding in inches, times
        /// resolution, rounded.
        /// </summary>
        public int CalculateContentPixelLeft(Border padding = default(Border))
        {
            return CalculatePixels(this.Margin.Left + padding.Left, this.HorizontalResolution);
        }

        public int CalculateContentPixelTop(Border padding = default(Border))
        {
            return CalculatePixels(this.Margin.Top + padding.Top, this.VerticalResolution);
        }



        /// <summary>
        /// Width left after both margins and both paddings, in pixels: Width 8.5 in, margins of 0.5
        /// in on each side and 203.2 ppi give round(7.5 × 203.2) = 1524.
        /// </summary>
        public int CalculateContentPixelWidth(Border padding = default(Border))
        {
            return CalculatePixels(this.Width,
                                   this.Margin.Left + padding.Left,
                                   this.margin.Right + padding.Right,
                                   this.HorizontalResolution
                                   );
        }

        public int CalculateContentPixelHeight(Border padding = default(Border))
        {
            return CalculatePixels(this.Height,
                                   this.Margin.Top + padding.Top,
                                   this.margin.Bottom + padding.Bottom,
                                   this.VerticalResolution);
        }




        /// <summary>
        /// Subtracts both crops before converting, so the result is one rounded value, not the
        /// difference of separately rounded ones.
        /// </summary>
        public static int CalculatePixels(double length, double crop1, double crop2, double resolution)
        {
            return CalculatePixels(length - crop1 - crop2, resolution);
        }

        /// <summary>
        /// Math.Round by default rounds an exact .5 to the even neighbour, so 2.5 becomes 2 and 3.5
        /// becomes 4.
        /// </summary>
        static int CalculatePixels(double length, double resolution)
        {
            return (int)Math.Round(length * resolution);
        }



        /// <summary>
        /// All six measurements are serialized as stored; data contract deserialization does not
        /// run the constructors, so restored values are neither derived again nor checked.
        /// </summary>
        [DataMember]
        internal double horizontalResolution;
        [DataMember]
        internal double verticalResolution;

        [DataMember]
        internal int pixelHeight;
        [DataMember]
        internal int pixelWidth;

        [DataMember]
        internal double width;
        [DataMember]
        internal double height;

        /// <summary>
        /// The margin is serialized with the measurements, so it survives a round trip.
        /// </summary>
        [DataMember]
        internal Border margin;
    }
}
