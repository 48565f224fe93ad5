/*
 * Builds G4 fax TIFFs on disk with the library's own writer, then checks that the imaging helpers
 * read, combine, rewrite, split, rotate and print them. WriteFax lays out each page's strips, then
 * its values, then its directory, and links the directories in order. EncodeStrips and EncodeG4
 * produce the exact compressed bytes, so AssertPages can compare a file's raw strip data with a
 * fresh encoding instead of decoding images. xUnit builds a new instance for each test, so each
 * test gets its own temporary folder: the constructor creates it and Dispose removes it with
 * everything in it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using Fax.Imaging;
using Fax.Imaging.Tiff;
using Fax.IO;
using Xunit;

namespace Fax.Suite.Tests.Imaging
{
    /// <summary>
    /// Fax.Imaging jobs on fax pages made here: G4 bilevel pages, 1728 x 2290 at 203 x 196 dpi (A4 fine), page p with a
    /// black band on rows 200+100p .. 400+100p, written with the library's own TIFF writer (TiffFile/TiffDirectory/TiffStrip).
    /// </summary>
    public class FaxImagingTests : IDisposable
    {
        const int Width = 1728, Height = 2290;
        /// <summary>
        /// A GUID without hyphens makes the folder name unique, so concurrent or leftover runs
        /// never share files.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "FaxImagingTests-" + Guid.NewGuid().ToString("N"));

        public FaxImagingTests() { Directory.CreateDirectory(folder); }

        public void Dispose() { Directory.Delete(folder, true); }

        string PathOf(string name) => Path.Combine(folder, name);

        [Fact]
        public void ReadsMultiPageFax()
        {
            var fax = WriteFax(PathOf("fax.tif"), 3);

            Assert.True(TiffHelper.IsTiff(fax));
            Assert.Equal(3, TiffHelper.GetImageCount(fax));
            Assert.All(TiffHelper.GetImageDimensions(fax), size => Assert.Equal(new Size(Width, Height), size));
            Assert.Equal(new SizeF(203, 196), TiffHelper.GetImageResolution(fax, 2));
            // With start page 1 and -1 as the last argument, the three-page fax gives two
            // descriptors, one for each of its last two pages.
            var descriptors = ImageDescriptor.FromTiffFile(fax, 1, -1);
            Assert.Equal(2, descriptors.Length);
            // 1728 pixels at 203 dpi is 8.512 inches, which equals 8.51 at two decimal places.
            Assert.Equal(8.51, descriptors[0].Width, 2);
            using (var tiff = new TiffFile(fax))
            {
                // ElementAt(1) is the second page in file order; ReadValues loads its entry values
                // from the file before Info is inspected.
                var page = tiff.Directories().ElementAt(1);
                page.ReadValues(tiff);
                Assert.Equal(TiffCompression.T6Encoding, page.Info.Compression);
                Assert.Equal(TiffPhotometricInterpretation.WhiteIsZero, page.Info.PhotometricInterpretation);
                Assert.Equal(new ushort[] { 1 }, page.Info.BitsPerSample);
                // PageNumber holds the zero-based index that WriteFax stored, so the second page
                // reports 1 of 3.
                Assert.Equal(1, page.Info.PageNumber);
                Assert.Equal(3, page.Info.PageCount);
            }
            // These pages pass the fine-mode check because they carry the T6Options tag and 203 x
            // 196 dpi.
            TiffHelper.DemandFaxability(fax, FaxResolution.Fine);
            AssertPages(fax, 0, 1, 2);
        }

        [Fact]
        public void WritesFaxBack()
        {
            var first = WriteFax(PathOf("first.tif"), 3);
            // big-endian, three strips a page, strip offsets and counts stored as Short
            var second = WriteFax(PathOf("second.tif"), 2, Endian.Big, TiffValueType.Short, 1000);
            var combined = PathOf("combined.tif");

            // Combine returns the page count of its output: three pages from the first file plus
            // two from the second.
            Assert.Equal(5, TiffHelper.Combine(new[] { first, second }, combined));
            // Rewrite and Explode both run on the combined file before it is checked, so the page
            // data must survive both.
            TiffHelper.Rewrite(combined);
            TiffHelper.Explode(combined, Enumerable.Range(0, 5).Select(i => PathOf("page" + i + ".tif")).ToList());

            TiffHelper.DemandFaxability(combined, FaxResolution.Fine);
            // Source pages follow the inputs in order. The last two come from the second file,
            // whose three-strip layout is compared by its own RowsPerStrip.
            AssertPages(combined, 0, 1, 2, 0, 1);
            // page4.tif is the fifth exploded page, which is page 1 of the second file.
            AssertPages(PathOf("page4.tif"), 1);
        }

        [Fact]
        public void RotatesAndResizesPages()
        {
            // a landscape letter page (11 x 8.5 in at 200 dpi), black along its left edge
            using (var landscape = new Bitmap(2200, 1700))
            {
                landscape.SetResolution(200, 200);
                using (var graphics = Graphics.FromImage(landscape))
                {
                    graphics.Clear(Color.White);
                    graphics.FillRectangle(Brushes.Black, 0, 0, 200, 1700);
                }
                var settings = FaxFormatterSettings.Create(FaxResolution.Fine, FaxColorMode.BlackAndWhite, FaxFileFormat.CcittG4,
                    new[] { new FaxPage { FaxSize = FaxSize.A4, FaxResolution = FaxResolution.Fine } });

                // RasterConverter.Format below applies the job that the formatter returns for this
                // source and these settings.
                var work = FaxFormatter.Format(ImageDescriptor.FromRasterImage(landscape), settings);
                Assert.Equal(Rotation.Clockwise90, work.Rotate);
                using (var page = (Bitmap)RasterConverter.Format(landscape, work))
                {
                    Assert.Equal(new Size(Width, Height), page.Size);
                    // the left edge is now on top, below the centring padding; the bottom stays white
                    var top = Enumerable.Range(0, 400).First(y => page.GetPixel(Width / 2, y).GetBrightness() < 0.5f);
                    Assert.InRange(top, 60, 120);
                    Assert.True(page.GetPixel(Width / 2, top + 150).GetBrightness() < 0.5f);
                    Assert.True(page.GetPixel(Width / 2, Height - 200).GetBrightness() > 0.5f);
                }
            }
        }

        [Fact]
        public void GeneratesPclFromPages()
        {
            // Two full-size pages at fax resolution, each with a 200-row black band starting at
            // row 200 + 100p, are passed to the generator as Image objects.
            var pages = Enumerable.Range(0, 2).Select(p =>
            {
                var page = new Bitmap(Width, Height);
                page.SetResolution(203, 196);
                using (var graphics = Graphics.FromImage(page))
                    graphics.FillRectangle(Brushes.Black, 100, 200 + 100 * p, 1500, 200);
                return (Image)page;
            }).ToList();
            var pcl = PathOf("fax.pcl");
            var generator = new PclGenerator(pages, PaperKind.A4);

            // Printing to a file needs a printer driver: on Linux a CUPS queue, to which Mono renders PostScript.
            var printer = PrinterSettings.InstalledPrinters.Cast<string>().FirstOrDefault();
            // With no printer installed, generation is expected to fail, and the queue name passed
            // in that case is not an installed one.
            if (printer == null)
                Assert.ThrowsAny<Exception>(() => generator.GeneratePcl("FaxPcl", pcl));
            else
            {
                generator.GeneratePcl(printer, pcl);
                Assert.True(new FileInfo(pcl).Length > 0);
            }
            // The bitmaps are disposed only after generation, since the generator was given these
            // same images.
            pages.ForEach(page => page.Dispose());
        }

        [Fact]
        public void LeavesCallersStreamOpen()
        {
            using (var stream = File.OpenRead(WriteFax(PathOf("fax.tif"), 1)))
            {
                // Disposing a TiffFile built on a caller's stream must leave that stream open; a
                // closed FileStream reports CanRead as false.
                using (new TiffFile(stream)) { }
                Assert.True(stream.CanRead);
            }
        }

        [Fact]
        public void TellsWhyPageIsNotFaxable()
        {
            // A horizontal resolution of 100 dpi fails the fine-mode check, and the exception
            // message names the offending value.
            var coarse = WriteFax(PathOf("coarse.tif"), 1, resolution: 100);
            var error = Assert.Throws<NotSupportedException>(() => TiffHelper.DemandFaxability(coarse, FaxResolution.Fine));
            Assert.Contains("100 horizontal DPI", error.Message);

            // a G4 page without its T6Options tag is refused until Rewrite writes the tag
            var bare = WriteFax(PathOf("bare.tif"), 1, g4Options: false);
            Assert.Throws<InvalidOperationException>(() => TiffHelper.DemandFaxability(bare, FaxResolution.Fine));
            TiffHelper.Rewrite(bare);
            TiffHelper.DemandFaxability(bare, FaxResolution.Fine);
        }

        [Fact]
        public void TellsTiffCompression()
        {
            using (var page = new Bitmap(200, 100))
            {
                var file = PathOf("plain.tif");
                // Saves through the GDI+ TIFF encoder with compression explicitly set to none, so
                // the file records its compression when read back.
                page.Save(file, TiffImage.GetTiffCodec("image/tiff"), new System.Drawing.Imaging.EncoderParameters(1) { Param = { [0] =
                    new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)System.Drawing.Imaging.EncoderValue.CompressionNone) } });
                using (var image = Image.FromFile(file))
                    Assert.Equal(System.Drawing.Imaging.EncoderValue.CompressionNone, TiffImage.GetCompression(image));
                // a page without a compression tag is uncompressed
                Assert.Equal(System.Drawing.Imaging.EncoderValue.CompressionNone, TiffImage.GetCompression(page));
            }
        }

        [Fact]
        public void ReadsEntriesOfRegisteredType()
        {
            var fax = WriteFax(PathOf("fax.tif"), 2);
            using (var tiff = new TiffFile(fax))
            {
                // The entry type for PageNumber2 is registered before any directory is read, so
                // ReadValues builds those entries as TiffShortEntry; the page numbers must still
                // come out as written.
                tiff.EntryFactory.Register(TiffTag.PageNumber2, typeof(TiffShortEntry));
                var page = tiff.Directories().ElementAt(1);
                page.ReadValues(tiff);
                Assert.Equal(1, page.Info.PageNumber);
                Assert.Equal(2, page.Info.PageCount);
            }
        }

        [Fact]
        public void CombinesPagesWithOffsetsInsideTheirEntries()
        {
            // two strips a page, their offsets and byte counts stored as two Shorts inside each entry
            var fax = WriteFax(PathOf("fax.tif"), 2, offsetType: TiffValueType.Short, rowsPerStrip: 1200);
            var combined = PathOf("combined.tif");

            // Two Short values take four bytes, which TIFF stores inside the entry itself instead
            // of at an offset. Combine has to carry over strip offsets kept inline; 1200 rows per
            // strip split the 2290 rows into strips of 1200 and 1090.
            Assert.Equal(2, TiffHelper.Combine(new[] { fax }, combined));
            AssertPages(combined, 0, 1);
        }

        /// <summary>Checks that page i of the file holds the G4 data of source page pages[i] (libgdiplus decodes no bilevel TIFF).</summary>
        static void AssertPages(string file, params int[] pages)
        {
            using (var tiff = new TiffFile(file))
            {
                var directories = tiff.Directories().ToList();
                // The page counts must match before the per-page comparison, so a missing or extra
                // directory fails here.
                Assert.Equal(pages.Length, directories.Count);
                for (var i = 0; i < pages.Length; i++)
                {
                    directories[i].ReadValues(tiff);
                    // Strips are read raw and concatenated without decoding. The expected bytes
                    // use the file's own RowsPerStrip because EncodeG4 restarts from a white
                    // reference in every strip, so the bytes match only when the strip boundaries
                    // agree.
                    var data = Enumerable.Range(0, (int)directories[i].Info.TotalStrips).SelectMany(s => new TiffStrip(directories[i], s).ReadRaw(tiff));
                    Assert.Equal(EncodeStrips(pages[i], (int)directories[i].Info.RowsPerStrip).SelectMany(strip => strip), data);
                }
            }
        }

        /// <summary>
        /// Splits the 2290 rows into ceil(2290 / rowsPerStrip) strips, the last one shorter, and
        /// encodes each one separately; 1000 rows per strip gives strips of 1000, 1000 and 290
        /// rows. A row is black exactly when it lies in the page's band, so page 1 has rows
        /// 300..499 black.
        /// </summary>
        static List<byte[]> EncodeStrips(int page, int rowsPerStrip) =>
            Enumerable.Range(0, (Height + rowsPerStrip - 1) / rowsPerStrip).Select(strip => EncodeG4(Enumerable
                .Range(strip * rowsPerStrip, Math.Min(rowsPerStrip, Height - strip * rowsPerStrip))
                .Select(y => y >= 200 + 100 * page && y < 400 + 100 * page))).ToList();

        /// <summary>
        /// Writes a fax of the given pages with the library's TIFF writer: per page the G4 strips, the values, then the
        /// directory, linked to the previous page.
        /// </summary>
        static string WriteFax(string file, int pages, Endian endian = Endian.Little, ushort offsetType = TiffValueType.Long,
            int rowsPerStrip = Height, uint resolution = 203, bool g4Options = true)
        {
            using (var tiff = new TiffFile(file, TiffFileMode.Create, endian))
            {
                TiffDirectory previous = null;
                for (var p = 0; p < pages; p++)
                {
                    var strips = EncodeStrips(p, rowsPerStrip);
                    var page = new TiffDirectory();
                    // Entries are added in ascending tag order, the order a TIFF directory keeps:
                    // subfile type, width, height, compression, photometric, strip offsets, rows
                    // per strip, strip byte counts, X and Y resolution, T6 options and page
                    // number.
                    page.Add(new TiffImageTypeEntry(0xFE) { Value = TiffNewSubfileType.OnePageOfMany });
                    page.Add(new TiffFlexibleUIntEntry(0x100, TiffValueType.Short) { Value = Width });
                    page.Add(new TiffFlexibleUIntEntry(0x101, TiffValueType.Short) { Value = Height });
                    page.Add(new TiffCompressionEntry(0x103) { Value = TiffCompression.T6Encoding });
                    page.Add(new TiffPhotometricInterpretationEntry(0x106) { Value = TiffPhotometricInterpretation.WhiteIsZero });
                    // Strip offsets start as one zero per strip; offsetType decides whether they
                    // and the byte counts are stored as Short or Long.
                    page.Add(new TiffFlexibleUIntEntry(0x111, offsetType) { Values = new uint[strips.Count].ToList() });
                    page.Add(new TiffFlexibleUIntEntry(0x116, TiffValueType.Long) { Value = (uint)rowsPerStrip });
                    page.Add(new TiffFlexibleUIntEntry(0x117, offsetType) { Values = new uint[strips.Count].ToList() });
                    page.Add(new TiffRationalEntry(0x11A) { Value = new TiffRational(resolution, 1) });
                    page.Add(new TiffRationalEntry(0x11B) { Value = new TiffRational(196, 1) });
                    // Leaving out this T6Options entry produces the page that DemandFaxability
                    // refuses until Rewrite adds the tag.
                    if (g4Options)
                        page.Add(new TiffLongEntry(0x125) { Value = 0 });
                    // Page number and page count, with the number zero-based.
                    page.Add(new TiffShortEntry(0x129) { Values = new List<ushort> { (ushort)p, (ushort)pages } });

                    // New data always goes at the end of the file on a word boundary, since TIFF
                    // offsets must be even; each strip is aligned the same way.
                    tiff.SeekToEnd();
                    tiff.MoveToWordBoundary();
                    for (var s = 0; s < strips.Count; s++)
                    {
                        new TiffStrip(page, s).WriteRaw(tiff, strips[s]);
                        tiff.MoveToWordBoundary();
                    }
                    // The directory is written last, after its strips and values, so every offset
                    // it records is already known.
                    page.WriteValues(tiff);
                    page.Write(tiff);
                    // The first page is linked from the header and each later page from the
                    // previous directory, with the offset rewritten in place. Pages therefore read
                    // back in the order they were written.
                    if (previous == null)
                    {
                        tiff.Header.FirstDirectoryOffset = page.Offset;
                        tiff.Header.RewriteFirstDirectoryOffset(tiff);
                    }
                    else
                    {
                        previous.NextDirectoryOffset = page.Offset;
                        previous.RewriteNextDirectoryOffset(tiff);
                    }
                    previous = page;
                }
            }
            return file;
        }

        /// <summary>
        /// CCITT T.6 code of rows that are all black (true) or all white: an unchanged row is coded V0 per colour change
        /// ("1" white, "11" black), a changed row in horizontal mode ("001", a white run, a black run); 1728 is one make-up
        /// code and a 0 terminating code. Ends with EOFB.
        /// </summary>
        static byte[] EncodeG4(IEnumerable<bool> rows)
        {
            const string white0 = "00110101", black0 = "0000110111", white1728 = "010011011" + white0, black1728 = "0000001100101" + black0;
            var bits = new System.Text.StringBuilder();
            // The reference line starts white, as T.6 assumes a white line above the first row;
            // each call starts afresh, so strips encode independently.
            var reference = false;
            foreach (var black in rows)
            {
                // For example, rows white then black give "1", then "001" + white 0 + black 1728,
                // which is 1 + 3 + 8 + 23 = 35 bits.
                bits.Append(black == reference ? (black ? "11" : "1") : "001" + (black ? white0 + black1728 : white1728 + black0));
                reference = black;
            }
            // EOFB is two 12-bit EOL codes, and zeros then pad to a whole byte: 35 + 24 = 59 bits
            // gain 5 zeros and make 8 bytes.
            bits.Append("000000000001000000000001").Append('0', (8 - bits.Length % 8) % 8);
            // Each 8-character group is parsed as a binary byte, with its first bit most
            // significant.
            return Enumerable.Range(0, bits.Length / 8).Select(i => Convert.ToByte(bits.ToString(i * 8, 8), 2)).ToArray();
        }
    }
}
