/*
 * Holds the switches and limits AutoFit uses to decide whether a source larger than a target may
 * be cropped, reduced or rotated to fit.
 */
using System;

namespace Fax.Imaging
{
    [Serializable]
    public class FaxFormatterAutoFitSettings
    {
        /// <summary>
        /// Compared with the overflow of the source content area over the target's, in each
        /// direction separately.
        /// </summary>
        public const double SlightCroppingLimitDefault = 0.05;
        /// <summary>
        /// Compared with 1 - scale, so a scale of 0.985 gives 0.015, counts as slight and scores a
        /// perfect 1.0.
        /// </summary>
        public const double SlightReductionLimitDefault = 0.02;

        public FaxFormatterAutoFitSettings()
        {
            SlightCroppingLimit = SlightCroppingLimitDefault;
            SlightReductionLimit = SlightReductionLimitDefault;

            AllowCroppingToFit = false;
            AllowSlightCroppingToFit = true;
            AllowReductionToFit = true;
            AllowRotateToFit = true;
            AllowSlightReductionToFit = true;
        }

        public bool AllowRotateToFit { get; set; }

        public bool AllowCroppingToFit { get; set; }

        public bool AllowSlightCroppingToFit { get; set; }

        public double SlightCroppingLimit { get; set; }

        public bool AllowReductionToFit { get; set; }

        public bool AllowSlightReductionToFit { get; set; }

        public double SlightReductionLimit { get; set; }

        /// <summary>
        /// Not set by the constructor, so it keeps the enum's zero value unless assigned.
        /// </summary>
        public HorizontalCrop HorizontalCroppping { get; set; }

        public VerticalCrop VerticalCropping { get; set; }
    }
}
