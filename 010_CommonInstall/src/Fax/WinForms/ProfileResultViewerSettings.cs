/*
 * Holds the settings for a profiling result viewer, shown through a property grid: which
 * performance sample tracker type to use, how many samples to keep, and whether to record each
 * execution. The nested converter limits the tracker choices in the grid to types that implement
 * IPerformanceSampleTracker.
 */
using Fax.ComponentModel;
using Fax.Metrics.Performance;
using Fax.Reflection;
using System;
using System.ComponentModel;

namespace Fax.WinForms
{
  public class ProfileResultViewerSettings
  {
    /// <summary>
    /// New settings start with the light tracker and 100 samples. RecordExecutions keeps the
    /// default false, which matches its DefaultValue attribute.
    /// </summary>
    public ProfileResultViewerSettings()
    {
      SampleTracker = typeof(LightPerformanceSampleTracker);
      MaxSamples = 100;
    }

    [TypeConverter (typeof(SampleTrackerTypeReferenceStandardValues))]
    [Description ("Technique for tracking performance samples.")]
    public TypeReference SampleTracker
    {
      get;
      set;
    }

    [Description ("Maximum number of samples to track.  This value is ignored for LightPerformanceSampleTracker.")]
    public Int32 MaxSamples
    {
      get;
      set;
    }

    [Description ("Indicates whether to record each profile execution.")]
    [DefaultValue (false)]
    public Boolean RecordExecutions
    {
      get;
      set;
    }
    #region SampleTrackerTypeReferenceStandardValues Type

    /// <summary>
    /// Supplies IPerformanceSampleTracker as the base type, so the standard-values list in the grid
    /// only offers types assignable to it.
    /// </summary>
    internal class SampleTrackerTypeReferenceStandardValues : TypeReferenceStandardValues
    {
      public override Type GetBaseType()
      {
        return typeof(IPerformanceSampleTracker);
      }
    }
    #endregion
  } 
}
