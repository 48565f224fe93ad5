/*
 * Holds fixed facts about an installed product: its upgrade and product GUIDs, install and data
 * folders, client URL, installed version and feature names, all set once in the constructor and
 * read back through IProductInfo properties. The Bin and Settings paths are worked out on each
 * read by joining the install or data folder with a fixed subfolder name. GetFolder maps a
 * ProductInfoFolder value onto these four paths. Event log size, overflow and retention values are
 * constants, not stored state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;

namespace Fax.Configuration
{
  [DataContract( Namespace = "" )]
  public class ProductInfo : IProductInfo
  {
    private readonly Guid upgradeCode;
    private readonly Guid productCode;
    private readonly string installFolder;
    private readonly string dataFolder;
    private readonly string clientUrl;
    private readonly Version installedVersion;
    /// <summary>
    /// Kept as the sequence passed in, not copied, so later changes to the caller's collection show
    /// through InstalledFeatures.
    /// </summary>
    private readonly IEnumerable<string> installedFeatures;

    public ProductInfo( Guid upgradeCode, Guid productCode, string installFolder, string dataFolder, Version installedVersion, IEnumerable<string> installedFeatures, string clientUrl = "faxclient" )
    {
      this.upgradeCode = upgradeCode;
      this.productCode = productCode;
      this.installFolder = installFolder;
      this.dataFolder = dataFolder;
      this.installedVersion = installedVersion;
      this.installedFeatures = installedFeatures;
      this.clientUrl = clientUrl;
    }

    public Guid UpgradeCode
    {
      get { return this.upgradeCode; }
    }

    public Guid ProductCode
    {
      get { return this.productCode; }
    }

    public string DataFolder
    {
      get { return this.dataFolder; }
    }

    public string InstallFolder
    {
      get { return this.installFolder; }
    }

    public string ClientUrl
    {
      get { return this.clientUrl; }
    }

    public string BinFolder
    {
      get { return Path.Combine( InstallFolder, "Bin" ); }
    }

    public string SettingsFolder
    {
      get { return Path.Combine( DataFolder, "Settings" ); }
    }

    public int EventLogMaximumKilobytes
    {
      // 16384 KB, that is 16 MB.
      get { return 16384; }
    }

    public OverflowAction EventLogOverflowAction
    {
      get { return OverflowAction.OverwriteAsNeeded; }
    }

    public IEnumerable<string> InstalledFeatures
    {
      get { return this.installedFeatures; }
    }

    public string GetFolder( ProductInfoFolder folder )
    {
      switch( folder ) {
        case ProductInfoFolder.Data:
          return DataFolder;

        case ProductInfoFolder.Install:
          return InstallFolder;

        case ProductInfoFolder.Bin:
          return BinFolder;

        case ProductInfoFolder.Settings:
          return SettingsFolder;

        default:
          // Any value outside the four named members, such as an integer cast to the enum, ends up
          // here.
          throw new ArgumentOutOfRangeException( "folder" );
      }
    }

    public int EventLogRetentionDays
    {
      get { return 0; }
    }

    public Version InstalledVersion
    {
      get { return this.installedVersion; }
    }
  }
}
