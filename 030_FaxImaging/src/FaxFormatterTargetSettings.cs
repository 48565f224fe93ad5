/*
 * One candidate page format; when CustomAutoFitSettings is null, the shared settings apply.
 */
using System;

namespace Fax.Imaging {
    [Serializable]
    public class FaxFormatterTargetSettings {
        public ImageDescriptor Target {
            get;
            set;
        }

        public FaxFormatterAutoFitSettings CustomAutoFitSettings {
            get;
            set;
        }
    }
}
