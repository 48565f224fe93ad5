/*
 * Holds one extraction target for TiffHelper.Extract: the destination path, the zero-based first
 * page and the page count. ImageCount is nullable in type but always returns the stored count, so
 * a default instance gives a count of 0, which EnumerateDirectories rejects.
 */
namespace Fax.Imaging.Tiff {
    public struct TiffHelperFileSpec {
        readonly string file;
        readonly int startingImage;
        readonly int imageCount;

        public TiffHelperFileSpec(string file, int startingImage, int imageCount) {
            this.file = file;
            this.startingImage = startingImage;
            this.imageCount = imageCount;
        }

        public string File {
            get { return file; }
        }

        public int? ImageCount {
            get { return imageCount; }
        }

        public int StartingImage {
            get { return startingImage; }
        }
    }
}
