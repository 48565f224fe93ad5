/*
 * A factory hands out a new handler for each TIFF directory, and the handler's Copy method takes
 * that directory plus a source file and a destination file.
 */
namespace Fax.Imaging.Tiff
{
    public class TiffImageHandler
    {
        public void Copy(TiffDirectory directory, TiffFile source, TiffFile destination)
        {

        }
    }

    public class TiffImageHandlerFactory
    {
        public TiffImageHandler GetHandler(TiffDirectory directory)
        {
            return new TiffImageHandler();
        }
    }
}
