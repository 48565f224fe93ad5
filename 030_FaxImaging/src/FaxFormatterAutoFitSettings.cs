/*
 * Switches and limits that decide which fitting strategies AutoFitWithoutRotation may use and how
 * far the slight variants reach. By default rotation, slight cropping, reduction and slight
 * reduction are on, and full cropping is off. So with the defaults, an overhang beyond the slight
 * cropping limit is scaled down rather than cropped.
 */
using System;

namespace Fax.Imaging {
    [Serializable]
    public class FaxFormatterAutoFitSettings {
        /// <summary>
        /// The largest overhang in each dimension, in the content-size unit, that still counts as
        /// slight cropping and scores as perfect.
        /// </summary>
        public const double SlightCroppingLimitDefault = 0.05;

        /// <summary>
        /// The largest reduction, measured as 1 minus scale, that still counts as slight; 0.02
        /// allows a scale as low as 0.98.
        /// </summary>
        public const double SlightReductionLimitDefault = 0.02;

        public FaxFormatterAutoFitSettings() {
            SlightCroppingLimit = SlightCroppingLimitDefault;
            SlightReductionLimit = SlightReductionLimitDefault;
            AllowCroppingToFit = false;
            AllowSlightCroppingToFit = true;
            AllowReductionToFit = true;
            AllowRotateToFit = true;
            AllowSlightReductionToFit = true;
        }

        public bool AllowRotateToFit {
            get;
            set;
        }

        public bool AllowCroppingToFit {
            get;
            set;
        }

        public bool AllowSlightCroppingToFit {
            get;
            set;
        }

        public double SlightCroppingLimit {
            get;
            set;
        }

        public bool AllowReductionToFit {
            get;
            set;
        }

        public bool AllowSlightReductionToFit {
            get;
            set;
        }

        public double SlightReductionLimit {
            get;
            set;
        }

        /// <summary>
        /// The constructor does not set either crop side, so both keep their enum default until
        /// they are assigned.
        /// </summary>
        public HorizontalCrop HorizontalCroppping {
            get;
            set;
        }

        public VerticalCrop VerticalCropping {
            get;
            set;
        }
    }
}
