/*
 * Template for a bitmap transformation step: callers use Apply, and subclasses implement OnApply.
 */
using System.Drawing;

namespace Fax.Imaging
{
    public abstract class FaxFormatterWorker
    {
        protected abstract Bitmap OnApply(Bitmap source);

        public Bitmap Apply(Bitmap source)
        {
            return OnApply(source);
        }
    }
}
