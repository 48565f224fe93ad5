/*
 * One candidate page; a null CustomAutoFitSettings makes Format use the shared settings.
 */
using System;

namespace Fax.Imaging
{
    [Serializable]
    public class FaxFormatterTargetSettings
    {
        public ImageDescriptor Target { get; set; }

        public FaxFormatterAutoFitSettings CustomAutoFitSettings { get; set; }
    }
}
