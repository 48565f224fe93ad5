/*
 * Top-level input to FaxFormatter.Format: the ordered candidate targets, the shared auto-fit
 * settings, post-fit options, and the output color mode and file format. The constructor leaves
 * the target list empty, and Format throws until at least one target is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fax.Imaging {
    [Serializable]
    public class FaxFormatterSettings {
        public FaxFormatterOptions Options {
            get;
            set;
        }

        public FaxFormatterAutoFitSettings AutoFitSettings {
            get;
            set;
        }

        public IList<FaxFormatterTargetSettings> AvailableTargets {
            get;
            set;
        }

        public FaxFileFormat FileFormat {
            get;
            set;
        }

        public FaxColorMode ColorMode {
            get;
            set;
        }

        public FaxFormatterSettings() {
            Options = new FaxFormatterOptions();
            FileFormat = FaxFileFormat.CcittG3;
            ColorMode = FaxColorMode.BlackAndWhite;

            AutoFitSettings = new FaxFormatterAutoFitSettings();

            AvailableTargets = new List<FaxFormatterTargetSettings>();
        }

        /// <summary>
        /// Adds one target for each supported page whose resolution equals the requested one,
        /// keeping the given order, which is the order Format tries them in. If no page matches,
        /// the list stays empty. Options and AutoFitSettings keep their defaults.
        /// </summary>
        public static FaxFormatterSettings Create(FaxResolution resolution, FaxColorMode colorMode, FaxFileFormat fileFormat, IEnumerable<FaxPage> supportedPageFormats) {
            var result = new FaxFormatterSettings {
                FileFormat = fileFormat,
                ColorMode = colorMode
            };

            foreach (var iPageFormat in supportedPageFormats.Where(format => format.FaxResolution == resolution)) {
                result.AvailableTargets.Add(new FaxFormatterTargetSettings {
                    Target = ImageDescriptorFactory.GetFaxDescriptor(iPageFormat.FaxSize, iPageFormat.FaxResolution)
                });
            }

            return result;
        }
    }
}
