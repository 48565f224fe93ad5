/*
 * Builds the installer's shortcut definitions for the client tools, the licensing utility,
 * SecureDocs config and the Brooktrout update tool. Target paths keep the "$(InstallFolder)"
 * token, and names and descriptions come from the Localizer with English defaults. The Get methods
 * only build Shortcut objects and write nothing to disk. CreateFaxUtilShortcut also sets the real
 * install folder and creates the shortcut on disk, under AlraVia.
 */
using System.IO;
using WelleTec.Tools.Localization;
using WelleTec.Install.Base;
using Fax.Installation.Shortcut;

namespace WelleTec.Install
{
    public static class CreateShorcutsConfig
    {
        private static readonly Localizer loc = new Localizer();

        /// <summary>
        /// The first string.Empty argument is the one the Brooktrout shortcut fills with
        /// "Brooktrout"; the second is empty in every getter here.
        /// </summary>
        public static Shortcut GetEfmShortcut()
        {
            Shortcut newShortcut = new Shortcut(ShortcutLocation.Desktop, string.Empty, "$(InstallFolder)\\Client\\efm.exe", string.Empty,
                                                loc.Get("EFMShortcutName", "WelleTec Enterprise Fax Manager"),
                                                loc.Get("EFMShortcutDescription", "Allows administrators to manage and monitor all WelleTec servers on a network at one time from one centralized location."));
            return newShortcut;
        }

        public static Shortcut GetFaxUtilShortcut()
        {
            Shortcut newShortcut = new Shortcut(ShortcutLocation.Desktop, string.Empty, "$(InstallFolder)\\Client\\fuw32.exe", string.Empty,
                                                loc.Get("FaxUtilShortcutName", "WelleTec FaxUtil"),
                                                loc.Get("FaxUtilShortcutDescription", "Allows you to create, send, receive, view, edit, route and print documents."));
            return newShortcut;
        }

        /// <summary>
        /// Builds the same FaxUtil definition as GetFaxUtilShortcut, but also creates it on disk.
        /// The installFolder value is what goes with the "$(InstallFolder)" token in the target
        /// path.
        /// </summary>
        public static Shortcut CreateFaxUtilShortcut(string installFolder)
        {
            string iconPath = "$(InstallFolder)\\Client\\fuw32.exe";

            Shortcut newShortcut = new Shortcut(ShortcutLocation.Desktop, string.Empty, iconPath, string.Empty,
                                                loc.Get("FaxUtilShortcutName", "WelleTec FaxUtil"),
                                                loc.Get("FaxUtilShortcutDescription", "Allows you to create, send, receive, view, edit, route and print documents."));

            newShortcut.InstallFolder = installFolder;

            string parentSubdirectory = "AlraVia";
            // Places the shortcut under AlraVia, nested in its own subdirectory when one is set.
            if (newShortcut.Subdirectory != string.Empty)
            {
                parentSubdirectory = Path.Combine("AlraVia", newShortcut.Subdirectory);
            }

            newShortcut.InstallFolder = installFolder;

            // The folder passed here is "AlraVia", or "AlraVia\<Subdirectory>" when the shortcut's
            // Subdirectory is not empty.
            newShortcut.CreateShortcut(parentSubdirectory);

            return newShortcut;
        }

        public static Shortcut GetFaxControlShortcut()
        {
            Shortcut newShortcut = new Shortcut(ShortcutLocation.Desktop, string.Empty, "$(InstallFolder)\\Client\\FAXCTRL.exe", string.Empty,
                                                loc.Get("FaxCtrlName", "WelleTec system tray icon"),
                                                loc.Get("FaxCtrlDesc", "Shortcut to WelleTec tray icon."));
            return newShortcut;
        }

        public static Shortcut GetProductLicensingUtilityShortcut()
        {
            Shortcut newShortcut = new Shortcut(ShortcutLocation.Desktop, string.Empty, "$(InstallFolder)\\Shared Files\\Lorvidex.Solo.ProductLicensingUtility.exe", string.Empty,
                                                loc.Get("PluName", "Product Licensing Utililty"),
                                                loc.Get("PluDesc", "The WelleTec Licensing Utility"));
            return newShortcut;
        }

        public static Shortcut GetSecureDocsConfigShortcut()
        {
            Shortcut newShortcut = new Shortcut(ShortcutLocation.Desktop, string.Empty, "$(InstallFolder)\\WebApps\\SecureDocs\\Apps\\CertDoc.exe", string.Empty,
                                                loc.Get("SecureDocsConfigName", "SecureDocs Config"),
                                                loc.Get("SecureDocsConfigDesc", "Allows you to configure WelleTec Certified Delivery."));
            return newShortcut;
        }

        public static Shortcut GetBrooktroutTECUpdateShortcut()
        {
            // The only definition here with a non-empty second argument, "Brooktrout", where all
            // the others pass string.Empty.
            Shortcut newShortcut = new Shortcut(ShortcutLocation.Desktop, "Brooktrout", "$(InstallFolder)\\DocTransport\\Brooktrout\\TECUpdate.exe", string.Empty,
                                                loc.Get("BrooktroutTECUpdateName", "Brooktrout TECUpdate Tool"),
                                                loc.Get("BrooktroutTECUpdateDesc", "Allows you to upgrade features on a Brooktrout board."));
            return newShortcut;
        }
    }
}
