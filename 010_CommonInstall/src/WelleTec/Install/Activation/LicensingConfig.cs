using System;
using Lorvidex.Solo.Licensing;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Bump;

namespace WelleTec.Install.Activation
{
  /// <summary>
  /// Wraps the licensing library for the installer's activation step. It checks whether a license
  /// file exists, whether it has expired and when it expires, and reads the licensed features
  /// through the version-based reader or the legacy source. The instance is obtained when the
  /// object is constructed, so a product that is not registered fails right away.
  /// </summary>
  internal class LicensingConfig
  {
    internal LicensingConfig()
    {
      CreateLicensingInstance();
    }

    private LicenseUtilities licensing;
    private static readonly EzTrace trace = new EzTrace("LicensingConfig", "Configuration interface to Northwind Licensing");

    /// <summary>
    /// Traces the failure and then rethrows it, so construction fails instead of leaving a null
    /// licensing field for the instance methods.
    /// </summary>
    private void CreateLicensingInstance()
    {
      try
      {
        licensing = LicenseUtilities.GetInstance("WelleTec");
      }
      catch (Exception ex)
      {
        trace.Error("Error creating licensing utilities for WelleTec.  WelleTec may not be registered with Northwind Licensing.  " + ex.Message, ex);
        throw;
      }
    }

    internal static void RegisterWelleTec(string version)
    {
      LicenseUtilities.RegisterProduct("WelleTec", version);
    }

    internal bool IsLicensed()
    {
      return licensing.LicenseFileExists();
    }

    internal bool IsExpired()
    {
      return licensing.LicenseFileExpired();
    }

    internal DateTime GetExpirationDate()
    {
      return licensing.GetExpirationDate();
    }

    /// <summary>
    /// Creates a new reader for the given version on each call. It does not use the licensing
    /// instance held by this object.
    /// </summary>
    public LicensedFeatures GetLicensedFeatures(string version)
    {
      SoloLicenseReader reader = new SoloLicenseReader(version);
      return reader.GetLicensedFeatures();
    }

    /// <summary>
    /// Reads features through the legacy chunk API, separate from both the licensing instance and
    /// the version-based reader.
    /// </summary>
    public LicensedFeatures GetLegacyFeatures()
    {
      return BumpDll.GetBumpChunk(string.Empty).GetLicensedFeatures();
    }
  }
}
