/*
 * Opens Tiff files through TiffFile to report on their pages or to rearrange them. The read-only
 * queries open the file, walk its directories and read size or resolution from each directory's
 * Info. Append, both Insert overloads, Combine, both Extract overloads, Explode and Rewrite all
 * end in the private Insert. That Insert copies the directories chosen by EnumerateDirectories
 * into the destination and splices them into its directory chain by rewriting the offset that
 * pointed at the insertion point. DemandFaxability walks every page and throws on the first one
 * whose compression, options tag, resolution or width fails its checks.
 */
#region Using
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using Fax.IO;
using Fax.Localization;
#endregion

namespace Fax.Imaging.Tiff {
    
    
    /// <summary>
    /// Supplies helper methods for working with Tiff files.
    /// </summary>
    public static class TiffHelper {
        
        #region Methods
        
        #region IsTiff is the best method to use when discretionary processing must occur
        /// <summary>
        /// Returns <c>true</c>, if the specified file is a Tiff file. 
        /// Returns <c>false</c>, otherwise.
        /// </summary>
        /// <remarks>
        /// If a file does not manifest an identifying marker, 
        /// <see cref="Tiff.TiffFile"/> may throw various exceptions.
        /// <para><list type="bullet">
        /// <item><term><see cref="System.Exception"/></term><description>
        /// Superclass of any and all exceptions thrown.
        /// </description></item>
        /// </list></para>
        /// </remarks>
        public static bool IsTiff(string file) {
            // Opening the file is the whole test. Any exception from the constructor or from
            // disposal is caught and turned into false, so a missing, locked or malformed file
            // gives the same answer.
            try {
                using (new TiffFile(file, TiffFileMode.Read)) { }
                return true;
            } catch (Exception) { 
                return false;
            }
        }
        #endregion
        
        /// <summary>
        /// Counts directories, one per page; each call opens and walks the file again.
        /// </summary>
        public static int GetImageCount(string file) {
            using (TiffFile tiff = new TiffFile(file, TiffFileMode.Read)) {
                return tiff.Directories().Count();
            }
        }
        
        public static IList<Size> GetImageDimensions(string file) {
            using(TiffFile tiff = new TiffFile(file, TiffFileMode.Read)) {
                // ToList forces the projection while the file is still open; a lazy Select
                // returned past the using block would run after the file had been disposed.
                return tiff.Directories().Select(GetImageDimensions).ToList();
            }
        }
        
        public static Size GetImageDimensions(string file, int imageIndex) {
            using(TiffFile tiff = new TiffFile(file, TiffFileMode.Read)) {
                // ElementAt throws ArgumentOutOfRangeException when imageIndex is negative or at
                // or past the page count.
                TiffDirectory directory = tiff.Directories().ElementAt(imageIndex);
                return GetImageDimensions(directory);
            }
        }
        
        /// <example>
        /// Use this method to determine whether image is a letter at 200 DPI.
        /// 8.5 in = 1700 px -> 200 DPI
        /// 11.0 in = 2200 px -> 200 DPI
        /// </example>
        public static SizeF GetImageResolution(string file, int imageIndex) {
            using(TiffFile tiff = new TiffFile(file, TiffFileMode.Read)) {
                TiffDirectory directory = tiff.Directories().ElementAt(imageIndex);
                // The entry values are loaded here, before the resolution rationals are taken from
                // Info.
                directory.ReadValues(tiff);
                return GetImageResolution(directory);
            }
        }

        /// <summary>
        /// Enumerates all image descriptors associated with the specified
        /// file.
        /// </summary>
        /// <exception cref="System.IO.IOException"/>
        /// <exception cref="System.IO.FileNotFoundException"/>
        /// <exception cref="Fax.Imaging.Tiff.TiffFormatException"/>
        public static IEnumerable<ImageDescriptor> EnumerateImageDescriptors(
            string file, int startingImage = 0, int? imageCount = null) {

            // Being an iterator, the file is opened on the first MoveNext, not at the call, and
            // stays open until enumeration ends or the enumerator is disposed; breaking out of a
            // foreach early still closes it.
            using (TiffFile f = new TiffFile(file, TiffFileMode.Read)) {
                foreach (TiffDirectory dir in TiffHelper.EnumerateDirectories(f,
                    startingImage, imageCount)) {
                    // Each directory's values are read before its descriptor is built, because
                    // CreateImageDescriptor takes everything from Info.
                    dir.ReadValues(f);
                    yield return TiffHelper.CreateImageDescriptor(dir);
                }
            }
        }

        /// <summary>
        /// Creates and returns a new image descriptor with the specified
        /// Tiff directory.
        /// </summary>
        /// <param name="directory">Tiff directory in an open Tiff file</param>
        /// <returns>New image descriptor with the specified Tiff directory
        /// </returns>
        public static ImageDescriptor CreateImageDescriptor(TiffDirectory directory) {
            // Relies on Info already holding the directory's values, as EnumerateImageDescriptors
            // ensures by calling ReadValues first.
            Size imageSize = GetImageDimensions(directory);
            SizeF resolution = GetImageResolution(directory);

            return ImageDescriptor.FromPixelsAndResolution(
                imageSize.Width, imageSize.Height,
                resolution.Width, resolution.Height);
        }
        
        /// <summary>
        /// REWRITES a valid Tiff file by creating and writing a new Tiff file.
        /// </summary>
        public static void Rewrite(string file) {
            // The temporary file gets a random name in the same folder as the target, so
            // File.Replace swaps two files on the same volume.
            string destinationFileName = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(file)), Path.GetRandomFileName());
            
            try {
                // The copy is always written little-endian, whatever the source's byte order. Both
                // files are disposed, source first, before File.Replace runs, so neither is still
                // open when it is swapped.
                using (TiffFile destinationFile = new TiffFile(destinationFileName, TiffFileMode.Create, Endian.Little))
                using (TiffFile sourceFile = new TiffFile(file, TiffFileMode.Read)) {
                    // Copies every page from the first one with no count limit, and marks the
                    // compression options entries of each page before it is copied.
                    Insert(sourceFile, 0, null, destinationFile, null, AlwaysWriteCompressionOptions);
                }
                
                // Moves the new file over the original; the null backup name means no copy of the
                // original is kept.
                File.Replace(destinationFileName, file, null);
            }
            catch (Exception) {
                // Removes the partial temporary file. A failure to delete is swallowed so that the
                // bare throw below rethrows the first exception with its stack intact.
                try {
                    File.Delete(destinationFileName);
                } catch(Exception) {
                    
                }
                
                throw;
            }
        }

        /// <summary>
        /// Runs on each source directory just before it is copied. For T4 or T6 compression it sets
        /// MustWrite on the matching options entry; any other compression leaves the directory
        /// unchanged.
        /// </summary>
        static void AlwaysWriteCompressionOptions(TiffDirectory directory) {
            if (directory.Contains(TiffTag.Compression) && directory.Info.Compression == TiffCompression.T4Encoding) {
                TiffDirectoryEntry entry = directory[(ushort)TiffTag.T4Options];
                entry.MustWrite = true;
            }

            if (directory.Contains(TiffTag.Compression) && directory.Info.Compression == TiffCompression.T6Encoding) {
                TiffDirectoryEntry entry = directory[(ushort)TiffTag.T6Options];
                entry.MustWrite = true;
            }
        }

        /// <summary>
        /// Appends the specified source file at the end of the specified
        /// destination file.
        /// </summary>
        public static void Append(string sourceFile, int sourceStartingImage,
            int? sourceImageCount, string destinationFile) {

            FileInfo destInfo = new FileInfo(destinationFile);

            // A destination that exists and holds bytes is opened for modification and gets the
            // pages after its last one. A missing or zero-length destination is created instead,
            // because there is nothing to modify. The created file uses TiffFile's default byte
            // order, while the Modify path passes Little.
            if (destInfo.Exists && destInfo.Length > 0) {
                TiffHelper.Insert(sourceFile, sourceStartingImage,
                    sourceImageCount, destinationFile, null);
                return;
            }
            
            using (TiffFile destinationFileInstance = new TiffFile(destinationFile,
                TiffFileMode.Create)) {
                using(TiffFile sourceFileInstance = new TiffFile(sourceFile,
                    TiffFileMode.Read)) {

                    TiffHelper.Insert(sourceFileInstance, sourceStartingImage,
                        sourceImageCount, destinationFileInstance, null);
                }
            }
        }

        /// <summary>
        /// Inserts the specified source file at the location after the image
        /// at the specified insertion index.
        /// </summary>
        /// <param name="insertionIndex">
        /// Index of the image in the destination file after which to insert the
        /// file.
        /// <para>
        /// Specify null to insert at the end, 0 to insert at the beginning.
        /// </para>
        /// </param>
        public static void Insert(string sourceFile, int sourceStartingImage,
            int? sourceImageCount, string destinationFile, int? insertionIndex) {

            // The destination stays open for modification while the source is read, and both stay
            // open across the whole copy.
            using (TiffFile destinationFileInstance = new TiffFile(destinationFile,
                TiffFileMode.Modify, Endian.Little)) {
                using (TiffFile sourceFileInstance = new TiffFile(sourceFile,
                    TiffFileMode.Read)) {

                    TiffHelper.Insert(sourceFileInstance, sourceStartingImage,
                        sourceImageCount, destinationFileInstance, insertionIndex);
                }
            }
        }

        /// <summary>
        /// Combines the specified collection of source files into the
        /// specified destination file.
        /// </summary>
        /// <param name="sourceFiles">Collection of Tiff source files</param>
        /// <param name="destinationFile">File where to write the output</param>
        /// <returns>
        /// The number of pages contained in the destination file.
        /// </returns>
        public static int Combine(IEnumerable<string> sourceFiles, string destinationFile) {
            // Bad input is rejected before the destination is created, so no output file is made.
            // A null collection gives ArgumentNullException and an empty one gives
            // ArgumentOutOfRangeException.
            if (sourceFiles == null) {
                throw new ArgumentNullException("sourceFiles");
            }
            
            if (!sourceFiles.Any()) {
                throw new ArgumentOutOfRangeException("sourceFiles");
            }

            using (TiffFile destinationFileInstance = new TiffFile(destinationFile,
                TiffFileMode.Create, Endian.Little)) {

                // Each source is appended after the pages already copied. For example, sources A
                // with 2 pages and B with 3 give 5 pages, A's first.
                foreach (string sourceFile in sourceFiles) {
                    using (TiffFile sourceFileInstance = new TiffFile(sourceFile,
                        TiffFileMode.Read)) {

                        TiffHelper.Insert(sourceFileInstance, 0, null,
                            destinationFileInstance, null);
                    }
                }

                // The pages are counted while the destination is still open, after every source
                // has been written.
                return destinationFileInstance.Directories().Count();
            }
        }

        /// <summary>
        /// Explodes the specified source file into the specified collection
        /// of destination files,
        /// </summary>
        /// <param name="sourceFile">Source file</param>
        /// <param name="destinationFiles">
        /// Collection of destination files into which the individual pages of
        /// the source file will be extracted.
        /// </param>
        public static void Explode(string sourceFile,
            IEnumerable<string> destinationFiles) {

            int i = 0;
            // The lambda captures i and increments it each time Extract pulls a spec, so the files
            // [a, b, c] become (a, 0, 1), (b, 1, 1) and (c, 2, 1). With more files than pages, the
            // first spec past the last page throws "Image {0} does not exist", after the earlier
            // files have been written.
            TiffHelper.Extract(sourceFile, destinationFiles.Select(
                file => new TiffHelperFileSpec(file, i++, 1))); 
        }

        /// <summary>
        /// Extracts individual pages from the specified source file into the
        /// specified destination files.
        /// </summary>
        /// <param name="sourceFile">Source Tiff file</param>
        /// <param name="splitSpecs">
        /// Collection of destination file specifications
        /// </param>
        public static void Extract(string sourceFile,
            IEnumerable<TiffHelperFileSpec> splitSpecs) {

            // The source is opened once for all specs. Each spec opens its own destination in
            // Create mode and gets its pages at index 0.
            using (TiffFile sourceFileInstance = new TiffFile(sourceFile, TiffFileMode.Read)) {
                foreach (TiffHelperFileSpec splitSpec in splitSpecs) {
                    using (TiffFile destinationFileInstance = new TiffFile(
                        splitSpec.File, TiffFileMode.Create)) {

                            // The spec's ImageCount always has a value, so exactly that many pages
                            // must exist from StartingImage on, or EnumerateDirectories throws
                            // once they run out.
                            TiffHelper.Insert(sourceFileInstance, splitSpec.StartingImage,
                                splitSpec.ImageCount, destinationFileInstance, 0);
                        }
                    }
            }
        }

        /// <summary>
        /// Extracts individual images from the specified source file into the
        /// specified destination file.
        /// </summary>
        public static void Extract(string sourceFile, int startingImage,
            int? imageCount, string destinationFile) {

            using (TiffFile sourceFileInstance = new TiffFile(sourceFile, TiffFileMode.Read)) {
                using (TiffFile destinationFileInstance = new TiffFile(destinationFile,
                    TiffFileMode.Create)) {

                        // A null imageCount copies every page from startingImage through the last.
                        TiffHelper.Insert(sourceFileInstance, startingImage, imageCount,
                            destinationFileInstance, 0);
                    }
            }
        }

        static void Insert(TiffFile source, int sourceStartingImage, int? sourceImageCount,
            TiffFile destination, int? insertionIndex, Action<TiffDirectory> modifier = null) {

            // field is the directory after which new pages go. Null means the new pages become the
            // first ones, so the header's first-directory offset is the link that gets rewritten.
            TiffDirectory field;
            if (insertionIndex == null) {
                // On a destination with no directories LastOrDefault returns null, so appending to
                // an empty file behaves like inserting at index 0.
                field = destination.Directories().LastOrDefault();
            } else if (insertionIndex == 0) {
                field = null;
            } else {
                // For an index n above zero the predecessor is zero-based directory n-1. For
                // example, insertionIndex 2 puts the new pages after the second page. ElementAt
                // throws if the destination has fewer than n pages or n is negative.
                field = destination.Directories().ElementAt(insertionIndex.Value - 1);
            }
            
            // num records where the chain continued after the insertion point. It is passed to
            // every Copy and finally written into the last inserted directory, so the pages that
            // followed stay linked.
            long num = (field == null) ? destination.Header.FirstDirectoryOffset : field.NextDirectoryOffset;
            bool flag = false;
            foreach (TiffDirectory directory in EnumerateDirectories(source, sourceStartingImage, sourceImageCount)) {
                // The destination is moved to its end before each copy, and the modifier changes
                // the source directory before Copy reads it.
                destination.SeekToEnd();
                if (modifier != null) {
                    modifier(directory);
                }
                directory.Copy(source, destination, num);
                // Relinks the chain one directory at a time. Inserting S1 and S2 after P rewrites
                // P to point at S1, then S1 to point at S2.
                if (field == null) {
                    destination.Header.FirstDirectoryOffset = directory.Offset;
                    destination.Header.RewriteFirstDirectoryOffset(destination);
                } else {
                    field.NextDirectoryOffset = directory.Offset;
                    field.RewriteNextDirectoryOffset(destination);
                }
                // The directory just copied becomes the predecessor for the next one.
                field = directory;
                flag = true;
            }
            // flag is false only if nothing was copied. When EnumerateDirectories throws at the
            // end of its sequence, the loop ends by exception and this step is not reached.
            if (flag) {
                field.NextDirectoryOffset = num;
                field.RewriteNextDirectoryOffset(destination);
            }
        }

        /// <exception cref="System.ArgumentOutOfRangeException"/>
        public static IEnumerable<TiffDirectory> EnumerateDirectories(
            TiffFile file, int startingImage = 0, int? imageCount = null) {
            
            // Because this is an iterator, these argument checks run on the first MoveNext, not
            // when the method is called.
            if (startingImage < 0) {
                throw new ArgumentOutOfRangeException("startingImage",
                    (string)new LocalizedString(typeof(TiffHelper), "StartingImageNegative",
                        "Starting image cannot be negative."));
            }

            if (imageCount != null && imageCount <= 0) {
                throw new ArgumentOutOfRangeException("imageCount",
                    (string)new LocalizedString(typeof(TiffHelper), "ImageCountZeroOrNegative",
                        "Image count must be greater than zero."));
            }

            // Skip and Take stay lazy over file.Directories(), so directories are read only as the
            // consumer pulls them.
            var directories = file.Directories().Skip(startingImage);
            if (imageCount != null) {
                directories = directories.Take(imageCount.Value);
            }

            // The checks after the loop run only once the consumer has taken every directory, so
            // the consumer has already processed them when an exception arrives.
            int directoryCount = 0;
            foreach (var directory in directories) {
                yield return directory;
                directoryCount++;
            }

            // A startingImage at or past the page count yields nothing and lands here. For
            // example, startingImage 5 in a 3-page file throws StartingImageTooBig.
            if (directoryCount == 0) {
                throw new ArgumentOutOfRangeException("startingImage",
                    (string)new LocalizedString(typeof(TiffHelper), "StartingImageTooBig",
                        "Image {0} does not exist.", new object[] { startingImage }));
            }

            // For example, in a 3-page file with startingImage 2 and imageCount 2, one directory
            // is yielded and then ImageCountTooBig is thrown.
            if (imageCount != null && imageCount != directoryCount) {
                throw new ArgumentOutOfRangeException("imageCount",
                    (string)new LocalizedString(typeof(TiffHelper), "ImageCountTooBig",
                        "There are not {0} images following image {1}.",
                        new object[] { imageCount, startingImage }));
            }
        }

        static Size GetImageDimensions(TiffDirectory directory) {
            // Width comes from ImageWidth and height from ImageLength.
            return new Size(directory.Info.ImageWidth, directory.Info.ImageLength);
        }

        /// <summary>
        /// Calculates and returns the horizontal and vertical image resolution
        /// of the specified directory.
        /// </summary>
        /// <param name="directory">Directory</param>
        /// <returns>
        /// Image resolution (pixels per inch) extracted from X and Y resolution
        /// tags within the directory.
        /// </returns>
        static SizeF GetImageResolution(TiffDirectory directory) {
            // Each rational's quotient is narrowed to float; for example, XResolution 400/2 gives
            // 200.0.
            return new SizeF(
                (float)directory.Info.XResolution.Result,
                (float)directory.Info.YResolution.Result);
        }

        static int Round(double value) {
            // Adds 0.5 and truncates: 199.6 becomes 200 and 199.4 becomes 199.
            return (int)(value + 0.5);
        }

        public static void DemandFaxability(string fileName, FaxResolution resolution) {
            // The candidates are US Letter, US Legal and A4 at the requested resolution; every
            // page is compared against all three.
            List<ImageDescriptor> list = new List<ImageDescriptor>();
            list.Add(ImageDescriptorFactory.GetFaxDescriptor(
                FaxSize.USLetter, resolution));
            list.Add(ImageDescriptorFactory.GetFaxDescriptor(
                FaxSize.USLegal, resolution));
            list.Add(ImageDescriptorFactory.GetFaxDescriptor(
                FaxSize.A4, resolution));

            using (TiffFile file = new TiffFile(fileName, TiffFileMode.Read)) {
                foreach (TiffDirectory directory in file.Directories()) {

                    // Values are loaded before Info and the options entries are examined.
                    directory.ReadValues(file);

                    if (directory.Info.Compression != TiffCompression.T4Encoding &&
                        directory.Info.Compression != TiffCompression.T6Encoding) {

                        throw new InvalidOperationException(
                            (string)new LocalizedString(typeof(TiffHelper), "NonFaxableCompression",
                                "Page has non-faxable compression, {0}.  Expected {1} or {2}.",
                                new object[] { directory.Info.Compression,
                                    TiffCompression.T4Encoding, TiffCompression.T6Encoding }));
                    }

                    // The options entry must have IsFromFile set; an entry that the indexer
                    // returns without it set fails.
                    if (directory.Info.Compression == TiffCompression.T4Encoding &&
                        !directory[TiffTag.T4Options].IsFromFile) {

                        throw new InvalidOperationException(
                            (string)new LocalizedString(typeof(TiffHelper), "NoT4OptionsTag",
                                "Page is missing the T4Options tag."));
                    }

                    if (directory.Info.Compression == TiffCompression.T6Encoding &&
                        !directory[TiffTag.T6Options].IsFromFile) {

                        throw new InvalidOperationException(
                            (string)new LocalizedString(typeof(TiffHelper), "NoT6OptionsTag",
                                "Page is missing the T6Options tag."));
                    }

                    // Both sides are rounded before comparing, so 199.6 in the file matches a
                    // descriptor resolution of 200.2.
                    int dirXResult = Round(directory.Info.XResolution.Result);
                    int dirYResult = Round(directory.Info.YResolution.Result);
                    int dirImageWidth = directory.Info.ImageWidth;

                    // Each test stands alone against any of the three descriptors, so a page can
                    // pass horizontal resolution with one size and width with another. Height is
                    // never compared. A file with no directories passes every check.
                    var matches = list.Where(descriptor => Round(descriptor.HorizontalResolution) == dirXResult);
                    if (!matches.Any()) {
                        throw new NotSupportedException(
                            (string)new LocalizedString(typeof(TiffHelper), "WrongHorizontalResolution",
                                "Page is {0} horizontal DPI. This doesn't match any supported horizontal resolution.",
                                new object[] { directory.Info.XResolution.Result }));
                    }

                    matches = list.Where(descriptor => Round(descriptor.VerticalResolution) == dirYResult);
                    if (!matches.Any()) {
                        throw new NotSupportedException(
                            (string)new LocalizedString(typeof(TiffHelper), "WrongVerticalResolution",
                                "Page is {0} vertical DPI.  This doesn't match any supported vertical resolution.",
                                new object[] { directory.Info.YResolution.Result }));
                    }

                    // Width must equal a descriptor's PixelWidth exactly, with no rounding.
                    matches = list.Where(descriptor => descriptor.PixelWidth == dirImageWidth);
                    if (!matches.Any()) {
                        throw new NotSupportedException(
                            (string)new LocalizedString(typeof(TiffHelper), "WrongWidth",
                                "Page is {0} pixels wide.  This doesn't match any supported width in pixels.",
                                new object[] { directory.Info.ImageWidth }));
                    }
                }
            }
        }
        
        #endregion
    }
}
