/*
 * Reads the product's installation data (install folders, registry key paths, installed version,
 * installed components and service account credentials) from the local machine or a remote one.
 * Most queries take a computer name, where null, empty or localhost mean the local machine.
 * Registry paths are qualified through RegistryUtil.MakeRemotePath, and file paths on another
 * machine are rewritten to drive-share UNC form such as \\SRV\C$\... IsInstalled gates GetFolder
 * and the component query, and is the last check in the version query, so a missing install yields
 * a null folder (then a default), a null version or None. Service account passwords are stored as
 * hex text made by EncryptServiceAccountPassword and read back by DecryptServiceAccountPassword,
 * which ExpandServiceMacros also applies to {DEC:...} macros.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Management.Automation;
using WelleTec.Tools.Creds;
using WelleTec.Tools.Diagnostics.EzTrace;
using WelleTec.Tools.Nt;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Types;
using WelleTec.Tools.WindowsInstaller;

namespace WelleTec.Tools
{
	/// <summary>
	/// This class is used to read the NT registry for WelleTec-specific
	/// installation information, such as the install path, etc.
	/// </summary>
	public class ProductInfo
	{
		private const String DefaultCopyright		= "Copyright (C) Lorvidex 2004.  All rights reserved.";
		private const String DefaultProductName		= "WelleTec Product Suite";
		private const String DefaultProductNameShort = "WelleTec";
		/// <summary>
		/// Base key for most lookups; GetBaseRegKey and GetFolder pass it to
		/// RegistryUtil.MakeRemotePath together with the target computer name.
		/// </summary>
		private const String DefaultRegKey	= @"\\HKLM\SOFTWARE\WelleTec";
		private const String DefaultClassesRegKey = @"\\HKCR\WelleTec";

		/// <summary>
		/// On remote machines IsExch2007ConnectorInstalled and GetInstalledVersion read
		/// InstallTestValue from this key; on the local machine they read the same key through
		/// RegUtilx64 with a hive-relative path.
		/// </summary>
		public const String InstallKey		= @"\HKLM\SOFTWARE\WelleTec\Install";
		/// <summary>
		/// Its InstallFolder value marks an install for IsInstalled and gives the folder searched
		/// for the connector executable.
		/// </summary>
		public const String InstallSettingsKey = @"\HKLM\SOFTWARE\WelleTec\Install\Settings";
		private const String InstallTestValue = @"InstallDir";

		/// <summary>
		/// GetFolder splits this at the first backslash into key Install below the base key and
		/// value InstallDir.
		/// </summary>
		private const String DefaultInstallSubPath	= @"Install\InstallDir";
		/// <summary>
		/// Fallback when no install folder can be read; GetBaseFolder expands the variable with the
		/// calling machine's environment.
		/// </summary>
		private const String DefaultProductFolder	= @"%ProgramFiles%\WelleTec";

		/// <summary>
		/// Word count of the encrypted password: 126 character slots plus one trailing length word.
		/// </summary>
		const Int32 NT_PASSWORD_SIZE_LIMIT     = 127;
		/// <summary>
		/// Digit count of the current encrypted form: 127 words of 4 hex digits each.
		/// </summary>
		const Int32 ENCRYPT_PASSWORD_LIMIT     = 508;
		/// <summary>
		/// Digit count of the older encrypted form: 22 character words plus one length word, 23
		/// times 4.
		/// </summary>
		const Int32 OLD_ENCRYPT_PASSWORD_LIMIT = 92;

		/// <summary>
		/// The class exposes only static members, so no instance is created from outside.
		/// </summary>
		private ProductInfo() { }

		private static String GetFolder( String strComputer, String strRegSubPath, FolderRelativity relativity )
		{
			// Stays null when the product is absent or the value cannot be read; callers treat
			// null as the signal to use a default.
			String strFolder = null;

            if( ProductInfo.IsInstalled(strComputer))
			{
			String strRegKey = DefaultRegKey;

			// A sub path like Install\InstallDir becomes key <base>\Install and value InstallDir;
			// one without a backslash, such as IMAGE, names a value directly under the base key.
			int iSlash = strRegSubPath.IndexOf( '\\' );
			if( iSlash >= 0 )
			{
				strRegKey = Path.Combine( strRegKey, strRegSubPath.Substring( 0, iSlash ) );
				strRegSubPath = strRegSubPath.Substring( iSlash + 1 );
			}

			strRegKey = RegistryUtil.MakeRemotePath( strComputer, strRegKey );

				try
				{
					// The default passed to GetValue is strFolder, which is still null at this
					// point.
					String strTemp = RegistryUtil.GetValue<String>( strRegKey, strRegSubPath, strFolder );
					if( strTemp != null )
					{
						strFolder = strTemp;
						// Trailing backslashes are removed so returned folders share one form,
						// e.g. C:\Data\Out\ becomes C:\Data\Out.
						if( strFolder.EndsWith( @"\" ) )
						{
							strFolder = strTemp.TrimEnd( '\\' );
						}
					}
				}
				catch( Exception e )
				{
					// The failure is traced and swallowed, and strFolder keeps whatever value it
					// already had.
					GeneralTrace.Info( String.Format( "ProductInfo.GetFolder: Could not access registry value {0}\\{1}.  Details: {2}"
						, strRegKey, strRegSubPath, e.Message ) );
				}
			}

			// Here only null, empty or localhost count as local. The machine's own name is added
			// below for Minimal alone, unlike IsLocalComputer, which always accepts it.
			bool isLocalComputer =
				String.IsNullOrEmpty( strComputer ) ||
				String.Compare( strComputer, "localhost", true ) == 0;

			// Apply relativity filter
			if( relativity == FolderRelativity.Remote )
			{
				// This check runs even when the product is absent, so Remote with a local target
				// throws instead of returning null.
				if( isLocalComputer )
				{
					throw new ArgumentException( "Remote path relativity was requested but the installation being queried is local.", "relativity" );
				}
			}

			if( relativity == FolderRelativity.Minimal && !isLocalComputer )
			{
				// The name given is the local machine's own name
				if( String.Compare( Environment.MachineName, strComputer, true ) == 0 )
				{
					isLocalComputer = true;
				}
			}

			// Local relativity never converts the path; Remote and non-local Minimal targets do.
			if( strFolder != null && !isLocalComputer && relativity != FolderRelativity.Local )
			{
				// If non-local, convert path to UNC
				strFolder = Environment.ExpandEnvironmentVariables( strFolder );

				// Example: C:\Program Files\App on computer SRV becomes \\SRV\C$\Program
				// Files\App. A root without a drive letter, such as a UNC path, is left unchanged.
				String strRoot = Path.GetPathRoot( strFolder );
				if( strRoot.Length > 1 && strRoot[1] == ':' )
				{
					strFolder = "\\\\" + strComputer + "\\" + strRoot[0] + "$" + strFolder.Substring( 2 );
				}
			}

			return strFolder;
		}

		/// <summary>
		/// Minimal relativity returns a remote install as a UNC path and the local one as a plain
		/// path.
		/// </summary>
		public static String GetBaseFolder( String strComputer )
		{
			return GetBaseFolder( strComputer, FolderRelativity.Minimal );
		}

		public static String GetBaseFolder( String strComputer, FolderRelativity relativity )
		{
			String strFolder = GetFolder( strComputer, DefaultInstallSubPath, relativity );

			// The default folder is not rewritten to UNC form, even for a remote computer.
			if( strFolder == null )
			{
				strFolder = DefaultProductFolder;
			}

			// Registry values are expanded here as well; for remote targets GetFolder has already
			// expanded them before the UNC rewrite.
			return Environment.ExpandEnvironmentVariables( strFolder );
		}

		public static String GetLogicalFolder( String strComputer, LogicalFolder folder )
		{
			return GetLogicalFolder( strComputer, folder, FolderRelativity.Minimal );
		}

		/// <summary>
		/// Each Pair holds a registry value path in Str1 and, in Str2, a subfolder of the base
		/// folder used when that value cannot be read. Entries are indexed by the LogicalFolder
		/// value, so the table order must follow that enum.
		/// </summary>
		public static String GetLogicalFolder( String strComputer, LogicalFolder folder, FolderRelativity relativity )
		{
			// Empty Str1 signifies the value described below is a subfolder of the base, not an actual key value
			Pair[] aLogicalFolders = new Pair[] {
				new Pair( DefaultInstallSubPath,	""            ), // Root
				new Pair( "IMAGE",					"Image"       ), // Image
				new Pair( "SIG",					"SIG"         ), // Sig
				new Pair( "PAPERS",					"PAPERS"      ), // Papers
				new Pair( "FCS",					"FCS"         ), // FCS
				new Pair( "BIN",					"BIN"         ), // Bin
				new Pair( "OUTGOING",				"OUTGOING"    ), // Outgoing - Reg value has trailing slash, folder doesn't, so fix in GetFolder()
				new Pair( "BFT",					"BFT"		  ), // BFT
				new Pair( "RFBOARD",				"RFBOARD"	  ), // RFBoard
				new Pair( "CMDDATA",				"CMDDATA"     ), // CmdData
				new Pair( "Shared Files",			"Shared Files"), // Shared
				new Pair( "PRODINLDIR",				@"production\INL"), // ProdInl
				new Pair( "DATABASE",				"Database"          ), // Database
				new Pair( "DOCTRANSPORT" ,			"DocTransport"      ), // DocTransport
				new Pair( "RFAXGATE",				"RFaxGate"          ) // RFaxGate
			};

			// NumFolders equals the table length of 15, so it is rejected along with negative and
			// larger values.
			if( folder < 0  || (int) folder >= aLogicalFolders.Length )
			{
				throw new ArgumentException( "Parameter exceeds the limits of the information table", "folder" );
			}

			// The registry value named by Str1 is tried first; for example, Image reads value
			// IMAGE under the base key.
			String strFolder = GetFolder( strComputer, aLogicalFolders[(Int32)folder].Str1, relativity );
			if( strFolder == null )
			{
				// Fallback is the base folder plus Str2, e.g. ProdInl gives <base>\production\INL.
				// Root's empty Str2 makes Path.Combine return the base folder itself.
				String strRoot = GetBaseFolder( strComputer, relativity );
				strFolder = Path.Combine( strRoot, aLogicalFolders[(Int32)folder].Str2 );
			}

			return strFolder;
		}

		public static String GetBaseRegKey( String strComputer )
		{
			return RegistryUtil.MakeRemotePath( strComputer, DefaultRegKey );
		}

		public static String GetBaseClassesRegKey(String strComputer)
		{
			return RegistryUtil.MakeRemotePath(strComputer, DefaultClassesRegKey);
		}

		/// <summary>
		/// The descriptor's RegKey text is appended to the base key, and the result is used as a
		/// format string, so a {0} placeholder in the descriptor receives the instance.
		/// </summary>
		public static String GetServiceRegKey( String strComputer, Service service, Int32 iInstance )
		{
			// NumModules and anything above it have no descriptor entry.
			if( (int) service >= (int) Service.NumModules )
			{
				throw new ArgumentOutOfRangeException( "service", service, "Service index is too large" );
			}

			object oInstance = iInstance;
			// Gateway instance 0 formats as an empty string, so the first gateway key gets no
			// number suffix, while instance 2 would get 2.
			if( service == Service.Gateway && iInstance == 0 )
			{
				oInstance = "";
			}

			return String.Format( String.Format( @"{0}\{1}", GetBaseRegKey( strComputer ),
				WelleTecServiceInfos.Descriptors[service].RegKey ), oInstance );
		}

		public static String GetServiceRegKey( String strComputer, Service service )
		{
			return GetServiceRegKey( strComputer, service, 0 );
		}

		/// <summary>
		/// Reads a value from this computer's base key that names another computer, with localhost
		/// as the default, and returns that computer's base key.
		/// </summary>
		public static String GetBaseRegKeyIndirect( String strComputer, String strRegKeyOtherComputer )
		{
			String strBaseKey = GetBaseRegKey( strComputer );
			// Fall back to localhost
			String strOtherComputer = RegistryUtil.GetValue( strBaseKey, strRegKeyOtherComputer, "localhost" );
			return RegistryUtil.MakeRemotePath( strOtherComputer, DefaultRegKey );
		}

		/// <summary>
		/// Qualifies a registry path with a computer name: computer SRV with \HKLM\SOFTWARE\X gives
		/// \\SRV\HKLM\SOFTWARE\X, and a null or empty computer leaves the path as it is.
		/// </summary>
		public static String MakeRegKeyPath( string computer, string regKey )
		{
			if( computer == null )
				computer = String.Empty;

			String root = "\\\\" + computer;
			// A path that already starts with \\ must begin with \\ plus this computer name, or
			// ArgumentException is thrown. With an empty computer the required prefix is just \\,
			// which any such path meets.
			if( regKey.StartsWith( @"\\" ) )
			{
				if( !regKey.StartsWith( root ) )
				{
					throw new ArgumentException( String.Format( "The computer name already in regKey does not match the one specified in computer.\ncomputer=\"{0}\"\nregKey=\"{1}\"", computer, regKey ), "computer" );
				}
			}
			else if( computer != String.Empty )
			{
				regKey = root + regKey;
			}

			return regKey;
		}

		public static String Copyright
		{
			get
			{
				return DefaultCopyright;
			}
		}

		public static String ProductName
		{
			get
			{
				return DefaultProductName;
			}
		}

		public static String ProductNameShort
		{
			get
			{
				return DefaultProductNameShort;
			}
		}

		public static string SystemUniqueIdentifier
		{
			get
			{
				// Always reads from the local machine's base key, using an empty string as the
				// default.
				return RegistryUtil.GetValue<string>( GetBaseRegKey(string.Empty), "System Identifier", string.Empty );
			}
		}

		/// <summary>
		/// Replaces $(Service[n].sub\path) and $(reg.path) macros with registry values, then
		/// replaces {DEC:hex} macros with decrypted text, and returns the new string.
		/// </summary>
		public static String ExpandServiceMacros( String strComputer, string str )
		{
			// For each found macro, Key is the text replaced in str and Value is the inner text
			// that gets parsed.
			ArrayList macros = Strings.FindMacros( str, @"\$\(([a-zA-Z0-9_\.\\ ]*)\)", 1 );

			foreach( KeyValuePair kvp in macros )
			{
				string strTopMacro = kvp.Value as string;
				string strKey = kvp.Key as string;

				int iDot;

				// Text before the first dot is the service name and everything after it is the sub
				// path: Server2.Settings\Path gives Server2 and Settings\Path. With no dot the sub
				// path is empty.
				iDot = strTopMacro.IndexOf( '.' );
				string strSubPath = "";
				if( iDot == -1 )
				{
					iDot = strTopMacro.Length;
				}
				else
				{
					strSubPath = strTopMacro.Substring( iDot + 1 );
				}

				string strService = strTopMacro.Substring( 0, iDot );
				int iInstance = 0;

				// The first digit starts the instance number: Server2 becomes service Server with
				// instance 2, and Work12 becomes Work with 12. Without digits the instance is 0.
				iDot = strService.IndexOfAny( new char[]{ '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' } );
				if( iDot >= 0 )
				{
					iInstance = Strings.TryParse( strService.Substring( iDot ), 0 );
					strService = strService.Substring( 0, iDot );
				}

				String strKeyPath = null;
				// Matching against Service ignores case. A name that matches neither Service nor
				// reg leaves strKeyPath null, so the macro stays in the text.
				Enum eService = (Enum) Strings.TryParseEnum( typeof( Service ), strService, true );
				if( eService != null )
				{
					String strService2 = GetServiceRegKey( strComputer, (Service) eService, iInstance );
					strKeyPath = Path.Combine( strService2, strSubPath );
				}
				else if( String.Compare( strService, "reg", true ) == 0 )
				{
					// Allow access to arbitrary registry paths
					strKeyPath = strSubPath;

					// For reg, the sub path is a full key path with a leading backslash added:
					// reg.HKLM\SOFTWARE\X\Y gives \HKLM\SOFTWARE\X\Y.
					if( !strKeyPath.StartsWith( @"\" ) )
					{
						strKeyPath = @"\" + strKeyPath;
					}
				}

				if( strKeyPath != null )
				{
					// The last segment is the value name and the rest is its key, so
					// \HKLM\SOFTWARE\X\Y reads value Y under \HKLM\SOFTWARE\X. The macro text
					// itself is the default, so an unreadable value leaves the macro in place.
					String strValueName = Path.GetFileName( strKeyPath );
					String strValueParent = strKeyPath.Substring( 0, strKeyPath.Length - ( strValueName.Length + 1 ) );
					strTopMacro = RegistryUtil.GetValue<string>( strValueParent, strValueName, strKey );
					str = str.Replace( strKey, strTopMacro );
				}
			}

			// This pass runs after registry substitution, so a {DEC:...} macro that came from a
			// registry value is also decrypted.
			macros = Strings.FindMacros( str, @"\{DEC\:([a-zA-Z0-9]*)\}", 1 );

			foreach( KeyValuePair kvp in macros )
			{
				string strValue = kvp.Value as string;
				string strKey = kvp.Key as string;

				str = str.Replace( strKey, DecryptServiceAccountPassword( strValue ) );
			}

			return str;
		}
        /// <summary>
        /// Looks in the registry to see whether WelleTec is installed and returns the version.
        /// </summary>
        /// <param name="computer">Name of the machine to query.</param>
        /// <returns>Version number of all installed WelleTec components as found on the specified machine.</returns>
		public static Version GetInstalledVersion( string computer )
		{
			// Stays null when no install variant is found or when a step throws.
			Version version = null;

			try
			{
				// The first matching check wins, in this order: the connector under
				// Settings\InstallFolder, then the newer connector under the Install key, then the
				// general install.
				if( IsExchConnectorInstalled( computer ) )
				{
					string installDir = "";
					string settingsKey = RegistryUtil.MakeRemotePath( computer, InstallSettingsKey );
					installDir = RegistryUtil.GetValue<string>( settingsKey, "InstallFolder", @"c:\program files\welletec" );
					// The version is the product version of the connector executable, read through
					// a UNC path on remote machines.
					version = new Version( FileVersionInfo.GetVersionInfo( Path.Combine( ToComputerPath( computer, installDir ), @"RFaxGate\RFaxGate.exe" ) ).ProductVersion );

				}
                else if( IsExch2007ConnectorInstalled( computer ) )
                {
                    // The local machine reads the Install key through RegUtilx64; remote machines
                    // read it through RegistryUtil and convert the folder to UNC form.
                    string installDir = IsLocalComputer( computer )
                        ? RegUtilx64.GetValue_x64( @"SOFTWARE\WelleTec\Install", InstallTestValue, @"c:\program files\welletec" )
                        : ToComputerPath( computer, RegistryUtil.GetValue<string>( RegistryUtil.MakeRemotePath( computer, InstallKey ), InstallTestValue, @"c:\program files\welletec" ) );
                    version = new Version(FileVersionInfo.GetVersionInfo(Path.Combine(installDir, @"Exchange2007\RFExchConn.exe")).ProductVersion);

                    // This exact product version is reported with revision 0.
                    Version tempVersion = new Version("9.4.1.219");
                    if (tempVersion.Equals(version))
                    {
                        version = new Version( 9, 4, 1, 0 );
                        return version;
                    }

                    // Otherwise only the first digit of the revision is kept: revision 305 becomes
                    // 3, and revision 0 stays 0.
                    int lastVersionVal = version.Revision;
                    string tmp = lastVersionVal.ToString();
                    version = new Version(version.Major, version.Minor, version.Build, int.Parse(tmp.Substring(0,1)));
                }
                else
                if (IsInstalled(computer))
                {
                    string regKey = RegistryUtil.MakeRemotePath(computer, DefaultRegKey);
                    // Client-only installs take major, minor and build from the shared DLL's
                    // product version, and the revision from the Hotfix registry value.
                    if(ProductInfo.IsClientOnlyInstall(computer))
                    {
                        string file = Path.Combine(GetBaseFolder(computer), @"Shared Files\rfwin32.dll");
                        Version v = new Version(FileVersionInfo.GetVersionInfo(file).ProductVersion);
                        int h = RegistryUtil.GetValue<int>(regKey, "Hotfix", 0);

                        int resetValue = RegistryUtil.GetValue<int>(regKey, "FP1HotfixResetValue", 0);
                        // For 9.3.1 the hotfix is reported as 0 unless FP1HotfixResetValue is
                        // non-zero; 9.3.2 takes its revision from 93FP2Hotfix instead.
                        if (v.Major == 9 && v.Minor == 3 && v.Build == 1 && resetValue == 0)
                        {
                            h = 0;
                        }

                        version = new Version(v.Major, v.Minor, v.Build, h);
                        if (version.Major == 9 && version.Minor == 3 && version.Build == 2)
                        {
                            version = new Version(version.Major, version.Minor, version.Build, RegistryUtil.GetValue<int>(regKey, "93FP2Hotfix", 0));
                        }
                    }
                    else
                    {
                        // Other installs build the version from the registry values Version,
                        // MinorVersion, Service Pack and Hotfix, each defaulting to 0.
                        int major = RegistryUtil.GetValue<int>(regKey, "Version", 0);
                        int minor = RegistryUtil.GetValue<int>(regKey, "MinorVersion", 0);
                        // Minor values above 40 are divided by 16 using integer division: 49
                        // becomes 3 and 50 also becomes 3. Values of 40 or less are kept.
                        if(minor > 40)
                        {
                            minor = minor/16;
                        }
                        int build = RegistryUtil.GetValue<int>(regKey, "Service Pack", 0);
                        int rev = RegistryUtil.GetValue<int>(regKey, "Hotfix", 0);
                        int resetValue = RegistryUtil.GetValue<int>(regKey, "FP1HotfixResetValue", 0);
                        // The same 9.3.1 and 9.3.2 revision rules apply as in the client-only
                        // branch.
                        if (major == 9 && minor == 3 && build == 1 && resetValue == 0)
                        {
                            rev = 0;
                        }
                        version = new Version( major, minor, build, rev);
                        if (version.Major == 9 && version.Minor == 3 && version.Build == 2)
                        {
                            version = new Version(version.Major, version.Minor, version.Build, RegistryUtil.GetValue<int>(regKey, "93FP2Hotfix", 0));
                        }
                    }
                    
				}
			}
			catch( Exception e )
			{
				// Errors are traced rather than rethrown, so callers must expect a null result.
				GeneralTrace.Info( String.Format( "ProductInfo.GetInstalledVersion: Unable to obtain WelleTec version: {0}", e.Message ) );
			}

			return version;
		}

		public static string GetVersionNice( Version ver )
		{
			return GetVersionFormatted( ver, false );
		}

		public static string GetVersionPacked( Version ver )
		{
			return GetVersionFormatted( ver, true );
		}

		public static string GetVersionFormatted( Version ver, bool packed )
		{
			StringBuilder sb = new StringBuilder();

			sb.Append( ver.Major );
			if( !packed )
				sb.Append( "." );
			sb.Append( ver.Minor.ToString("x") ); // Should print WelleTec dotted version, i.e. 9.20 --> 9.20
			if( ver.Build > 0 )
			{
				if( !packed )
					sb.Append( " " );
				sb.Append( "FP" );
				sb.Append( ver.Build );
			}

			if( ver.Revision > 0 )
			{
				if( !packed )
					sb.Append( " " );
				sb.Append( "Hotfix" );
				sb.Append( ver.Revision );
			}

			return sb.ToString();
		}

		public static String ValidSerialChars
		{
			get
			{
				return "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			}
		}

		/// <summary>
		/// A valid serial has at least 8 characters, each an ASCII letter or digit from
		/// ValidSerialChars. Null, ABC123 (too short) and ABCD-1234 (hyphen) all fail.
		/// </summary>
		public static Boolean IsValidSerial( String serial )
		{
			bool ok = false;

			if( serial != null && serial.Length >= 8 )
			{
				foreach( Char ch in serial )
				{
					if( ProductInfo.ValidSerialChars.IndexOf( ch ) == -1 )
					{
						return false;
					}
				}

				ok = true;
			}

			return ok;
		}

		/// <summary>
		/// Null, empty, localhost and the machine's own name all count as local, compared without
		/// regard to case.
		/// </summary>
		private static bool IsLocalComputer( string strComputer )
		{
			return string.IsNullOrEmpty( strComputer ) ||
				string.Compare( strComputer, "localhost", true ) == 0 ||
				string.Compare( strComputer, Environment.MachineName, true ) == 0;
		}

		/// <summary>
		/// Local paths are returned unchanged. On another machine a drive path becomes a share
		/// path, e.g. D:\App on SRV gives \\SRV\D$\App.
		/// </summary>
		private static string ToComputerPath( string strComputer, string strPath )
		{
			if( IsLocalComputer( strComputer ) )
			{
				return strPath;
			}

			string strRoot = Path.GetPathRoot( strPath );
			if( strRoot.Length > 1 && strRoot[1] == ':' )
			{
				strPath = @"\\" + strComputer + @"\" + strRoot[0] + @"$" + strPath.Substring( 2 );
			}
			return strPath;
		}

		/// <summary>
		/// Looks for RFaxGate\RFaxGate.exe under the InstallFolder setting, or under the default
		/// folder if the value is missing. Any exception is traced and reported as false.
		/// </summary>
		public static Boolean IsExchConnectorInstalled( string strComputer )
		{
            bool bInstalled = false;
            string strRegName = RegistryUtil.MakeRemotePath(strComputer, ProductInfo.InstallSettingsKey);
			try
			{
                string installDir = RegistryUtil.GetValue<string>( strRegName, "InstallFolder", @"c:\program files\welletec" );
                bInstalled = File.Exists( Path.Combine( ToComputerPath( strComputer, installDir ), @"RFaxGate\RFaxGate.exe" ) );
            }
            catch (Exception e)
            {
                GeneralTrace.Info(String.Format("ProductInfo.IsExchConnectorInstalled: Could not access registry key {0}.  Details: {1}", strRegName, e.Message));
            }
            return bInstalled;
		}

        /// <summary>
        /// Looks for Exchange2007\RFExchConn.exe under the InstallDir value of the Install key,
        /// with the same default folder and the same error handling.
        /// </summary>
        public static Boolean IsExch2007ConnectorInstalled( string strComputer )
        {
            bool bInstalled = false;
            string strRegName = RegistryUtil.MakeRemotePath(strComputer, ProductInfo.InstallKey);

            try
            {
                string installDir = IsLocalComputer( strComputer )
                    ? RegUtilx64.GetValue_x64( @"SOFTWARE\WelleTec\Install", InstallTestValue, @"c:\program files\welletec" )
                    : ToComputerPath( strComputer, RegistryUtil.GetValue<string>( strRegName, InstallTestValue, @"c:\program files\welletec" ) );
                bInstalled = File.Exists( Path.Combine( installDir, @"Exchange2007\RFExchConn.exe" ) );
            }
            catch( Exception e )
            {
                GeneralTrace.Info( String.Format( "ProductInfo.IsExch2007ConnectorInstalled: Could not access registry key {0}.  Details: {1}", strRegName, e.Message ) );
            }
            return bInstalled;
        }
        
        /// <summary>
        /// An install is recognised by the InstallFolder value under the Settings key, and failing
        /// that by the newer connector's executable. Registry errors are traced and give false.
        /// </summary>
        public static bool IsInstalled( string strComputer )
		{
			bool bInstalled = false;
            string strRegName = RegistryUtil.MakeRemotePath(strComputer, ProductInfo.InstallSettingsKey);
            try
            {
                bInstalled = RegistryUtil.Exists(strRegName, "InstallFolder");
                if (bInstalled == false)
                {
                    bInstalled = IsExch2007ConnectorInstalled(strComputer);
                }
            }
            catch( Exception e )
            {
				GeneralTrace.Info( String.Format( "ProductInfo.IsInstalled: Could not access registry key {0}.  Details: {1}", strRegName, e.Message ) );
			}

			return bInstalled;
		}

		/// <summary>
		/// Returns whether the current WelleTec installation is of the Client-Only variant.
		/// </summary>
		/// <param name="strComputer">Machine name, or <c>null</c> for the local computer.</param>
		/// <returns><c>true</c> when a WelleTec install is present, and the installed variant is Client-Only</returns>
		public static bool IsClientOnlyInstall( string strComputer )
		{
			bool clientOnly = false;

			if( ProductInfo.IsInstalled( strComputer ) )
			{
				string regKey = MakeRegKeyPath( strComputer, DefaultRegKey );
				// Client-only means installed while the base key has neither a Version nor an
				// RFExchConn value. An install with RFExchConn but no Version is therefore neither
				// client-only nor a server install.
				clientOnly =
					!RegistryUtil.Exists( regKey, "Version" ) &&
					!RegistryUtil.Exists( regKey, "RFExchConn" );
			}

			return clientOnly;
		}

		/// <summary>
		/// Returns whether the current WelleTec installation is a real server type of the installation, not client-only.
		/// </summary>
		/// <param name="computer">Machine name, or <c>null</c> for the local computer.</param>
		/// <returns><c>true</c> when a WelleTec install is present, and the installed variant is server type</returns>
		public static bool IsServerInstall( string computer )
		{
			bool serverInstall = false;

			if( ProductInfo.IsInstalled( computer ) )
			{
				string regKey = MakeRegKeyPath( computer, DefaultRegKey );

				// A server install is recognised only by the presence of the Version value.
				serverInstall = RegistryUtil.Exists( regKey, "Version" );
			}

			return serverInstall;
		}

		/// <summary>
		/// Builds a flag set from several sources: services present on the target computer, MSI
		/// features, connector files and a voice file. Returns None when IsInstalled is false.
		/// </summary>
		public static WelleTecComponents QueryInstalledComponents( string computer )
		{
			WelleTecComponents components = WelleTecComponents.None;

			if( ProductInfo.IsInstalled( computer ) )
			{
				WelleTecServiceInfos serviceInfos = new WelleTecServiceInfos( computer );

				if( serviceInfos.WelleTecServer.Exists() )
				{
					components |= WelleTecComponents.Server;
				}

				if( serviceInfos.WelleTecEDCManager.Exists() )
				{
					components |= WelleTecComponents.EDC;
				}

				if( serviceInfos.WelleTecDocTransport.Exists() )
				{
					components |= WelleTecComponents.DocTransport;
				}

				// The database service also sets the Server bit, so Server is reported when either
				// service exists.
				if( serviceInfos.WelleTecFaxDb.Exists() )
				{
					components |= WelleTecComponents.Server;
				}

				// Any one of the fifteen work server instances is enough to set WorkServer.
				if( serviceInfos.WelleTecWorkServer1.Exists() ||
					serviceInfos.WelleTecWorkServer2.Exists() ||
					serviceInfos.WelleTecWorkServer3.Exists() ||
					serviceInfos.WelleTecWorkServer4.Exists() ||
					serviceInfos.WelleTecWorkServer5.Exists() ||
					serviceInfos.WelleTecWorkServer6.Exists() ||
					serviceInfos.WelleTecWorkServer7.Exists() ||
					serviceInfos.WelleTecWorkServer8.Exists() ||
					serviceInfos.WelleTecWorkServer9.Exists() ||
					serviceInfos.WelleTecWorkServerA.Exists() ||
					serviceInfos.WelleTecWorkServerB.Exists() ||
					serviceInfos.WelleTecWorkServerC.Exists() ||
					serviceInfos.WelleTecWorkServerD.Exists() ||
					serviceInfos.WelleTecWorkServerE.Exists() ||
					serviceInfos.WelleTecWorkServerF.Exists() )
				{
					components |= WelleTecComponents.WorkServer;
				}

				// Minimal relativity, so for a remote computer this is a UNC path, used below for
				// the connector file check.
				string LocalInstallDir = GetBaseFolder(computer);

				// GetInstalledFeaturesFromMSI takes no computer name and reports features of the
				// calling machine. Each feature whose name equals a WelleTecMSIFeatures member
				// name sets the matching bit.
				Dictionary<string, MsiFeatureState> tempdict = GetInstalledFeaturesFromMSI();
				foreach(KeyValuePair<string,MsiFeatureState> val in tempdict)
				{
					//Client EFM ?
					if (val.Key == WelleTecMSIFeatures.EFM.ToString())
					{
						components |= WelleTecComponents.Client_EFM;
					}

					//FaxUtility ?
					if (val.Key == WelleTecMSIFeatures.FaxUtil.ToString())
					{
						components |= WelleTecComponents.Client_FUW;
					}

					//Print Driver ?
					if( val.Key == WelleTecMSIFeatures.Print_Driver.ToString())
					{
						components |= WelleTecComponents.Client_PRN;
					}
					//Outlook Bridge ?
					if (val.Key == WelleTecMSIFeatures.Outlook.ToString())
					{
						components |= WelleTecComponents.Client_OUT;
					}

					//MAPI Printer ?
					if (val.Key == WelleTecMSIFeatures.MAPIPrinter.ToString())
					{
						components |= WelleTecComponents.Client_MAP;
					}

					//VIM PRinter ?
					if (val.Key == WelleTecMSIFeatures.VIMPrinter.ToString())
					{
						components |= WelleTecComponents.Client_VIM;
					}

					// Auto-Reply Client ?
					if (val.Key == WelleTecMSIFeatures.AutoReply.ToString())
					{
						components |= WelleTecComponents.Client_ARC;
					}

					// Web-EFM ?
					if (val.Key == WelleTecMSIFeatures.WebEFM.ToString())
					{
						components |= WelleTecComponents.WebApps_WebEFM;
					}

					// Reliant Web Access ?
					if (val.Key == WelleTecMSIFeatures.RWA.ToString())
					{
						components |= WelleTecComponents.WebApps_WebClient;
					}

					// SecureDocs IIS ?
					if (val.Key == WelleTecMSIFeatures.SecureDocsIIS.ToString())
					{
						components |= WelleTecComponents.WebApps_SecureDocsIIS;
					}

					// SOAP Server ?
					if (val.Key == WelleTecMSIFeatures.SOAPServer.ToString())
					{
						components |= WelleTecComponents.WebApps_SOAPServer;
					}

					// Java XML ?
					if (val.Key == WelleTecMSIFeatures.JavaXML.ToString())
					{
						components |= WelleTecComponents.WebApps_JAVAXML;
					}
					//Admin Utilities ?
					if(val.Key == WelleTecMSIFeatures.Admin_Utilities.ToString())
					{
						components |= WelleTecComponents.Admin_Utilities;
					}


				}

				// Exchange Connector ?
				if( File.Exists( Path.Combine( LocalInstallDir, @"RFaxGate\RFaxGate.exe" ) ) )
				{
					components |= WelleTecComponents.ExchangeConnector;
				}

                // Exchange2007 Connector ?
                if( ProductInfo.IsExch2007ConnectorInstalled( computer ) )
                {
                    components |= WelleTecComponents.Exchange2007Connector;
                }

				if( serviceInfos.CantataBostonHost.Exists() )
				{
					components |= WelleTecComponents.CantataBostonHost;
				}

				{
					// Hardware is inferred from a voice file under the RFBoard folder, which falls
					// back to <base>\RFBOARD when no RFBOARD registry value is set.
					String strTestPath = Path.Combine( ProductInfo.GetLogicalFolder( computer, LogicalFolder.RFBoard ), @"Voices\010.vox" );
					if( File.Exists( strTestPath ) )
					{
						components |= WelleTecComponents.Hardware;
					}
				}
			}

			return components;
		}

		/// <summary>
		/// Queries the MSI database for CVG features and returns what is installed in local state
		/// </summary>

		public static Dictionary<string, MsiFeatureState> GetInstalledFeaturesFromMSI()
		{
			// Checks two fixed product codes. For each one in InstalledForCurrentUser state, its
			// features are enumerated and only those in Local state are kept, keyed by feature
			// name.
			Dictionary<string, MsiFeatureState> dict = new Dictionary<string, MsiFeatureState>();

			try
			{
				using( MsiHelper msi = MsiHelper.Instance )
				{
					string[] productCodes = new string[]
					{
						"{10EC28ED-CF34-4484-BE46-20D4E5631FE0}",
						"{E60146B0-C083-47BE-BD6B-EFA57AC8D9B1}"
					};

					foreach( string productCode in productCodes )
					{
						MsiProductState temp = msi.QueryProductState( productCode );

						if( temp == MsiProductState.InstalledForCurrentUser )
						{
							string[] temparr = msi.EnumFeatures( DefaultProductName, productCode );
							foreach( string str in temparr )
							{
								MsiFeatureState state = msi.QueryFeatureState( productCode, str );

								// ignore all except local
								if( state == MsiFeatureState.Local )
								{
									dict.Add( str, state );
								}
							}
						}
					}
				}
			}
			catch( Exception )
			{
				// Any failure discards everything gathered so far, and an empty dictionary is
				// returned instead of an exception.
				dict.Clear();
			}
			return dict;
		}

		#region Service Account Encryption & Decryption

		/// <summary>
		/// Turns one uppercase hex digit into its value, so '7' gives 7 and 'C' gives 12, matching
		/// the uppercase X4 digits EncryptServiceAccountPassword writes.
		/// </summary>
		private static UInt16 FCPHelp1( Char c )
		{
			if( c <= '9' )
			{
				return (UInt16)(c - '0');
			}
			else
			{
				return (UInt16)((c - 'A') + 10);
			}
		}

		/// <summary>
		/// The input holds 4 hex digits per 16-bit word. A 92-digit input is read in the older
		/// form: 22 character words, then a length word. Any other non-empty input is read in the
		/// current form: 126 character words, then a length word at digits 504 to 507. Empty input
		/// is returned as is.
		/// </summary>
		public static String DecryptServiceAccountPassword( String strEncPassword )
		{
			StringBuilder pcrypt = new StringBuilder( ENCRYPT_PASSWORD_LIMIT + 1 );
			StringBuilder ppwd = new StringBuilder( NT_PASSWORD_SIZE_LIMIT + 1 );

			if( strEncPassword.Length == 0 )
			{
				return strEncPassword;
			}

			String strPwd;

			Int32 x;
			Int32 r;
			if( strEncPassword.Length == OLD_ENCRYPT_PASSWORD_LIMIT )
			{
				// decrypt old style password
				pcrypt.Append( strEncPassword );
				for( x = r = 0; x < 22; x++ )
				{
					UInt16 us = (UInt16)(FCPHelp1( pcrypt[r++] ) << 12);
					us |= (UInt16)(FCPHelp1( pcrypt[r++] ) << 8);
					us |= (UInt16)(FCPHelp1( pcrypt[r++] ) << 4);
					us |= FCPHelp1( pcrypt[r++] );

					// The 0xFCCF mask undoes the encryption XOR, & 0xFF drops the salt byte, and
					// the nibble swap restores the character. Example: AFDB gives 0x5314, low byte
					// 0x14, swapped to 0x41, which is 'A'.
					us = (UInt16)((us ^ (15 << 12 | 12 << 8 | 12 << 4 | 15)) & 0xFF);
					ppwd.Append( (Char)((us >> 4) | (us & 0x0F) << 4) );
				}

				// The word after the 22 character words holds the length, unmasked with 0x6900.
				UInt16 usL = (UInt16)(FCPHelp1( pcrypt[(22 * 4)] ) << 12);
				usL |= (UInt16)(FCPHelp1( pcrypt[(22 * 4) + 1] ) << 8);
				usL |= (UInt16)(FCPHelp1( pcrypt[(22 * 4) + 2] ) << 4);
				usL |= FCPHelp1( pcrypt[(22 * 4) + 3] );

				usL = (UInt16)(usL ^ (6 << 12 | 9 << 8 | 0 << 4 | 0));
				// A length below the decoded count truncates the text to the password; otherwise
				// the input is returned unchanged.
				if( usL < ppwd.Length )
				{
					ppwd.Length = usL;
					strPwd = ppwd.ToString();
				}
				else
				{
					strPwd = strEncPassword;
				}
			}
			else
			{
				// decrypt new style password
				pcrypt.Append( strEncPassword );
				// Uses the same per-word decoding over 126 words.
				for( x = r = 0; x < (NT_PASSWORD_SIZE_LIMIT - 1); x++ )
				{
					UInt16 us = (UInt16)(FCPHelp1( pcrypt[r++] ) << 12);
					us |= (UInt16)(FCPHelp1( pcrypt[r++] ) << 8);
					us |= (UInt16)(FCPHelp1( pcrypt[r++] ) << 4);
					us |= FCPHelp1( pcrypt[r++] );

					us = (UInt16)((us ^ (15 << 12 | 12 << 8 | 12 << 4 | 15)) & 0xFF);
					ppwd.Append( (Char)((us >> 4) | (us & 0x0F) << 4) );
				}

				UInt16 usL = (UInt16)(FCPHelp1( pcrypt[(((NT_PASSWORD_SIZE_LIMIT - 1) * 4))] ) << 12);
				usL |= (UInt16)(FCPHelp1( pcrypt[(((NT_PASSWORD_SIZE_LIMIT - 1) * 4)) + 1] ) << 8);
				usL |= (UInt16)(FCPHelp1( pcrypt[(((NT_PASSWORD_SIZE_LIMIT - 1) * 4)) + 2] ) << 4);
				usL |= FCPHelp1( pcrypt[(((NT_PASSWORD_SIZE_LIMIT - 1) * 4)) + 3] );

				// The 0xD100 mask equals the salt EncryptServiceAccountPassword reaches at slot
				// 126: 0x5300 plus 126 steps of 0x100.
				usL = (UInt16)(usL ^ (13 << 12 | 1 << 8 | 0 << 4 | 0));
				// If the length is not below 126, the decoded text is dropped and the input is
				// returned as is.
				if( usL < ppwd.Length )
				{
					ppwd.Length = usL;
					strPwd = ppwd.ToString();
				}
				else
				{
					strPwd = strEncPassword;
				}
			}

			return strPwd;
		}

		/// <summary>
		/// Produces 508 uppercase hex digits: 127 words of four digits each.
		/// </summary>
		public static String EncryptServiceAccountPassword( String strPassword )
		{
			StringBuilder pcrypt = new StringBuilder( ENCRYPT_PASSWORD_LIMIT + 1 );
			int i;
			// The salt starts at 0x5300 and rises by 0x100 per slot, so its high byte changes with
			// position; only the low byte carries the character.
			UInt16 salt = (UInt16)(5 << 12 | 3 << 8 | 0 << 4 | 0);

			UInt16[] pwd = new UInt16[NT_PASSWORD_SIZE_LIMIT];

			DateTime now = DateTime.Now;
			// Unused slots are filled from the low 16 bits of the tick count, so encrypting the
			// same password at different times can give different padding.
			Int32 seed = (Int32)now.Ticks;

			for( UInt16 w = 0; w < pwd.Length; w++ )
			{
				pwd[w] = (UInt16)seed;
			}

			// The last word carries the password length. The padding loop below XORs it with the
			// salt, and DecryptServiceAccountPassword removes that salt again.
			pwd[NT_PASSWORD_SIZE_LIMIT - 1] = (UInt16)strPassword.Length;

			UInt16 j = 0;
			for( i = 0; i < strPassword.Length; i++ )
			{
				// The low byte is the character with its nibbles swapped and the high byte is the
				// salt; only the low 8 bits of each character are kept. 'A' in slot 0 gives
				// 0x5314, and XOR with 0xFCCF gives AFDB.
				UInt16 dwCurrSpot = (UInt16)(salt | (strPassword[i] & 0x0F) << 4 | (byte)(strPassword[i]) >> 4);
				salt += 256;

				pwd[j++] = (UInt16)(dwCurrSpot ^ (15 << 12 | 12 << 8 | 12 << 4 | 15));
			}

			// Remaining slots, up to and including the length word at slot 126, are XORed with the
			// running salt; the length word receives 0xD100.
			for( ; j < pwd.Length; j++ )
			{
				pwd[j] = (UInt16)(pwd[j] ^ salt);
				salt += 256;
			}

			for( j = 0; j < pwd.Length; j++ )
			{
				pcrypt.AppendFormat( "{0:X4}", pwd[j] );
			}

			return pcrypt.ToString();
		}

		#endregion

		#region Service Account Access

		/// <summary>
		/// Retrieves registry value names used to get credentials for the given WelleTec service
		/// </summary>
		/// <param name="computer">Name of machine to query</param>
		/// <param name="service">The service identifier</param>
		/// <param name="key">The registry key that contains the credentials, or null if not supported</param>
		/// <param name="userValueName">The value name of the username under the container key</param>
		/// <param name="passwordValueName">The value name of the password under the container key, or null if username resolutions should be top-level in that container</param>
		internal static void GetServiceCredentialsValueNames( String computer, Service service, out String key, out String userValueName, out String passwordValueName )
		{
			if( (int) service >= (int) Service.NumModules )
			{
				throw new ArgumentOutOfRangeException( "service", service, String.Format( "The service parameter value \"{0}\" is out of the range supported", service ) );
			}

			// ServiceAccountPrefix is a registry path whose last segment is the value-name prefix.
			// A null prefix means the service has no stored credentials.
			String serviceAccountValue = WelleTecServiceInfos.Descriptors[service].ServiceAccountPrefix;
			if( serviceAccountValue == null )
			{
				throw new NotSupportedException( String.Format( "The service \"{0}\" is not supported for credentials storage", service ) );
			}

			key = Path.GetDirectoryName( serviceAccountValue );
			String serviceAccountPrefix = Path.GetFileName( serviceAccountValue );

			// A prefix containing $(ServiceKey) names a single value in the service's own key for
			// instance 0: $(ServiceKey)\Logon reads value Logon there and leaves passwordValueName
			// null.
			if( serviceAccountValue.Contains( "$(ServiceKey)" ) )
			{
				// It's a top-level value.
				key = key.Replace( "$(ServiceKey)", ProductInfo.GetServiceRegKey( computer, service, 0 ) );

				userValueName = serviceAccountPrefix;
				passwordValueName = null;
			}
			else
			{
				// The account info is in a dedicated subkey.
				key = RegistryUtil.MakeRemotePath( computer, key );
				// Otherwise the key is qualified for the computer and two values are used; for
				// prefix Svc these are Svc Account and Svc Password.
				userValueName = serviceAccountPrefix + " Account";
				passwordValueName = serviceAccountPrefix + " Password";
			}
		}

		/// <summary>
		/// Reads the credentials in the layout GetServiceCredentialsValueNames reports. In the
		/// subkey layout the password is stored encrypted and is decrypted here.
		/// </summary>
		public static ServiceCredentials GetServiceCredentials( String strComputer, Service service )
		{
			ServiceCredentials creds = new ServiceCredentials();

			String key;
			String userValueName;
			String passwordValueName;
			GetServiceCredentialsValueNames( strComputer, service, out key, out userValueName, out passwordValueName );

			if( passwordValueName == null )
			{
				// Top-level credentials; all in one value
                creds.Load(key, userValueName, false);
			}
			else
			{
				// Dedicated subkey; username and password values
				creds.UsernameResolved = WelleTec.Tools.Registry.RegistryUtil.GetValue(key, userValueName, string.Empty);
				creds.Password = RegistryUtil.GetValue<string>( key, passwordValueName, String.Empty );
				// The raw registry text is replaced by its decrypted form, and an empty value
				// stays empty.
				creds.Password = ProductInfo.DecryptServiceAccountPassword( creds.Password );
			}

			// Adjust any settings that need it
			if( creds.Auth == ServiceAccount.User && creds.Username.Length == 0 )
			{
				// A User account with an empty user name is reported as LocalSystem.
				creds.Auth = ServiceAccount.LocalSystem;
			}

			return creds;
		}

		/// <summary>
		/// Mirrors GetServiceCredentials: creds.Save writes the single-value layout, and the subkey
		/// layout gets the user name and PasswordResolved encrypted with
		/// EncryptServiceAccountPassword.
		/// </summary>
		public static void SetServiceCredentials( String strComputer, Service service, ServiceCredentials creds )
		{
			String key;
			String userValueName;
			String passwordValueName;
			GetServiceCredentialsValueNames( strComputer, service, out key, out userValueName, out passwordValueName );

			if( passwordValueName == null )
			{
				// Top-level credentials; all in one value
                creds.Save(key, userValueName, false, false);
			}
			else
			{
				// Dedicated subkey; username and password values
				String pwd = ProductInfo.EncryptServiceAccountPassword( creds.PasswordResolved );

				RegistryUtil.SetValue( key, userValueName, creds.UsernameResolved );
				RegistryUtil.SetValue( key, passwordValueName, pwd );
			}

		}

		/// <summary>
		/// Gets the globally unique identifier of the WelleTec Server.
		/// </summary>
		/// <param name="computer">
		/// The name of the machine on which the WelleTec Server is installed; null for localhost.
		/// </param>
		/// <returns>The Server's GUID.</returns>
		public static Guid GetServerGuid( string computer )
		{
			string guidString =
				RegistryUtil.GetValue( GetBaseRegKey( computer ) + @"\FaxServer", "ServerGUID", string.Empty );

			// A missing value raises ArgumentException naming the computer. A malformed GUID
			// string does the same, replacing the parse exception.
			if( guidString == string.Empty )
			{
				throw new ArgumentException(
					string.Format( "The computer '{0}' does not appear to be a valid WelleTec server, or permissions are preventing access to its registry.", computer ) );
			}

			try
			{
				return new Guid( guidString );
			}
			catch( Exception )
			{
				throw new ArgumentException(
					string.Format( "The computer '{0}' is configured with an invalid WelleTec Server GUID.", computer ) );
			}
		}

		public static string GetClusterGuid( string computer )
		{

			string strClusterGuid =
				RegistryUtil.GetValue( GetBaseRegKey( computer ) + @"\Cluster", "ClusterGUID", string.Empty );
			// A missing or null value comes back as an empty string, never null.
			if( String.IsNullOrEmpty(strClusterGuid))
			{
				strClusterGuid = string.Empty;
			}

			return strClusterGuid;
		}
		#endregion

		#region Nested Types

		public enum FolderRelativity
		{
			/// <summary>
			/// The returned value is evaluated relative to the local computer.
			/// </summary>
			Local,	// Resolves to local path
			/// <summary>
			/// The returned value is relative to the target computer of the query.
			/// </summary>
			Remote,	// Resolves to remote path
			/// <summary>
			/// The returned value is relative to the target computer unless it's the computer where the call was made.
			/// </summary>
			Minimal	// Resolves to remote path, unless query targets local computer
		}

		/// <summary>
		/// GetLogicalFolder indexes its table by these values, so their order must match it.
		/// NumFolders (15) is the count and is rejected as an argument.
		/// </summary>
		public enum LogicalFolder
		{
			Root,
			Image,
			Sig,
			Papers,
			FCS,
			Bin,
			Outgoing,
			BFT,
			RFBoard,
			CmdData,

			Shared,
			ProdInl,
			Database,
			DocTransport,
			RFaxGate,

			NumFolders
		}

		public enum ProductID
		{
			WelleTec,
			EDC,
			Workflow,
			None
		}

		/// <summary>
		/// Use to access registry paths below the product base.
		/// </summary>
		public enum Service
		{
			/// <summary>
			/// Values index WelleTecServiceInfos.Descriptors, and NumModules bounds the checks in
			/// GetServiceRegKey and GetServiceCredentialsValueNames.
			/// </summary>
			None,
			Server,
			Database,
			Board,
			DocTransport,
			RPC,
			Paging,
			Work,
			Gateway,
			Remoting,
			Sync,
			IsoConv,
			AutoReply,
			Production,
			Install,
			Alerting,
			SAPConnector,
			ExchangeConnector,
			Mimesend,
			Queue,
			PPGAdmin,
			PPG,
			Archive,
			DocFlow,
			EDCMGR,
			EDCChildMon,
			EDCConvert,
			EDCFileCopy,
			EDCGenImage,
			EDCGenText,
			EDCLookUp,
			EDCParentMon,
			EDCSend,
			EDCSendStatus,
			EDCGenPCL,
			EDCPrint,
			EDCSMTPSender,
			BostService,
			WFActiveDirectory,
			WFEventHandler,
			WFSWS,
			CapaSync,
            Exchange2007Connector,
            // Must be last
            NumModules
		}

		/// <summary>
		/// QueryInstalledComponents ORs these bits together.
		/// </summary>
		[FlagsAttribute]
		public enum WelleTecComponents
		{
			None = 0x00000000,
			Server = 0x00000001,
			WorkServer = 0x00000002,
			DocTransport = 0x00000004,

			WebApps_WebEFM = 0x00000008,
			WebApps_WebClient = 0x00000010,
			WebApps_SOAPServer = 0x00000020,
			WebApps_SecureDocsIIS = 0x00000040,
			WebApps_JAVAXML = 0x00000080,
			/// <summary>
			/// WebApps_Any is the OR of the five WebApps bits 0x08 to 0x80, and Client_Any (0x7F00)
			/// likewise covers the seven Client bits.
			/// </summary>
			WebApps_Any = 0x000000F8,

			Client_EFM = 0x00000100,
			Client_FUW = 0x00000200,
			Client_PRN = 0x00000400,
			Client_OUT = 0x00000800,
			Client_MAP = 0x00001000,
			Client_VIM = 0x00002000,
			Client_ARC = 0x00004000,
			Client_Any = 0x00007F00,

			ExchangeConnector = 0x00008000,
			EDC = 0x00010000,
			CantataBostonHost = 0x00020000,
			Hardware = 0x00040000,
			Admin_Utilities = 0x00080000,
            Exchange2007Connector = 0x00100000,

			All = 0x0017FFFF
		}

		/// <summary>
		/// QueryInstalledComponents matches MSI feature names against member names through
		/// ToString, so renaming a member changes which feature is recognised.
		/// </summary>
		[FlagsAttribute]
		public enum WelleTecMSIFeatures : Int64
		{
			Client = 0x00000000, //debug util
			WelleTec = 0x00000001, //WelleTec
			Server_Resources = 0x00000002,//Server Resources
			Server_Res_NA = 0x00000004,//Server Resources (Not Available)
			SqlScripts = 0x00000008, //Sql Scripts
			SqlScripts_NA = 0x00000010,//Sql Scripts
			Server = 0x00000020,//Server
			Server_Bin = 0x00000040,//Server Bin Files
			SQLServer = 0x00000080,//SQLServer Database

			EFM = 0x00000100,//Client EFM
			FaxUtil = 0x00000200,//Fax Utility

			WebEFM = 0x00000400,//Web EFM
			IIS = 0x00000800,//IIS Required
			RWA = 0x00001000,//Reliant Web Access
			VIMPrinter = 0x00002000,//VIM Printer
			SecureDocsIIS = 0x00003000,//SecureDocs IIS Required
			SOAPServer = 0x00008000,//SOAP Server
			RemoteServices = 0x00010000,//Remote Services
			RemoteWorkserver = 0x00020000,//Remote Worksever
			RemoteAlerting = 0x00040000,//Remote Alerting
			Print_Driver = 0x00080000,//Windows Print Driver
			PPG = 0x00100000,//Print Processing Gateway(PPG)
			Outlook = 0x00200000,//Outlook Bridge
			JavaXML = 0x00400000,//Java XML Classes
			MAPIPrinter = 0x00800000,//MAPI Printer
			RemoteBoardserver = 0x01000000,//Remote Boardserver
			Paperport = 0x02000000,//Paperport Printer
			AutoReply = 0x04000000,//Auto-Reply Tools
			Connectors = 0x08000000,//Connectors
			Exchange2000 = 0x10000000,//WelleTec for Exchange 2000/2003
			Exch2KConnector = 0x20000000,//Fax Provider
			Exch2KMMC = 0x40000000,//Remote Admin

			Admin_Utilities = 0x80000000//WelleTec Admin Components

		}

		#endregion
	}
}
