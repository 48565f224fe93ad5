using System;
using System.Collections.Generic;
using Fax.IO;
using Fax.Localization;

using System.Drawing;
using System.IO;
using System.Linq;

namespace Fax.Imaging.Tiff
{
    /// <summary>
    /// Provides convenient methods for manipulating TIFF files.
    /// </summary>
    public static class TiffHelper
    {
        /// <summary>
        /// Gets a value indicating whether the file is a TIFF file or not.
        /// </summary>
        /// <param name="file">The filename to check.</param>
        /// <returns>True if <paramref name="file"/> is a TIFF file.</returns>
        public static bool IsTiff(string file)
        {
            // Opening the file in read mode is the only test made, so any exception from the
            // constructor (missing file, locked file, bad header) reports false rather than
            // propagating.
            try
            {
                using (var tif = new TiffFile(file, TiffFileMode.Read))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the number of images in the file. It is assumed that the file exists
        /// and has a structure utilizing a valid TIFF header, the first image file directory,
        /// normal offsets (not large values) and valid TIFF directory entries for a normal TIFF file.
        /// There may be more directories, but not fewer.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns>The number of images in the file.</returns>
        public static int GetImageCount(string file)
        {
            using (var tif = new TiffFile(file, TiffFileMode.Read))
            {
                // Directories() is enumerated to the end, so the count costs a walk of the whole
                // directory chain.
                return tif.Directories().Count();
            }
        }

        /// <summary>
        /// Gets the dimensions of all of the images in the file.
        /// It is assumed that the file exists
        /// and has a structure utilizing a valid TIFF header, the first image file directory,
        /// normal offsets (not large values) and valid TIFF directory entries for a normal TIFF file.
        /// There may be more directories, but not fewer.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns>The dimensions of each image, in pixels.</returns>
        public static IList<Size> GetImageDimensions(string file)
        {
            using (var tif = new TiffFile(file, TiffFileMode.Read))
            {
                return tif.Directories().Select(GetImageDimensions).ToList();
            }
        }

        /// <summary>
        /// Gets the dimensions of the specified image in the file.
        /// It is assumed that the file exists
        /// and has a structure utilizing a valid TIFF header, the first image file directory,
        /// normal offsets (not large values) and valid TIFF directory entries for a normal TIFF file.
        /// There may be more directories, but not fewer.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="imageIndex">Zero-based index of the image.</param>
        /// <returns>The dimensions of <paramref name="imageIndex"/> in the file, in pixels.</returns>
        public static Size GetImageDimensions(string file, int imageIndex)
        {
            using (var tif = new TiffFile(file, TiffFileMode.Read))
            {
                // ElementAt throws ArgumentOutOfRangeException when imageIndex is negative or past
                // the last directory.
                var directory = tif.Directories().ElementAt(imageIndex);
                return GetImageDimensions(directory);
            }
        }

        /// <summary>
        /// Gets the resolution of the specified image in the file.
        /// It is assumed that the file exists
        /// and has a structure utilizing a valid TIFF header, the first image file directory,
        /// normal offsets (not large values) and valid TIFF directory entries for a normal TIFF file.
        /// There may be more directories, but not fewer.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="imageIndex">Zero-based index of the image.</param>
        /// <returns>The resolution of <paramref name="imageIndex"/> in the file, in pixels per inch.</returns>
        public static SizeF GetImageResolution(string file, int imageIndex)
        {
            using (var tif = new TiffFile(file, TiffFileMode.Read))
            {
                var directory = tif.Directories().ElementAt(imageIndex);
                // Values are read before the resolution is taken, because the rational resolution
                // entries are needed for it.
                directory.ReadValues(tif);
                return GetImageResolution(directory);
            }
        }

        /// <summary>
        /// Enumerates the supported image descriptors for each image in the file. By default,
        /// it is assumed the file exists. An exception will be throw while enumerating if the
        /// file does not exist etc.
        /// </summary>
        /// <param name="file">The filename to read the image descriptors from.</param>
        /// <param name="startingImage">Optional, the zero-based image to start enumerating at. Defaults to image index 0 (the first image).</param>
        /// <param name="imageCount">Optional, the maximum number of images to enumerate. Defaults to null (all images in the file).</param>
        /// <returns>A list of image descriptors for all of the images in the file.</returns>
        public static IEnumerable<ImageDescriptor> EnumerateImageDescriptors(string file, int startingImage = 0, int? imageCount = null)
        {
            // Because this is an iterator, the file is opened only when enumeration starts, and it
            // stays open until enumeration finishes or the enumerator is disposed.
            using (var tif = new TiffFile(file, TiffFileMode.Read))
            {
                foreach (var dir in EnumerateDirectories(tif, startingImage, imageCount))
                {
                    // Each directory's values must be read from this still-open file before the
                    // descriptor is built.
                    dir.ReadValues(tif);
                    yield return CreateImageDescriptor(dir);
                }
            }
        }

        /// <summary>
        /// Creates an image descriptor from a TIFF directory.
        /// </summary>
        /// <param name="directory">The directory to read the values from. It is assumed to have been read from the file.</param>
        /// <returns>An image descriptor representing the directory.</returns>
        public static ImageDescriptor CreateImageDescriptor(TiffDirectory directory)
        {
            var dimensions = GetImageDimensions(directory);
            var resolution = GetImageResolution(directory);
            return ImageDescriptor.FromPixelsAndResolution(dimensions.Width, dimensions.Height, resolution.Width, resolution.Height);
        }

        /// <summary>
        /// If LargeTIFF spec directories or offsets exist in a file, this will rewrite the file
        /// using normal directories and offsets, assuming the file fits within the bounds of
        /// a regular TIFF file.
        /// </summary>
        /// <param name="file">The file to rewrite in place.</param>
        public static void Rewrite(string file)
        {
            // The whole copy is built in a temporary file first, so the original is replaced only
            // after every page has been written.
            var temporaryFile = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(file)), Path.GetRandomFileName());
            try
            {
                using (var destination = new TiffFile(temporaryFile, TiffFileMode.Create, Endian.Little))
                {
                    using (var source = new TiffFile(file, TiffFileMode.Read))
                    {
                        // Copying every page into a new file lays out all directories and offsets
                        // again, and the modifier forces the compression options tags to be
                        // written.
                        Insert(source, 0, null, destination, null, AlwaysWriteCompressionOptions);
                    }
                }
                // File.Replace swaps the finished file over the original. A null backup name means
                // no backup copy is kept.
                File.Replace(temporaryFile, file, null);
            }
            catch (Exception)
            {
                // Cleanup failures are swallowed so that the original exception is the one
                // rethrown.
                try
                {
                    File.Delete(temporaryFile);
                }
                catch (Exception)
                {
                    // Just ignore errors here.
                }
                throw;
            }
        }

        /// <summary>
        /// When a page uses T4 or T6 compression, its matching options entry is marked to be
        /// written, so the rewritten file keeps it. The indexer is expected to return that entry.
        /// </summary>
        private static void AlwaysWriteCompressionOptions(TiffDirectory directory)
        {
            if (directory.Contains(TiffTag.Compression) &&
                directory.Info.Compression == TiffCompression.T4Encoding)
            {
                var t4options = directory[(ushort)TiffTag.T4Options]; t4options.MustWrite = true;
            }
            if (directory.Contains(TiffTag.Compression) &&
                directory.Info.Compression == TiffCompression.T6Encoding)
            {
                var t6options = directory[(ushort)TiffTag.T6Options]; t6options.MustWrite = true;
            }
        }

        /// <summary>
        /// Appends the images in <paramref name="sourceFile"/> to <paramref name="destinationFile"/>.
        /// If <paramref name="destinationFile"/> does not yet exist, the file is created as well.
        /// It is assumed that the file exists
        /// and has a structure utilizing a valid TIFF header, the first image file directory,
        /// normal offsets (not large values) and valid TIFF directory entries for a normal TIFF file.
        /// There may be more directories, but not fewer.
        /// </summary>
        /// <param name="sourceFile">The file to read images from.</param>
        /// <param name="sourceStartingImage">The zero-based image index to start copying images from the source file.</param>
        /// <param name="sourceImageCount">Optional. The number of images to copy from <paramref name="sourceFile"/>. Defaults to null (all images to the end of the file).</param>
        /// <param name="destinationFile">The file to append images to.</param>
        public static void Append(string sourceFile, int sourceStartingImage, int? sourceImageCount, string destinationFile)
        {
            var info = new FileInfo(destinationFile);
            // An empty existing file has no TIFF header, so it is created again instead of being
            // modified.
            if (info.Exists &&
                info.Length > 0)
            {
                Insert(sourceFile, sourceStartingImage, sourceImageCount, destinationFile, null);
                return;
            }
            // Must also create the file.
            using (var destination = new TiffFile(destinationFile, TiffFileMode.Create))
            using (var source = new TiffFile(sourceFile, TiffFileMode.Read))
            {
                Insert(source, sourceStartingImage, sourceImageCount, destination, null);
            }
        }

        /// <summary>
        /// Inserts one TIFF file into another TIFF file.
        /// It is assumed that the file exists
        /// and has a structure utilizing a valid TIFF header, the first image file directory,
        /// normal offsets (not large values) and valid TIFF directory entries for a normal TIFF file.
        /// There may be more directories, but not fewer.
        /// </summary>
        /// <param name="sourceFile">The source file containing the images to insert into the destination file.</param>
        /// <param name="sourceStartingImage">The zero-based index of the first image in the <paramref name="sourceFile"/> to insert.</param>
        /// <param name="sourceImageCount">The number of images to copy or null to copy all the remaining images after <paramref name="sourceStartingImage"/>.</param>
        /// <param name="destinationFile">The destination file. The images are inserted into this file.</param>
        /// <param name="insertionIndex">The index of where to insert images in the destination file. Specify 0 to prepend images or null to append them.</param>
        public static void Insert(string sourceFile, int sourceStartingImage, int? sourceImageCount, string destinationFile, int? insertionIndex)
        {
            // The endian argument applies to new data. The existing file is opened in modify mode
            // and its pages are kept.
            using (var destination = new TiffFile(destinationFile, TiffFileMode.Modify, Endian.Little))
            using (var source = new TiffFile(sourceFile, TiffFileMode.Read))
            {
                Insert(source, sourceStartingImage, sourceImageCount, destination, insertionIndex);
            }
        }

        /// <summary>
        /// Combines a sequence of one or more TIFF files into a new destination file.
        /// It is assumed that the source files exist
        /// and have a structure utilizing valid TIFF headers, the first image file directory,
        /// normal offsets (not large values) and valid TIFF directory entries for a normal TIFF file.
        /// There may be more directories in the source files, but not fewer.
        /// </summary>
        /// <param name="sourceFiles">The sequence of source files to copy into <paramref name="destinationFile"/>.</param>
        /// <param name="destinationFile">The path to the file to create.</param>
        /// <returns>The total number of images in the combined file.</returns>
        public static int Combine(IEnumerable<string> sourceFiles, string destinationFile)
        {
            if (sourceFiles == null)
            {
                throw new ArgumentNullException(nameof(sourceFiles));
            }
            // An empty sequence is rejected, so the destination never ends up with a header and no
            // pages.
            if (!sourceFiles.Any())
            {
                throw new ArgumentOutOfRangeException(nameof(sourceFiles));
            }
            using (var destination = new TiffFile(destinationFile, TiffFileMode.Create, Endian.Little))
            {
                foreach (var file in sourceFiles)
                {
                    using (var source = new TiffFile(file, TiffFileMode.Read))
                    {
                        Insert(source, 0, null, destination, null);
                    }
                }
                // The count is taken from the destination, so it includes every page from every
                // source.
                return destination.Directories().Count();
            }
        }

        /// <summary>
        /// Inverse function of <see cref="Combine(IEnumerable{string}, string)"/>, in that it disassociates a TIFF file into multiple new files, one per image.
        /// It is assumed that the file exists
        /// and has a structure utilizing a valid TIFF header, the first image file directory,
        /// normal offsets (not large values) and valid TIFF directory entries for a normal TIFF file.
        /// There may be more directories, but not fewer.
        /// </summary>
        /// <param name="sourceFile">The file containing a set of images to split into individual files.</param>
        /// <param name="destinationFiles">The names of the new files, one per image.</param>
        public static void Explode(string sourceFile, IEnumerable<string> destinationFiles)
        {
            // The counter is captured by the lambda and increases as each name is enumerated, so
            // the nth name receives page n. With more names than pages, enumeration fails with
            // "does not exist".
            var i = 0;
            Extract(sourceFile, destinationFiles.Select(file => new TiffHelperFileSpec(file, i++, 1)));
        }

        /// <summary>
        /// User-aware version of <see cref="Explode(string, IEnumerable{string})"/> that allows multiple files each consisting
        /// of an arbitrary number of images. For example, you may have a 24-page TIFF file and you want to extract images 1-5 into
        /// invoice1.tif, 6-20 into invoice2.tif, and 21-24 into invoice3.tif.
        /// 
        /// It is assumed that the file exists
        /// and has a structure utilizing a valid TIFF header, the first image file directory,
        /// normal offsets (not large values) and valid TIFF directory entries for a normal TIFF file.
        /// There may be more directories of the TIFF file, but not fewer.
        /// </summary>
        /// <param name="sourceFile">The source file to extract images from.</param>
        /// <param name="splitSpecs">The specifications for the split operation.</param>
        public static void Extract(string sourceFile, IEnumerable<TiffHelperFileSpec> splitSpecs)
        {
            using (var source = new TiffFile(sourceFile, TiffFileMode.Read))
            {
                // Each spec writes a new file from the same open source. Specs may overlap or
                // leave gaps, and the source is never changed.
                foreach (var def in splitSpecs)
                {
                    using (var destination = new TiffFile(def.File, TiffFileMode.Create))
                    {
                        Insert(source, def.StartingImage, def.ImageCount, destination, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Extracts one or more images from a file and writes them to a new file. This is simply
        /// a per file equivalent function of <see cref="Extract(string, IEnumerable{TiffHelperFileSpec})"/>.
        /// </summary>
        /// <param name="sourceFile">The source file to extract images from.</param>
        /// <param name="startingImage">The zero-based index of the first image to extract.</param>
        /// <param name="imageCount">The number of images to extract or null to extract the rest of the images.</param>
        /// <param name="destinationFile">The destination file to write extracted images to.</param>
        public static void Extract(string sourceFile, int startingImage, int? imageCount, string destinationFile)
        {
            using (var source = new TiffFile(sourceFile, TiffFileMode.Read))
            using (var destination = new TiffFile(destinationFile, TiffFileMode.Create))
            {
                Insert(source, startingImage, imageCount, destination, 0);
            }
        }

        /// <summary>
        /// Inserts the specified number of images from the source file into the destination file at the insertion index,
        /// or after its last image when no index is given.
        /// Note that the offsets for writing new images is always the end of the destination file.
        /// </summary>
        private static void Insert(TiffFile source, int sourceStartingImage, int? sourceImageCount, TiffFile destination, int? insertionIndex, Action<TiffDirectory> modifier = null)
        {
            // With insertionIndex null, pages are linked after the last existing directory. With
            // 0, they become the new first directory. With n, they follow directory n-1. For
            // example, an index of 2 links them after the second page.
            var index = insertionIndex ?? 0;
            // ElementAt throws when the insertion index is beyond the page count plus one.
            var lastDirectory = !insertionIndex.HasValue ? destination.Directories().LastOrDefault() : index == 0 ? null : destination.Directories().ElementAt(insertionIndex.Value - 1);

            // The last directory's next directory offset is written when we're ready.
            // Must remember it, because we're about to copy new images past this directory and it will not be updated.
            long original = lastDirectory == null ? destination.Header.FirstDirectoryOffset : lastDirectory.NextDirectoryOffset;
            // The next-directory offset is relinked only if at least one page was copied. The
            // enumerator itself throws when there are none.
            var wroteChangedValues = false;

            foreach (var dir in EnumerateDirectories(source, sourceStartingImage, sourceImageCount))
            {
                // New page data always goes at the end of the file, so existing bytes are never
                // overwritten and only offsets are patched.
                destination.SeekToEnd();
                if (modifier != null)
                {
                    modifier(dir);
                }
                // Copy is expected to set dir.Offset to the directory's new position in the
                // destination, and the previous link is then pointed at it.
                dir.Copy(source, destination);
                writeNextDirectoryOffset(dir.Offset);
                // The copied directory becomes the one whose next offset is patched by the
                // following step.
                lastDirectory = dir;
                wroteChangedValues = true;
            }
            if (wroteChangedValues)
            {
                // The last inserted page takes over the saved offset, so the chain continues into
                // any pages that came after the insertion point. When appending, this value is the
                // terminating offset.
                writeNextDirectoryOffset(original);
            }

            // With no previous directory, the header's first-directory offset is patched.
            // Otherwise the previous directory's next-directory offset is patched, and either
            // value is rewritten on disk immediately.
            void writeNextDirectoryOffset(long offset)
            {
                if (lastDirectory == null)
                {
                    destination.Header.FirstDirectoryOffset = offset;
                    destination.Header.RewriteFirstDirectoryOffset(destination);
                }
                else
                {
                    lastDirectory.NextDirectoryOffset = offset;
                    lastDirectory.RewriteNextDirectoryOffset(destination);
                }
            }
        }

        /// <summary>
        /// Enumerates the specified TIFF image file directories.
        /// </summary>
        /// <param name="file">The file to read directories from.</param>
        /// <param name="startingImage">The starting image (offset within IFD chain. Zero-based.)</param>
        /// <param name="imageCount">The number of images to enumerate, or null for all remaining images.</param>
        /// <returns>The requested directories, in order.</returns>
        public static IEnumerable<TiffDirectory> EnumerateDirectories(TiffFile file, int startingImage = 0, int? imageCount = null)
        {
            if (startingImage < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(startingImage), (string)new LocalizedString(typeof(TiffHelper), "StartingImageNegative", "Starting image cannot be negative."));
            }
            if (imageCount.HasValue && imageCount <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(imageCount), (string)new LocalizedString(typeof(TiffHelper), "ImageCountZeroOrNegative", "Image count must be greater than zero."));
            }
            // Range checks that need the directory count are made after enumeration, so callers
            // may already have handled some directories when the exception is thrown.
            var directories = file.Directories().Skip(startingImage);
            if (imageCount.HasValue)
            {
                directories = directories.Take(imageCount.Value);
            }
            var i = 0;
            foreach (var dir in directories)
            {
                yield return dir;
                i++;
            }
            // No directories at the start index means the index is beyond the last page. For
            // example, a start of 5 in a 5-page file throws here.
            if (i == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(startingImage), (string)new LocalizedString(typeof(TiffHelper), "StartingImageTooBig", "Image {0} does not exist.", new object[] { startingImage }));
            }
            // Take yields fewer directories than requested when the file ends early. For example,
            // a start of 3 with a count of 5 in a 5-page file yields 2 and then throws.
            if (imageCount.HasValue &&
                i != imageCount)
            {
                throw new ArgumentOutOfRangeException(nameof(imageCount), (string)new LocalizedString(typeof(TiffHelper), "ImageCountTooBig", "There are not {0} images following image {1}.", new object[] { imageCount, startingImage }));
            }
        }

        private static Size GetImageDimensions(TiffDirectory directory)
        {
            return new Size(directory.Info.ImageWidth, directory.Info.ImageLength);
        }

        private static SizeF GetImageResolution(TiffDirectory directory)
        {
            var resolution = directory.Info.XResolution;
            // A zero denominator gives infinity or NaN instead of throwing, because this is
            // floating-point division.
            return new SizeF((float)resolution.Result, (float)directory.Info.YResolution.Result);
        }

        /// <summary>
        /// Rounds half up for non-negative values. For example, 195.5 becomes 196 and 195.4 becomes
        /// 195. Negative values truncate toward zero instead.
        /// </summary>
        private static int Round(double value)
        {
            return (int)(value + 0.5);
        }

        /// <summary>
        /// Demands that the specified file is faxable.
        /// </summary>
        /// <param name="fileName">The file to verify.</param>
        /// <param name="resolution">The supported resolution to look for.</param>
        /// <exception cref="InvalidOperationException">If a page has a non-faxable compression or lacks its compression options tag.</exception>
        /// <exception cref="NotSupportedException">If the file has an unsupported resolution (pixel and/or ppi).</exception>
        public static void DemandFaxability(string fileName, FaxResolution resolution)
        {
            // The page sizes are collected into a set of allowed sizes. Each check below needs
            // only one descriptor to match, so the horizontal resolution, vertical resolution and
            // width of a page may each come from a different size.
            var validDescriptors = new List<ImageDescriptor>();
            var faxDescriptor = ImageDescriptorFactory.GetFaxDescriptor(FaxSize.USLetter, resolution);
            validDescriptors.Add(faxDescriptor);
            faxDescriptor = ImageDescriptorFactory.GetFaxDescriptor(FaxSize.USLegal, resolution);
            validDescriptors.Add(faxDescriptor);
            faxDescriptor = ImageDescriptorFactory.GetFaxDescriptor(FaxSize.A4, resolution);
            validDescriptors.Add(faxDescriptor);
            using (var tif = new TiffFile(fileName, TiffFileMode.Read))
            {
                foreach (var dir in tif.Directories())
                {
                    dir.ReadValues(tif);
                    if (dir.Info.Compression != TiffCompression.T4Encoding &&
                        dir.Info.Compression != TiffCompression.T6Encoding)
                    {
                        throw new InvalidOperationException((string)new LocalizedString(typeof(TiffHelper), "NonFaxableCompression", "Page has non-faxable compression, {0}.  Expected {1} or {2}.", new object[] { dir.Info.Compression, TiffCompression.T4Encoding, TiffCompression.T6Encoding }));
                    }
                    if (dir.Info.Compression == TiffCompression.T4Encoding &&
                        !dir.Contains(TiffTag.T4Options))
                    {
                        throw new InvalidOperationException((string)new LocalizedString(typeof(TiffHelper), "NoT4OptionsTag", "Page is missing the T4Options tag."));
                    }
                    if (dir.Info.Compression == TiffCompression.T6Encoding &&
                        !dir.Contains(TiffTag.T6Options))
                    {
                        throw new InvalidOperationException((string)new LocalizedString(typeof(TiffHelper), "NoT6OptionsTag", "Page is missing the T6Options tag."));
                    }
                    // Resolutions are rounded before comparison, so a fraction such as 391/2
                    // (195.5 dpi) matches a descriptor whose value rounds to 196.
                    var dirXResult = Round(dir.Info.XResolution.Result);
                    var dirYResult = Round(dir.Info.YResolution.Result);
                    var dirImageWidth = dir.Info.ImageWidth;
                    {
                        if (!validDescriptors.Where(descriptor => Round(descriptor.HorizontalResolution) == dirXResult).Any())
                        {
                            throw new NotSupportedException((string)new LocalizedString(typeof(TiffHelper), "WrongHorizontalResolution", "Page is {0} horizontal DPI. This doesn't match any supported horizontal resolution.", new object[] { dir.Info.XResolution.Result }));
                        }
                        if (!validDescriptors.Where(descriptor => Round(descriptor.VerticalResolution) == dirYResult).Any())
                        {
                            throw new NotSupportedException((string)new LocalizedString(typeof(TiffHelper), "WrongVerticalResolution", "Page is {0} vertical DPI.  This doesn't match any supported vertical resolution.", new object[] { dir.Info.YResolution.Result }));
                        }
                        // Only the width is checked. Page length is not checked, so pages of any
                        // length pass.
                        if (!validDescriptors.Where(descriptor => descriptor.PixelWidth == dirImageWidth).Any())
                        {
                            throw new NotSupportedException((string)new LocalizedString(typeof(TiffHelper), "WrongWidth", "Page is {0} pixels wide.  This doesn't match any supported width in pixels.", new object[] { dir.Info.ImageWidth }));
                        }
                    }
                }
            }
        }
    }
}
