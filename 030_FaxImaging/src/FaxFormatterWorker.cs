/*
 * Base class whose Apply passes the bitmap to the subclass's OnApply and returns OnApply's bitmap.
 */
using System.Drawing;

namespace Fax.Imaging {
    public abstract class FaxFormatterWorker {
        protected abstract Bitmap OnApply(Bitmap source);

        public Bitmap Apply(Bitmap source) {
            return OnApply(source);
        }
    }
}
