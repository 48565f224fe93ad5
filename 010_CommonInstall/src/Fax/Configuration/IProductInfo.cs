/*
 * Read-only facts about a product: its upgrade and product GUIDs, four folders, client URL,
 * installed version, event log limits and installed feature names.
 */
namespace Fax.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;


    [CLSCompliant(true)]
    public interface IProductInfo
    {
        System.Guid UpgradeCode { get; }
        System.Guid ProductCode { get; }
        System.String DataFolder { get; }
        System.String InstallFolder { get; }
        System.String BinFolder { get; }
        System.String SettingsFolder { get; }

        System.String ClientUrl { get; }

        System.Version InstalledVersion { get; }

        System.Int32 EventLogMaximumKilobytes { get; }
        System.Int32 EventLogRetentionDays { get; }
        /// <summary>
        /// OverflowAction comes from System.Diagnostics, the type that sets what an event log does
        /// when it is full.
        /// </summary>
        OverflowAction EventLogOverflowAction { get; }

        IEnumerable<string> InstalledFeatures { get; }


        /// <summary>
        /// Takes a ProductInfoFolder; its Data, Install, Bin and Settings members match the four
        /// folder properties above by name.
        /// </summary>
        string GetFolder(ProductInfoFolder folder);
    }
}
