/*
 * Runs the client-side setup and cleanup steps: it rewrites registry path values to their short
 * 8.3 form, renames stray extend.dat files in user profiles, adds and removes the fax printers,
 * starts the tray program and resets a viewer setting in the registry. Each public method is an
 * independent step that takes an EzTrace for logging, and all of them get their text from the
 * shared static Localizer field. The registry conversion and the three printer-creation steps wrap
 * any failure in a new exception with a localized message and the original as inner exception. The
 * deletions, the extend.dat rename and the tray start only log failures, so the caller's sequence
 * goes on. CreateFaxCtrlPrinter first makes sure the native helper library can be found, and only
 * then calls the imported function.
 */
namespace WelleTec.Install
{
	using System;
	using System.DirectoryServices;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Security.Principal;

	using WelleTec.Tools.Configuration;
	using WelleTec.Tools.Localization;
	using WelleTec.Tools.Diagnostics;
	using WelleTec.Tools.Printer;
	using WelleTec.Tools.Processes;
	using WelleTec.Tools.Registry;
	using WelleTec.Tools.Security;
	using WelleTec.Tools.Text;

    [ComVisible( false )]
	public static class ClientInstallConfig
	{
        /// <summary>
        /// Imports the native printer-setup entry point with the stdcall convention. With no
        /// CharSet given, the server name is marshaled as an ANSI string, and it is passed in only.
        /// CreateFaxCtrlPrinter treats a return value of 0 as success and reports any other value
        /// as an error code.
        /// </summary>
        [DllImport( "rfp_hlp.dll", EntryPoint = "RFMSIAdd2", CallingConvention = CallingConvention.StdCall )]
        private static extern UInt32 RFMSIAdd2( [In()] string RFQueServer, int iPreferredDriver );

        [ComVisible( false )]
        public static void ConvertClientRegistryKeysToShortPaths( EzTrace trace )
        {
            // A failure on any key ends the loop at once: keys that were already converted keep
            // their short paths, and the later keys are left untouched.
            try
            {
                // Each key is written as a leading backslash and a hive abbreviation, the form
                // RegistryUtil is called with here. Two keys sit under the client's own software
                // key, and two are the Control Panel applet entries for the machine and for the
                // current user.
                string[] keys = new string[] {    "\\HKLM\\SOFTWARE\\WelleTec Client\\CodesFile"
                                                , "\\HKLM\\SOFTWARE\\WelleTec Client\\FaxCtrlCmd"
                                                , "\\HKLM\\Software\\Microsoft\\Windows\\CurrentVersion\\Control Panel\\Cpls\\WelleTec Client"
                                                , "\\HKCU\\Software\\Microsoft\\Windows\\CurrentVersion\\Control Panel\\Cpls\\WelleTec Client"
                };

                foreach ( string key in keys )
                {
                    // Keys that are absent are skipped without a trace message, so a partial
                    // install does not count as a failure.
                    if ( RegistryUtil.Exists( key ) )
                    {
                        // The empty value name reads the key's unnamed default value, and the same
                        // empty name is used when the converted path is written back below.
                        string pathValue = RegistryUtil.GetValue<String>( key, String.Empty, String.Empty );
                        // Long path segments are replaced by their 8.3 aliases, as in C:\Program
                        // Files becoming C:\PROGRA~1. The exact alias comes from the file system.
                        string shortPath = PathUtils.ToShortPathName(pathValue);
                        trace.Verbose( String.Format(loc.Get("ConvertKeyToShortPath", "Converting client registry key '{0}' from '{1}' to '{2}'."), key  , pathValue, shortPath) );
                        RegistryUtil.SetValue( key, String.Empty, shortPath );
                    }
                }

                trace.Info( loc.Get("ConvertToShortPathsSuccess", "Converted client registry keys to use short paths.") );
            }
			catch ( Exception ex )
			{
				// The original exception is kept as the inner exception, and its message is built
				// into the localized text.
				throw new Exception( String.Format(loc.Get("ConvertToShortPathsFailure", "Failed to convert client registry keys to use short paths: {0}"), ex.Message), ex );
			}
        }
        
		[ComVisible( false )]
        public static Boolean RenameExtendDatFile( EzTrace trace, String file, String ext )
        {
            // Returns true only when the file existed and was moved. A missing file or any I/O
            // error gives false.
            Boolean found = false;
            
            try
            {
	            if ( File.Exists( file ) )
	            {
	            	// The extension is appended rather than substituted, so extend.dat with ext
	            	// "bak" becomes extend.dat.bak.
	            	String newFile = file + "." + ext;
		            
	                trace.Info( String.Format(loc.Get("FoundExtendDat", "Found extend.dat: {0}, moving to: {1}"), file, newFile) );
	                
	                // File.Move throws when the destination already exists, so an older backup is
	                // deleted first and the newest copy takes its place.
	                if (File.Exists(newFile) )
	                {
	                	File.Delete( newFile );
	                }
	                File.Move(file, newFile);
	                // Set only after the move returns, so a move that throws leaves the result
	                // false.
	                found = true;
	            }
            }
            catch (Exception ex)
            {
                String msg = loc.Get("FailedRename", "Unable to find and rename extend.dat: {0}");
                msg = String.Format( msg, ex.Message );
                // Failures go to the Info level and are not rethrown, so a locked file in one
                // profile does not stop the scan of the others.
                trace.Info( msg );
            }

            return found;
        }

        /// <summary>
        ///   The purpose of this function is to help cleanup the left over headers that exists when you fail to shutdown Microsoft Outlook prior
        /// to writing out a message and therefore lets you continue the text of a message.
        /// </summary>
		[ComVisible( false )]
        public static void RenameExtendDat( EzTrace trace )
        {
			// With c:\ as the install folder, both roots compare equal, so only drive C is
			// scanned, and only once.
			RenameExtendDatUninstall( trace, @"c:\" );
		}

		[ComVisible( false )]
		public static void RenameExtendDatUninstall( EzTrace trace, String installFolder )
		{
            // Scan all subdirectories of the users folders:
            //      search for Local Settings\Application Data\Microsoft\Outlook\extend.dat and rename it
            // NOTES: We need to determine the current root (i.e. Which Drive we are using C, D , or E etc) where the install may be.
            //        Since in some cases, if shrink volume on install the actual environment is the D drive.
            //        Therefore we need to determine our current root path from installFolder
            string root = System.IO.Path.GetPathRoot( installFolder );
            
            // Always yields "c:\". This is the second root scanned whenever the install folder is
            // on another drive.
            string cpath = System.IO.Path.GetPathRoot(@"c:\");
            String[] roots = new String[2] { root, cpath };
            Boolean bsame = false;
            
            // The comparison is case-insensitive through ToLower. For example, "C:\" and "c:\"
            // match, while an install folder of D:\Apps gives the root "D:\", which differs, so
            // both D:\ and c:\ are scanned.
            if (root.ToLower().CompareTo( cpath.ToLower() ) == 0)
            {
            	bsame = true;
            }

            int cnt = 0;
            foreach ( String r in roots )
            {
            	// When both roots are the same drive, the second pass is skipped so that drive is
            	// not walked twice.
            	if ((cnt > 0) & (bsame))
            		break;
           		
                string usersFolder = System.IO.Path.Combine( r, @"Users" );

                if ( System.IO.Directory.Exists( usersFolder ) )
                {
                    // An error while listing the profile folders abandons this layout for this
                    // root without a message. Errors on single files are already caught inside
                    // RenameExtendDatFile.
                    try
                    {
                        // seven and higher
                        foreach ( String s in System.IO.Directory.GetDirectories( usersFolder, "*", System.IO.SearchOption.TopDirectoryOnly ) )
                        {
                            // Builds, for example,
                            // D:\Users\<profile>\AppData\Local\Microsoft\Outlook\extend.dat for
                            // each top-level profile folder.
                            String extendDat = System.IO.Path.Combine( s, @"AppData\" + "Local\\Microsoft\\Outlook\\extend.dat" );
                            ClientInstallConfig.RenameExtendDatFile( trace, extendDat, "bak" );
                        }
                    }
                    catch { }
                }
            
                // The older profile layout is checked on every root as well, apart from the newer
                // one, because either may be present.
                usersFolder = System.IO.Path.Combine( r, @"Documents and Settings" );
                if ( System.IO.Directory.Exists( usersFolder ) )
                {
                    try
                    {
                        // xp
                        foreach ( String s in System.IO.Directory.GetDirectories( usersFolder, "*", System.IO.SearchOption.TopDirectoryOnly ) )
                        {
                            // For the older layout the path becomes <root>Documents and
                            // Settings\<profile>\Local Settings\Application Data\...\extend.dat.
                            String extendDat = System.IO.Path.Combine( s, @"Local Settings\" + "Application Data\\Microsoft\\Outlook\\extend.dat" );
                            ClientInstallConfig.RenameExtendDatFile( trace, extendDat, "bak" );
                        }
                    }
                    catch { }
                }
                    
                // Only whether cnt is above zero matters. It marks that the first root has been
                // done, for the skip check at the top of the loop.
                cnt++;
            }
		}

        [ComVisible( false )]
        public static void DeleteFaxCtrlPrinter( EzTrace trace )
        {
            try
            {
                // Deletes the printer only when it exists, so running the removal twice is not an
                // error. Failures are logged rather than thrown.
                if ( WelleTec.Tools.Printer.Printer.Exists( "WelleTec Fax Printer" ) )
                {
                    WelleTec.Tools.Printer.Printer.Delete( "WelleTec Fax Printer" );
                }
            }
            catch ( Exception ex )
            {
            	String msg = loc.Get("WelleTecFaxPrinterDeleteFailed", "Failed to delete WelleTecFax printer: {0}");
            	msg = String.Format( msg, ex.Message );
                trace.Info( msg );
            }
        }

        [ComVisible( false )]
        public static void CreateFaxCtrlPrinter( String welleTecServerName, EzTrace trace )
        {
            // The library is located before the imported function is called. A missing DLL would
            // otherwise surface only as DllNotFoundException at the first call.
            String libraryName = "rfp_hlp.dll";
            IntPtr libraryHandle = IntPtr.Zero;
            WelleTec.Tools.Processes.DllUtils.FindLibrary( libraryName, ref libraryHandle );

            if ( libraryHandle != IntPtr.Zero )
            {
                try
                {
                    trace.Verbose( loc.Get("FaxCtrlPrinterCreating", "Creating FaxCtrl printer.") );

                    // A nonzero result is thrown with its code, and the catch below wraps it
                    // again. For example, a return of 5 ends up as "Failed to create FaxCtrl
                    // printer: RFMSIAdd2 returned 5.".
                    uint rfmsi = RFMSIAdd2( welleTecServerName, 0 );

                    if ( rfmsi == 0 )
                    {
                        trace.Info( loc.Get("FaxCtrlPrinterCreated", "Created FaxCtrl printer.") );
                    }
                    else
                    {
                        throw new Exception( String.Format(loc.Get("FaxCtrlPrinterCreateErrorCode", "RFMSIAdd2 returned {0}."), rfmsi) );
                    }
                }
                catch ( Exception ex )
                {
                    throw new Exception( String.Format(loc.Get("FaxCtrlPrinterCreateFailed", "Failed to create FaxCtrl printer: {0}"), ex.Message), ex );
                }
            }
            else
            {
                // This is thrown outside the try block, so the load failure is not wrapped a
                // second time.
                throw new Exception( String.Format(loc.Get("UnableToLoadDll", "Failed to load {0}."), libraryName) );
            }
        }
        
        [ComVisible( false )]
        public static void StartFaxCtrl( EzTrace trace )
        {
            // Starts the tray app through its Start menu shortcut under the common programs
            // AlraVia folder. It only works after the shortcut has been created.
            String faxCtrlPath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonPrograms ), @"AlraVia\WelleTec system tray icon.lnk" );

            try
            {
                // The target is a .lnk file, so the shell resolves the shortcut and launches
                // whatever it points to.
                System.Diagnostics.Process.Start( new System.Diagnostics.ProcessStartInfo( faxCtrlPath ) );
            }
            catch ( Exception ex )
            {
            	String msg = loc.Get("RunFaxCtrlFailed", "Failed to start FaxCtrl: {0}: {1}");
            	msg = String.Format( msg, faxCtrlPath, ex.Message );
                // A missing shortcut or a failed launch is only a warning, and the caller's
                // sequence goes on.
                trace.Warning( msg );
            }
        }

        /// <summary>
        /// Creates the MAPI printer.
        /// </summary>
        [ComVisible( false )]
        public static void CreateMapiPrinter( String installFolder, EzTrace trace )
        {
            try
            {
                String vimMapi = Path.Combine( installFolder, @"Client\VimMapi" );
                String vimMapiFullPath = Path.Combine( vimMapi, "WinstFax.exe" );
                // With an install folder of C:\App and a temp path of C:\Temp, the arguments are
                // "C:\App\Client\VimMapi" "MAPI Printer" "C:\Temp"
                // "C:\App\Client\VimMapi\faxsend.exe" FAXPORT. Every path is quoted so that spaces
                // survive.
                String vimArgs = String.Format( "\"{0}\" \"MAPI Printer\" \"{1}\" \"{2}\\faxsend.exe\" FAXPORT", vimMapi, GetTempPathWithNoSlash(), vimMapi );

                trace.Verbose( String.Format(loc.Get("MapiPrinterCreating", "Creating MAPI printer: {0} {1}"), vimMapiFullPath, vimArgs) );
                // The string returned by SpawnProcess is not examined here, so only an exception
                // from SpawnProcess leads to the failure path.
                ProcessUtils.SpawnProcess( vimMapiFullPath, vimArgs );
                trace.Info( String.Format(loc.Get("MapiPrinterCreated", "Created MAPI printer."), new object[] { }) );
            }
            catch ( Exception ex )
            {
            	String msg = loc.Get("MapiPrinterCreateFailed", "Failed to create MAPI printer: {0}");
            	msg = String.Format( msg, ex.Message );
                // Unlike the deletions, a creation failure is rethrown with the original as inner
                // exception, so the caller sees it.
                throw new Exception( msg, ex );
            }
        }

        /// <summary>
        /// Deletes the MAPI printer: MAPI PRinter
        /// </summary>
        /// <param name="trace"></param>
        [ComVisible( false )]
        public static void DeleteMapiPrinter( EzTrace trace )
        {
            try
            {
                if ( WelleTec.Tools.Printer.Printer.Exists( "MAPI PRinter" ) )
                {
                    WelleTec.Tools.Printer.Printer.Delete( "MAPI Printer" );
                }
            }
            catch ( Exception ex )
            {
            	String msg = loc.Get("MAPIPrinterDeleteFailed", "Failed to delete MAPI printer: {0}");
            	msg = String.Format( msg, ex.Message );
                // Deletion failures are logged at the Info level and swallowed, the same as for
                // the other printer removals.
                trace.Info( msg );
            }
        }

        [ComVisible( false )]
        public static void CreateVimPrinter( String installFolder, EzTrace trace )
        {
            try
            {
                String vimMapi = Path.Combine( installFolder, @"Client\VimMapi" );
                String vimMapiFullPath = Path.Combine( vimMapi, "InstFax.exe" );
                // Built the same way as the MAPI printer, but it runs InstFax.exe, names the
                // printer "VIM Printer" and gives prnt2fx.exe as the sending program.
                String vimArgs = String.Format( "\"{0}\" \"VIM Printer\" \"{1}\" \"{2}\\prnt2fx.exe\" FAXPORT", vimMapi, GetTempPathWithNoSlash(), vimMapi );

                trace.Verbose( String.Format(loc.Get("VimPrinterCreating", "Creating VIM printer: {0} {1}"), vimMapiFullPath, vimArgs) );
                ProcessUtils.SpawnProcess( vimMapiFullPath, vimArgs );
                trace.Info( String.Format(loc.Get("VimPrinterCreated", "Created VIM printer."), new object[] { }) );
            }
            catch ( Exception ex )
            {
            	String msg = loc.Get("VimPrinterCreateFailed", "Failed to create VIM Printer: {0}");
            	msg = String.Format( msg, ex.Message );
                throw new Exception( msg, ex );
            }
        }

        [ComVisible( false )]
        public static void DeleteVimPrinter( EzTrace trace )
        {
            try
            {
                if ( WelleTec.Tools.Printer.Printer.Exists( "VIM PRinter" ) )
                {
                    WelleTec.Tools.Printer.Printer.Delete( "VIM Printer" );
                }
            }
            catch ( Exception ex )
            {
            	String msg = loc.Get("VIMPrinterDeleteFailed", "Failed to delete VIM printer: {0}");
            	msg = String.Format( msg, ex.Message );
                // As with the other printer removals, a failure is only logged.
                trace.Info( msg );
            }
        }

        /// <summary>
        /// Removes one trailing backslash, so C:\Temp\ becomes C:\Temp. Under standard Windows
        /// argument parsing, a backslash directly before the closing quote in the command lines
        /// above would be read as an escaped quote.
        /// </summary>
        private static String GetTempPathWithNoSlash()
        {
            String temp = Path.GetTempPath();

            if ( temp.EndsWith( @"\" ) )
            {
                temp = temp.Substring( 0, temp.Length - 1 );
            }

            return temp;
        }

        [ComVisible( false )]
        public static void RepairSingleClick( EzTrace trace )
        {
            // This is a static setting on RegistryUtil, so it stays switched on for every later
            // registry call in the process once it is set here.
            RegistryUtil.Try32BitRead = true;

            trace.Info( String.Format(loc.Get("RepairSingleClickHKCU", "Checking for Single Click HKCU"), new object[] { }) );

            // The value is forced to 0 only where it already exists, so a profile that never had
            // the setting gets no new value.
            if ( RegistryUtil.Exists( @"\HKCU\Software\WelleTec Client\FUW32", "UseSingleClickViewer" ) )
            {
                RegistryUtil.SetValue( @"\HKCU\Software\WelleTec Client\FUW32", "UseSingleClickViewer", (object)0 );
            }

            WindowsIdentity windowsId = WindowsIdentity.GetCurrent();

            if ( windowsId == null )
            {
                return;
            }

            SecurityIdentifier user = windowsId.User;

            trace.Info( String.Format(loc.Get("RepairSingleClickHKU", "Checking for Single Click HKU"), new object[] { }) );

            // The SID formats through its ToString as a string like S-1-5-21-..., which builds the
            // per-user key path under HKU for the current identity.
            String key = String.Format( @"\HKU\{0}\Software\WelleTec Client\FUW32", user );
            if ( RegistryUtil.Exists( key, "UseSingleClickViewer" ) )
            {
                RegistryUtil.SetValue( key, "UseSingleClickViewer", (object)0 );
            }
        }

		/// <summary>
		/// Shared by every method in the class. As a static readonly field it is initialized before
		/// any method reads it.
		/// </summary>
		private static readonly Localizer loc = new Localizer();
	}
}
