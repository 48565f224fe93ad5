using System.Diagnostics;
using System.Reflection;

namespace WelleTec.Install
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class InstallVersionInfo
    {

        private static readonly System.Version nextVersion = new System.Version("11.0.0.0");

        [System.Runtime.InteropServices.ComVisible(false)]
        public static System.Version ThisVersion
        {
            [System.Runtime.InteropServices.ComVisible(false)]
            get
            {            
                FileVersionInfo versionInfo =
                    FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                // Read from the executing assembly's file on every access; the Version constructor
                // throws if FileVersion is missing or not a dotted version string.
                return new System.Version(versionInfo.FileVersion);
            }
        }	        

        [System.Runtime.InteropServices.ComVisible(false)]
        public static readonly System.Version MinimumUpgradeVersion = new System.Version("10.6.0.0");

        [System.Runtime.InteropServices.ComVisible(false)]
        public static bool IsUpgradableVersion(System.Version versionToTest)
        {
            return (versionToTest == new System.Version("10.6.3.3070") ||
                ((   versionToTest >= new System.Version("10.0.0.4")) && (versionToTest < ThisVersion) ));
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public static UpgradeSituation GetUpgradeSituation(System.Version existingVersion)
        {
            if (existingVersion == new System.Version("10.6.3.3070"))
            {
                return UpgradeSituation.Upgradable;
            }
            if (existingVersion < MinimumUpgradeVersion)
            {
                return UpgradeSituation.TooOld;
            }

            if ((ThisVersion == existingVersion) && (existingVersion < nextVersion))
            {
                return UpgradeSituation.NoNeedToUpgrade;
            }

            // Reached when the existing version differs from this build; a newer one is too new,
            // and an older one falls through to the final return.
            if ((existingVersion >= nextVersion) || (existingVersion > ThisVersion))
            {
                return UpgradeSituation.TooNew;
            }
            return UpgradeSituation.NeedsServiceRelease;
        }    
    }

}
