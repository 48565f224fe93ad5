using System;
using System.Linq;

namespace Fax.Localization {
  /// <summary>
  /// Provides data for information obtained from the provider.
  /// </summary>
  public class LocalizationProviderEventArgs : EventArgs {


    /// <summary>
    /// Gets the quality of the data retrieved.
    /// </summary>
    public CultureMatchType Match {
      get;
      private set;
    }
    /// <summary>
    /// Gets the localized data that was retrieved.
    /// </summary>
    public ILocalizationData Data {
      get;
      private set;
    }


    /// <summary>
    /// Initializes a new instance of the <see cref="LocalizationProviderEventArgs" /> class.
    /// </summary>
    /// <param name="data">The data that was retrieved.</param>
    /// <param name="match">The quality of the data retrieved.</param>
    public LocalizationProviderEventArgs(ILocalizationData data, CultureMatchType match) {
      // Data and Match are set only here, so handlers see a fixed snapshot of one lookup.
      Data = data;
      Match = match;
    }

  }

}
