/*
 * Declares read-only installation facts: an upgrade and a product Guid, four folder paths, a
 * client URL, the installed Version, event log size, retention and OverflowAction settings, and
 * the installed feature names. GetFolder takes a ProductInfoFolder, whose four members share their
 * names with the four folder properties.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Fax.Configuration
{
    [CLSCompliant(true)]
    public interface IProductInfo
    {
        Guid UpgradeCode
        {
            get;
        }

        Guid ProductCode
        {
            get;
        }

        String DataFolder
        {
            get;
        }

        String InstallFolder
        {
            get;
        }

        String BinFolder
        {
            get;
        }

        String SettingsFolder
        {
            get;
        }

        String ClientUrl
        {
            get;
        }

        Version InstalledVersion
        {
            get;
        }

        int EventLogMaximumKilobytes
        {
            get;
        }

        int EventLogRetentionDays
        {
            get;
        }

        OverflowAction EventLogOverflowAction
        {
            get;
        }

        IEnumerable<String> InstalledFeatures
        {
            get;
        }
        String GetFolder(ProductInfoFolder folder);
    }
}
