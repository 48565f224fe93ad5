/*
 * Holds the adjustments FaxFormatter applies after fitting. StretchToFill enlarges a page that
 * fits unscaled, and it is off by default.
 */
using System;

namespace Fax.Imaging {
    [Serializable]
    public class FaxFormatterOptions {
        public FaxFormatterOptions() {
            StretchToFill = false;
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
        }

        public bool StretchToFill {
            get;
            set;
        }

        public HorizontalAlignment HorizontalAlignment {
            get;
            set;
        }

        public VerticalAlignment VerticalAlignment {
            get;
            set;
        }
    }
}
