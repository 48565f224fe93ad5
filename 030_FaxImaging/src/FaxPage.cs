/*
 * Pairs a page size with a resolution; FaxFormatterSettings.Create keeps the pages with the
 * requested resolution as targets.
 */
namespace Fax.Imaging {
    public class FaxPage {
        public FaxResolution FaxResolution {
            get;
            set;
        }

        public FaxSize FaxSize {
            get;
            set;
        }
    }
}
