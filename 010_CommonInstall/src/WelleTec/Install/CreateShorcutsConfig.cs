/*
 * Describes Start menu shortcuts for the client and server tools. Each Get method returns a new
 * Shortcut for the All Programs location. Its target path still holds the $(InstallFolder)
 * placeholder, and its name and description are localized. Creating the shortcut is left to the
 * caller. CreateFaxUtilShortcut is the exception: it sets the install folder itself, creates the
 * shortcut at once under the product's Start menu folder, and returns it. Only the board update
 * tool gets a subdirectory of its own.
 */
namespace WelleTec.Install
{
	using System;
	using System.IO;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	using global::WelleTec.Install.Base;
	using global::WelleTec.Tools.Diagnostics;
	using global::WelleTec.Tools.Localization;
	using global::WelleTec.Tools.Processes;

	using static Fax.Installation.Shortcut;

    using Shortcut = global::WelleTec.Install.Base.Shortcut;

    /// <summary>
    /// Methods used from CreateShortcutClient project...
    /// </summary>
    [ComVisible( false )]
    public static class CreateShorcutsConfig
    {
        /// <summary>
        /// Shared by all the factory methods to look up shortcut names and descriptions, with
        /// English defaults.
        /// </summary>
        private static readonly Localizer loc = new Localizer();

        [ComVisible( false )]
        public static Shortcut GetEfmShortcut()
        {
            // The constructor arguments are location, subdirectory, target path with placeholder,
            // an empty fourth value, name and description. The target keeps $(InstallFolder) until
            // an install folder is supplied.
            return new WelleTec.Install.Base.Shortcut( ShortcutLocation.AllPrograms, String.Empty, @"$(InstallFolder)\Client\efm.exe", String.Empty
                , loc.Get( "EFMShortcutName", "WelleTec Enterprise Fax Manager" )
                , loc.Get( "EFMShortcutDescription", "Allows administrators to manage and monitor all WelleTec servers on a network at one time from one centralized location." ) );
        }

        [ComVisible( false )]
        public static Shortcut GetFaxUtilShortcut()
        {
            return new WelleTec.Install.Base.Shortcut( ShortcutLocation.AllPrograms, String.Empty, @"$(InstallFolder)\Client\fuw32.exe", String.Empty
                , loc.Get( "FaxUtilShortcutName", "WelleTec FaxUtil" )
                , loc.Get( "FaxUtilShortcutDescription", "Allows you to create, send, receive, view, edit, route and print documents." ) );
        }

        [ComVisible( false )]
        public static Shortcut CreateFaxUtilShortcut( String installFolder )
        {
            // add shortcut for FUW32.exe
            String faxUtilPath = @"$(InstallFolder)\Client\fuw32.exe";
            // Built with the same arguments as GetFaxUtilShortcut, so the name and target match
            // the shortcut the caller would otherwise create.
            Shortcut faxUtilShortcut = new WelleTec.Install.Base.Shortcut( ShortcutLocation.AllPrograms, String.Empty, faxUtilPath, String.Empty
                , loc.Get( "FaxUtilShortcutName", "WelleTec FaxUtil" )
                , loc.Get( "FaxUtilShortcutDescription", "Allows you to create, send, receive, view, edit, route and print documents." ) );
            // The install folder must be set before CreateShortcut so the $(InstallFolder)
            // placeholder in the target can be filled in.
            faxUtilShortcut.InstallFolder = installFolder;
            String subDir = @"AlraVia";
            // Shortcuts go under the AlraVia Start menu folder, or its subfolder when one is set.
            // This constructor passes an empty subdirectory, so the plain AlraVia folder is
            // normally used.
            if ( faxUtilShortcut.Subdirectory != String.Empty )
            {
                subDir = Path.Combine( @"AlraVia", faxUtilShortcut.Subdirectory );
            }
            faxUtilShortcut.InstallFolder = installFolder;
            // The shortcut is created on disk here, and the same object is returned to the caller.
            faxUtilShortcut.CreateShortcut( subDir ); // creating it only
            return faxUtilShortcut;
        }

        [ComVisible( false )]
        public static Shortcut GetFaxControlShortcut()
        {
            return new WelleTec.Install.Base.Shortcut( ShortcutLocation.AllPrograms, String.Empty,
                @"$(InstallFolder)\Client\FAXCTRL.exe", String.Empty
                , loc.Get( "FaxCtrlName", "WelleTec system tray icon" )
                , loc.Get( "FaxCtrlDesc", "Shortcut to WelleTec tray icon." ) );
        }

        [ComVisible( false )]
        public static Shortcut GetProductLicensingUtilityShortcut()
        {
            return new WelleTec.Install.Base.Shortcut( ShortcutLocation.AllPrograms,
                String.Empty,
                @"$(InstallFolder)\Shared Files\Lorvidex.Solo.ProductLicensingUtility.exe",
                String.Empty,
                loc.Get( "PluName", "Product Licensing Utililty" ),
                loc.Get( "PluDesc", "The WelleTec Licensing Utility" ) );
        }

        [ComVisible( false )]
        public static Shortcut GetSecureDocsConfigShortcut()
        {
            return new WelleTec.Install.Base.Shortcut( ShortcutLocation.AllPrograms,
                String.Empty,
                @"$(InstallFolder)\WebApps\SecureDocs\Apps\CertDoc.exe",
                String.Empty,
                loc.Get( "SecureDocsConfigName", "SecureDocs Config" ),
                loc.Get( "SecureDocsConfigDesc", "Allows you to configure WelleTec Certified Delivery." ) );
        }
        
        [ComVisible( false )]
        public static Shortcut GetBrooktroutTECUpdateShortcut() /* get the brooktrout update tool */
        {
            // The only shortcut here with a subdirectory, so it lands in its own subfolder below
            // the Start menu folder.
            return new WelleTec.Install.Base.Shortcut( ShortcutLocation.AllPrograms,
                @"Brooktrout",
                @"$(InstallFolder)\DocTransport\Brooktrout\TECUpdate.exe",
                String.Empty,
                loc.Get( "BrooktroutTECUpdateName", "Brooktrout TECUpdate Tool" ),
                loc.Get( "BrooktroutTECUpdateDesc", "Allows you to upgrade features on a Brooktrout board." ) );
        }

    }
}
