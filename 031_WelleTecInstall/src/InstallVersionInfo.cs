/*
 * Classifies an installed product version against the running assembly's file version and fixed
 * bounds.
 */
using System;
using System.Reflection;
using System.Diagnostics;

namespace WelleTec.Install
{
    public class InstallVersionInfo
    {
		public static Version ThisVersion
		{
			// Re-read from the executing assembly's file version on every access. A file version
			// that Version cannot parse throws here.
			get { return new Version(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion); }
		}

        private static readonly Version nextVersion = new Version(11,0,0,0);

        public static readonly Version MinimumUpgradeVersion = new Version(10, 6, 0, 0);

        public static bool IsUpgradableVersion(Version versionToTest)
        {
            return versionToTest == new Version(10, 6, 3, 3070) || versionToTest >= new Version(10, 0, 0, 4) && versionToTest < ThisVersion;
        }

        public static UpgradeSituation GetUpgradeSituation(Version existingVersion)
        {
            // Checked first, so this build is Upgradable even if it equals or exceeds ThisVersion.
            if (existingVersion == new Version(10, 6, 3, 3070))
            {
                return UpgradeSituation.Upgradable;
            }
            if (existingVersion < MinimumUpgradeVersion)
            {
                return UpgradeSituation.TooOld;
            }
            if (ThisVersion == existingVersion && existingVersion < nextVersion)
            {
                return UpgradeSituation.NoNeedToUpgrade;
            }

            return existingVersion >= nextVersion || existingVersion > ThisVersion
                       ? UpgradeSituation.TooNew
                       : UpgradeSituation.NeedsServiceRelease;
        }
    }
}
