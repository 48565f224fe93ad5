/*
 * Bundles the targets that FaxFormatter.Format tries in list order with the shared auto-fit
 * settings, the options, and the file format and color mode stamped onto the winning work.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fax.Imaging
{
    [Serializable]
    public class FaxFormatterSettings
    {
        public FaxFormatterOptions Options { get; set; }

        public FaxFormatterAutoFitSettings AutoFitSettings { get; set; }

        /// <summary>
        /// Format throws if this is empty and stops at the first target reaching quality 1.0, so
        /// earlier entries take precedence.
        /// </summary>
        public IList<FaxFormatterTargetSettings> AvailableTargets { get; set; }

        public FaxFileFormat FileFormat { get; set; }

        public FaxColorMode ColorMode { get; set; }

        public FaxFormatterSettings()
        {
            Options = new FaxFormatterOptions();
            FileFormat = FaxFileFormat.CcittG3;
            ColorMode = FaxColorMode.BlackAndWhite;
            AutoFitSettings = new FaxFormatterAutoFitSettings();
            AvailableTargets = new List<FaxFormatterTargetSettings>();
        }

        public static FaxFormatterSettings Create(FaxResolution resolution, FaxColorMode colorMode, FaxFileFormat fileFormat, IEnumerable<FaxPage> supportedPageFormats)
        {
            var settings = new FaxFormatterSettings { FileFormat = fileFormat, ColorMode = colorMode };
            // Only pages at the requested resolution become targets; if none match, the list stays
            // empty and Format throws. No custom auto-fit settings are set, so each target uses
            // the shared ones.
            foreach (var format in supportedPageFormats.Where(format => format.FaxResolution == resolution))
            {
                settings.AvailableTargets.Add(new FaxFormatterTargetSettings { Target = ImageDescriptorFactory.GetFaxDescriptor(format.FaxSize, format.FaxResolution) });
            }

            return settings;
        }
    }
}
