/*
 * Property-grid settings for viewing profile results: which sample-tracker type to use, the sample
 * limit and whether each execution is recorded. The constructor sets the defaults, and a nested
 * converter limits the tracker choices.
 */
using System.ComponentModel;
using Fax.Metrics.Performance;
using Fax.Reflection;

namespace Fax.WinForms
{
    public class ProfileResultViewerSettings
    {
        public ProfileResultViewerSettings()
        {
            // The explicit cast turns the Type into a TypeReference, which is the property's type.
            SampleTracker = (TypeReference)typeof(LightPerformanceSampleTracker);
            MaxSamples = 100;
        }

        [TypeConverter(typeof(SampleTrackerTypeReferenceStandardValues))]
        [Description("Technique for tracking performance samples.")]
        public TypeReference SampleTracker { get; set; }

        [Description("Maximum number of samples to track.  This value is ignored for LightPerformanceSampleTracker.")]
        public int MaxSamples { get; set; }

        [Description("Indicates whether to record each profile execution.")]
        [DefaultValue(false)]
        public bool RecordExecutions { get; set; }

        /// <summary>
        /// Returns IPerformanceSampleTracker as the base type for the standard values that the
        /// SampleTracker converter offers.
        /// </summary>
        internal class SampleTrackerTypeReferenceStandardValues: TypeReferenceStandardValues
        {
            public override System.Type GetBaseType()
            {
                return typeof(IPerformanceSampleTracker);
            }
        }
    }
}
