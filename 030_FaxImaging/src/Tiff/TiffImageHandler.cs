/*
 * Pairs a handler whose Copy has an empty body with a factory that returns a new handler for any
 * directory.
 */
namespace Fax.Imaging.Tiff {
    public class TiffImageHandler {
        public void Copy(TiffDirectory directory, TiffFile source, TiffFile destination) {
        }
    }
    
    public class TiffImageHandlerFactory {
        public TiffImageHandler GetHandler(TiffDirectory directory) {
            return new TiffImageHandler();
        }
    }
}
