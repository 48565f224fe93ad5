using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.ServiceProcess;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Types;
using WelleTec.Tools.Text;
using WelleTec.Tools.Credentials;
using Fax.WindowsInstaller;
using static WelleTec.Tools.Diagnostics.EzTrace;

namespace WelleTec.Tools.Configuration
{
	/// <summary>
	/// Provides general service and registry access from Install and Setup.
	/// </summary>
	public class ProductInfo
	{
		private const string DefaultCopyright = "Copyright (C) AlraVia 2013.  All rights reserved.";
		private const string DefaultProductName = "WelleTec Product Suite";
		private const string DefaultProductNameShort = "WelleTec";
		private const string DefaultRegKey = "\\HKLM\\SOFTWARE\\WelleTec";
		private const string DefaultClassesRegKey = "\\HKCR\\WelleTec";
		private const int NT_PASSWORD_SIZE_LIMIT = 127;
		private const int ENCRYPT_PASSWORD_LIMIT = 508;
		private const int OLD_ENCRYPT_PASSWORD_LIMIT = 92;
		public const string InstallKey = "\\HKLM\\SOFTWARE\\WelleTec\\Install";
		public const string InstallSettingsKey = "\\HKLM\\SOFTWARE\\WelleTec\\Install\\Settings";
		private const string InstallTestValue = "InstallDir";
		private const string DefaultInstallSubPath = "Install\\InstallDir";
		private const string DefaultProductFolder = "%ProgramFiles%\\WelleTec";

		public static readonly Guid FullProduct10Fp1UpgradeCode = new Guid("{CF0AC3EC-C9A2-45EA-BC54-1DA5AF1D2A88}");
		public static readonly Guid FullProductUpgradeCode = new Guid("{C89B9A71-A2B7-4359-94EF-292EF47C26F2}");
		public static readonly Guid ClientProductUpgradeCode = new Guid("{96FCCCFF-AC83-4806-A288-F38108CE1AE8}");
		public static readonly Guid HardwareUpgradeCode = new Guid("{30B91845-554F-409C-9E24-128E58ED779B}");
		public static readonly Guid PrintProcessorx64UpgradeCode = new Guid("{685504AE-E227-4842-A5D7-C726FFA53563}");
		public static readonly Guid AdminUtilsUpgradeCode = new Guid("{E685BB18-EAD1-4661-9533-CD1D3FC8416E}");
		public static readonly Guid ExchangeConnectorUpgradeCode = new Guid("{AC166FFA-EA27-4A98-90EA-F437FE8B08B5}");

		/// <summary>
		/// All members are static.
		/// </summary>
		private ProductInfo()
		{
		}

		/// <summary>
		/// Attempts to locate a WelleTec installation by checking the registry.  If the registry test fails then the MSI database 
		/// is queried for the Exchange connector.
		/// </summary>
		/// <param name="strComputer">The computer on which to perform the query.  Pass an empty string for local machine.</param>
		/// <returns></returns>
		public static bool IsInstalled(string strComputer)
		{
			bool fExists = false;
			string folderRegKey = RegistryUtil.MakeRemotePath(strComputer, InstallSettingsKey);

			// Check product settings first and then connector settings
			try
			{
				// The registry is checked first, and MSI is queried only when InstallFolder is
				// absent. An exception from either is logged and reported as not installed.
				fExists = RegistryUtil.Exists(folderRegKey, "InstallFolder");
				if (!fExists)
				{
					fExists = IsExch2007ConnectorInstalled(strComputer);
				}
			}
			catch (Exception e)
			{
				GeneralTrace.Info(string.Format("ProductInfo.IsInstalled: Could not access registry key {0}.  Details: {1}", folderRegKey, e.Message));
			}
			return fExists;
		}

		/// <summary>
		/// Attempts to locate the RFaxGate.exe file in the install folder.
		/// </summary>
		/// <param name="strComputer">The computer on which to perform the query.  Pass an empty string for local machine.</param>
		/// <returns>if the file is found</returns>
		public static bool IsExchConnectorInstalled(string strComputer)
		{
			bool fExists = false;
			string installKeyMachine = RegistryUtil.MakeRemotePath(strComputer, InstallSettingsKey);

			// Check product settings first 
			try
			{
				// When the value is missing, the default folder is tried instead.
				string strInstallFolder = RegistryUtil.GetValue<string>(installKeyMachine, "InstallFolder", @"c:\program files\welletec");

				fExists = File.Exists(Path.Combine(ToComputerPath(strComputer, strInstallFolder), @"RFaxGate\RFaxGate.exe"));

			}
			catch (Exception e)
			{
				GeneralTrace.Info(string.Format("ProductInfo.IsExchConnectorInstalled: Could not access registry key {0}.  Details: {1}", installKeyMachine, e.Message));
			}
			return fExists;
		}

		/// <summary>
		/// Turns a folder of the given computer into the admin share path (\\computer\C$\...) that
		/// reaches it from this machine; a folder of this machine is returned unchanged.
		/// </summary>
		private static string ToComputerPath(string strComputer, string strPath)
		{
			// An empty name, localhost, or this machine's name (case-insensitive) counts as local.
			if (string.IsNullOrEmpty(strComputer) || 0 == string.Compare(strComputer, "localhost", true) ||
				0 == string.Compare(strComputer, System.Environment.MachineName, true))
			{
				return strPath;
			}

			string strRoot = Path.GetPathRoot(strPath);
			if (strRoot.Length > 1 && strRoot[1] == ':')
			{
				// For example, C:\Program Files\WelleTec on SRV1 becomes \\SRV1\C$\Program
				// Files\WelleTec; Substring(2) keeps the leading backslash. Paths without a drive
				// letter are returned unchanged.
				strPath = "\\\\" + strComputer + "\\" + strRoot[0] + "$" + strPath.Substring(2);
			}
			return strPath;
		}

		/// <summary>
		/// Returns if the Exchange connector product is registered with MSI.
		/// </summary>
		/// <param name="strComputer">The computer on which to perform the query.</param>
		/// <returns>if a related product is found</returns>
		public static bool IsExch2007ConnectorInstalled(string strComputer)
		{
			bool fExists = false;
			using (MsiHelper msi = MsiHelper.Instance)
			{
				// Any product related to the connector upgrade code counts.
				Guid[] installs = msi.EnumRelatedProducts("WelleTec Connector for Exchange", ExchangeConnectorUpgradeCode);
				if (installs.Length > 0)
				{
					fExists = true;
				}
			}
			return fExists;
		}

		/// <summary>
		/// Reverses EncryptServiceAccountPassword. The input length picks the layout. A
		/// 92-character input is 22 four-digit words plus a length word (22*4+4 = 92). Any other
		/// length is read as 127 words (126*4+4 = 508). Empty input is returned as is.
		/// </summary>
		public static string DecryptServiceAccountPassword(string strEncPassword)
		{
			StringBuilder sbEncTemp = new StringBuilder(ENCRYPT_PASSWORD_LIMIT + 1);
			StringBuilder sbNewPass = new StringBuilder(NT_PASSWORD_SIZE_LIMIT + 1);
			string strReturn;

			if (strEncPassword.Length == 0)
			{
				return strEncPassword;
			}

			int a, iTo;
			ushort tmp;

			if (strEncPassword.Length == OLD_ENCRYPT_PASSWORD_LIMIT)
			{
				sbEncTemp.Append(strEncPassword);

				// First pass
				for (a = iTo = 0; a < 22; a++)
				{
					// Each group of four hex digits forms one ushort, most significant digit
					// first; e.g. "A3FC" gives 0xA3FC.
					tmp = (ushort)(FCPHelp1(sbEncTemp[iTo++]) << 12);
					tmp |= (ushort)(FCPHelp1(sbEncTemp[iTo++]) << 8);
					tmp |= (ushort)(FCPHelp1(sbEncTemp[iTo++]) << 4);
					tmp |= FCPHelp1(sbEncTemp[iTo++]);
					// The XOR removes the encoder's 0xFCCF mask. Masking with 0xFF then drops the
					// rolling key byte, leaving the character's low byte with its nibbles swapped.
					tmp = (ushort)((tmp ^ 0xFCCF) & 0xFF);
					// Swaps the nibbles back; e.g. 0x14 becomes 0x41 ('A').
					sbNewPass.Append((char)((tmp >> 4) | ((tmp & 0x0F) << 4)));
				}
				// The last word holds the length XOR the key the encoder reached after 22 words:
				// 0x5300 + 22*0x100 = 0x6900.
				tmp = (ushort)(FCPHelp1(sbEncTemp[88]) << 12);
				tmp |= (ushort)(FCPHelp1(sbEncTemp[89]) << 8);
				tmp |= (ushort)(FCPHelp1(sbEncTemp[90]) << 4);
				tmp |= FCPHelp1(sbEncTemp[91]);
				tmp ^= 0x6900;
				// A decoded length that is not below the number of decoded characters is treated
				// as not encoded, so the input is returned unchanged.
				if (tmp < sbNewPass.Length)
				{
					sbNewPass.Length = tmp;
					strReturn = sbNewPass.ToString();
				}
				else
				{
					strReturn = strEncPassword;
				}
			}
			else
			{
				// This layout reads up to index 507, so the input must be at least 508 characters
				// long.
				sbEncTemp.Append(strEncPassword);

				// First pass.
				for (a = iTo = 0; a < 126; a++)
				{
					tmp = (ushort)(FCPHelp1(sbEncTemp[iTo++]) << 12);
					tmp |= (ushort)(FCPHelp1(sbEncTemp[iTo++]) << 8);
					tmp |= (ushort)(FCPHelp1(sbEncTemp[iTo++]) << 4);
					tmp |= FCPHelp1(sbEncTemp[iTo++]);
					tmp = (ushort)((tmp ^ 0xFCCF) & 0xFF);
					sbNewPass.Append((char)((tmp >> 4) | ((tmp & 0x0F) << 4)));
				}
				// The same length word as above, after 126 words: 0x5300 + 126*0x100 = 0xD100.
				tmp = (ushort)(FCPHelp1(sbEncTemp[504]) << 12);
				tmp |= (ushort)(FCPHelp1(sbEncTemp[505]) << 8);
				tmp |= (ushort)(FCPHelp1(sbEncTemp[506]) << 4);
				tmp |= FCPHelp1(sbEncTemp[507]);
				tmp ^= 0xD100;
				if (tmp < sbNewPass.Length)
				{
					sbNewPass.Length = tmp;
					strReturn = sbNewPass.ToString();
				}
				else
				{
					strReturn = strEncPassword;
				}
			}

			return strReturn;
		}

		/// <summary>
		/// Produces 127 ushorts written as 508 uppercase hex digits (127*4 =
		/// ENCRYPT_PASSWORD_LIMIT). Word i holds character i for i below the length, the last word
		/// holds the length, and the rest hold masked filler. The output length therefore never
		/// depends on the password length.
		/// </summary>
		public static string EncryptServiceAccountPassword(string strPassword)
		{
			const int len = NT_PASSWORD_SIZE_LIMIT;
			StringBuilder sbPassEnc = new StringBuilder(ENCRYPT_PASSWORD_LIMIT + 1);
			ushort[] passbuf = new ushort[len];
			int i = 0;
			ushort key;
			ushort tmp;

			// The key's high byte rises by 0x100 per word, so one character encodes differently at
			// each position. DecryptServiceAccountPassword depends on this start value to unmask
			// the length word.
			key = 0x5300;

			// Init passbuf with junk
			{
				// Filler comes from the clock's ticks truncated to int, so two encryptions of one
				// password differ. Every slot starts with the same value.
				int timeseed = (int)DateTime.Now.Ticks;
				for (tmp = 0; tmp < passbuf.Length; tmp++)
				{
					passbuf[tmp] = (ushort)timeseed;
				}
			}

			// Store the password length into the last word.
			passbuf[len - 1] = (ushort)strPassword.Length;

			// Encode the password
			{
				tmp = 0;
				for (; i < strPassword.Length; i++)
				{
					char c = strPassword[i];
					// Only the low byte of each character is kept, with its nibbles swapped; e.g.
					// 'A' (0x41) gives 0x14, under the key byte.
					ushort t = (ushort)(key | ((c & 0x0F) << 4) | (((byte)c) >> 4));
					key += 0x100;
					passbuf[tmp++] = (ushort)(t ^ 0xFCCF);
				}

				// Fill out with junk
				for (; tmp < passbuf.Length; tmp++)
				{
					passbuf[tmp] ^= key;
					key += 0x100;
				}
			}

			// Convert to hex string
			{
				for (tmp = 0; tmp < passbuf.Length; tmp++)
				{
					// X4 pads every word to four uppercase digits, which the decoder's fixed
					// four-character stride requires.
					sbPassEnc.AppendFormat("{0:X4}", passbuf[tmp]);
				}
			}

			return sbPassEnc.ToString();
		}
		/// <summary>
		/// Finds where a service's credentials live from its descriptor's ServiceAccountPrefix,
		/// split at the last backslash; e.g. "Foo\Bar" gives key "Foo" and name "Bar". A prefix
		/// without a backslash gives an empty key and the whole prefix as name.
		/// </summary>
		internal static void GetServiceCredentialsValueNames(string computer, Service service,
		  out string key, out string userValueName, out string passwordValueName)
		{
			// Checked before indexing Descriptors, which covers Service values below NumModules.
			if (service >= Service.NumModules)
			{
				throw new ArgumentOutOfRangeException("service", service,
				  string.Format("The service parameter value \"{0}\" is out of the range supported", service));
			}

			string prefix = WelleTecServiceInfos.Descriptors[service].ServiceAccountPrefix;
			if (prefix == null)
			{
				throw new NotSupportedException(string.Format("The service \"{0}\" is not supported for credentials storage", service));
			}

			// Registry paths use backslashes on every platform, so the prefix is split at the last
			// one rather than with Path, whose separator is '/' on Unix.
			int lastSlash = prefix.LastIndexOf('\\');
			key = lastSlash < 0 ? string.Empty : prefix.Substring(0, lastSlash);
			string valueName = prefix.Substring(lastSlash + 1);
			// GetServiceRegKey already applies the computer, so MakeRemotePath is not called again
			// here. A null password name tells callers that ServiceCredentials stores both parts
			// in one value.
			if (prefix.Contains("$(ServiceKey)"))
			{
				key = key.Replace("$(ServiceKey)", GetServiceRegKey(computer, service));
				userValueName = valueName;
				passwordValueName = null;
			}
			else
			{
				// Otherwise account and password are two values, "<name> Account" and "<name>
				// Password". The password is kept in the hex form from
				// EncryptServiceAccountPassword.
				key = RegistryUtil.MakeRemotePath(computer, key);
				userValueName = valueName + " Account";
				passwordValueName = valueName + " Password";
			}
		}

		public static ServiceCredentials GetServiceCredentials(string strComputer, Service service)
		{
			ServiceCredentials sc = new ServiceCredentials();

			string key;
			string valAccount;
			string valPassword;
			GetServiceCredentialsValueNames(strComputer, service, out key, out valAccount,
			  out valPassword);

			if (valPassword == null)
			{
				sc.Load(key, valAccount, false);
			}
			else
			{
				sc.UsernameResolved = RegistryUtil.GetValue<string>(key, valAccount, string.Empty);
				sc.Password = RegistryUtil.GetValue<string>(key, valPassword, string.Empty);
				sc.Password = DecryptServiceAccountPassword(sc.Password);
			}

			// A User account with no stored name is reported as LocalSystem.
			if (sc.Auth == ServiceAccount.User && sc.Username.Length == 0)
			{
				sc.Auth = ServiceAccount.LocalSystem;
			}

			return sc;
		}

		public static void SetServiceCredentials(string strComputer, Service service, ServiceCredentials creds)
		{
			string key;
			string valAccount;
			string valPassword;
			GetServiceCredentialsValueNames(strComputer, service, out key, out valAccount,
			  out valPassword);

			if (valPassword == null)
			{
				creds.Save(key, valAccount, false, false);
			}
			else
			{
				// Mirrors GetServiceCredentials: a plain account name and an encrypted password in
				// separate values.
				string encPassword = EncryptServiceAccountPassword(creds.PasswordResolved);
				RegistryUtil.SetValue(key, valAccount, creds.UsernameResolved);
				RegistryUtil.SetValue(key, valPassword, encPassword);
			}
		}

		/// <summary>
		/// Returns the unique identifier for the this server
		/// </summary>
		/// <param name="strComputer"></param>
		/// <returns></returns>
		public static Guid GetServerGuid(string computer)
		{
			// A missing value and an unparsable one both raise ArgumentException, so callers
			// handle a single exception type.
			string strServerGuid = RegistryUtil.GetValue<string>(GetBaseRegKey(computer) + "\\FaxServer", "ServerGUID", string.Empty);
			if (strServerGuid == string.Empty)
			{
				throw new ArgumentException(string.Format("The computer '{0}' does not appear to be a valid WelleTec server, or permissions are preventing access to its registry.", computer));
			}

			try
			{
				return new Guid(strServerGuid);
			}
			catch (Exception)
			{
				throw new ArgumentException(string.Format("The computer '{0}' is configured with an invalid WelleTec Server GUID.", computer));
			}
		}

		/// <summary>
		/// Get the site unique identifier 
		/// </summary>
		/// <param name="strComputer"></param>
		/// <returns></returns>
		public static string GetClusterGuid(string computer)
		{
			string strClusterGuid = RegistryUtil.GetValue<string>(GetBaseRegKey(computer) + "\\Cluster", "ClusterGUID", string.Empty);
			// Never returns null; a missing value yields an empty string.
			if (string.IsNullOrEmpty(strClusterGuid))
			{
				strClusterGuid = string.Empty;
			}

			return strClusterGuid;
		}

		/// <summary>
		/// Returns the base product install key in the local registry under HKEY_LOCAL_MACHINE.  This key contains installation info and some services keep settings here.
		/// </summary>
		public static string GetBaseRegKey(string strComputer)
		{
			return RegistryUtil.MakeRemotePath(strComputer, DefaultRegKey);
		}


		/// <summary>
		/// Returns the base product install key in the local registry under HKEY_CLASSES_ROOT.
		/// </summary>
		public static string GetBaseClassesRegKey(string strComputer)
		{
			return RegistryUtil.MakeRemotePath(strComputer, DefaultClassesRegKey);
		}


		/// <summary>
		/// Returns the disk location installed of one of the known computer installations.  If this machine has not been 
		/// specifically configured to work with these disk locations then defaults are used.
		/// </summary>
		/// <param name="strComputer">The computer to lookup</param>
		/// <param name="relativity">The type of path to return</param>
		public static String GetBaseFolder(string strComputer, FolderRelativity relativity)
		{
			// When the registry gives nothing, %ProgramFiles% is expanded from this machine's
			// environment.
			string strDir = GetFolder(strComputer, DefaultInstallSubPath, relativity);
			if (strDir == null)
			{
				strDir = DefaultProductFolder;
			}

			return Environment.ExpandEnvironmentVariables(strDir);
		}

		/// <summary>
		/// Overload for GetBaseFolder that's tolerant of nulls
		/// </summary>
		/// <param name="strComputer"></param>
		/// <returns></returns>
		public static string GetBaseFolder(string strComputer)
		{
			return GetBaseFolder(strComputer, FolderRelativity.Minimal);
		}


		public static string GetLogicalFolder(string strComputer, LogicalFolder folder, FolderRelativity relativity)
		{
			// Indexed by LogicalFolder, so the order must follow that enum and the count must
			// equal NumFolders (18). Str1 is the registry value name, or Install\InstallDir for
			// Root. Str2 is the default subfolder of the base folder.
			Pair[] infos = new Pair[] {
				new Pair(DefaultInstallSubPath, "") ,	// Root
				new Pair("IMAGE", "Image") ,	// Image
				new Pair("SIG", "SIG") ,	// SIG
				new Pair("PAPERS", "PAPERS") ,	// Papers
				new Pair("FCS", "FCS") ,	// FCS
				new Pair("BIN", "BIN") ,	// Bin
				new Pair("OUTGOING", "OUTGOING") ,	// Outgoing
				new Pair("BFT", "BFT") ,	// BFT
				new Pair("RFBOARD", "RFBOARD") ,	// RFBoard
				new Pair("CMDDATA", "CMDDATA") ,	// CmdData
				new Pair("Shared Files", "Shared Files") ,	// Shared
				new Pair("PRODINLDIR", "production\\INL") ,	// ProdInL
				new Pair("DATABASE", "Database") ,	// Database
				new Pair("DOCTRANSPORT", "DocTransport") ,	// Transport
				new Pair("RFAXGATE", "RFaxGate"),	// RFaxGate
				new Pair("TEMP", "Temp"),	// Temp
				new Pair("DRUFF", "DRUFF"),	// Druff
				new Pair("COLL", "COLL")	// COLL
			};

			// Look it up via the folder registry
			string strRegSub;
			string strDir;
			if (folder < 0 || folder >= LogicalFolder.NumFolders)
			{
				throw new ArgumentException("Parameter exceeds the limits of the information table", "folder");
			}
			strRegSub = infos[(int)folder].Str1;

			// Now, retrieve the subfolder of the base folder.
			strDir = GetFolder(strComputer, strRegSub, relativity);
			if (strDir == null)
			{
				// Use the hard-coded default
				string strBase = GetBaseFolder(strComputer, relativity);
				// Root's empty Str2 makes Path.Combine return the base folder itself.
				strDir = Path.Combine(strBase, infos[(int)folder].Str2);
			}

			return strDir;
		}

		public static string GetLogicalFolder(string strComputer, LogicalFolder folder)
		{
			return GetLogicalFolder(strComputer, folder, FolderRelativity.Minimal);
		}


		/// <summary>
		/// Reads the registry only when IsInstalled is true; otherwise it returns null and callers
		/// use defaults. A sub path containing a backslash splits into subkey and value; e.g.
		/// Install\InstallDir reads InstallDir under the base key's Install subkey.
		/// </summary>
		private static string GetFolder(string strComputer, string strRegSubPath, FolderRelativity relativity)
		{
			string path = null;

			string strRegPath;
			int i;

			// If Product Suite is installed, check the install folder registry key first.
			if (IsInstalled(strComputer))
			{
				strRegPath = DefaultRegKey;

				// Check for a folder specification (registry paths use backslashes on every platform)
				i = strRegSubPath.IndexOf('\\');
				if (i >= 0)
				{
					strRegPath = strRegPath + "\\" + strRegSubPath.Substring(0, i);
					strRegSubPath = strRegSubPath.Substring(i + 1);
				}
				strRegPath = RegistryUtil.MakeRemotePath(strComputer, strRegPath);

				try
				{
					path = RegistryUtil.GetValue<string>(strRegPath, strRegSubPath, null);
					if (path != null)
					{
						// Trailing backslashes are removed so that Path.Combine results are
						// uniform.
						if (path.EndsWith("\\"))
						{
							path = path.TrimEnd('\\');
						}
					}
				}
				catch (Exception e)
				{
					GeneralTrace.Info(string.Format("ProductInfo.GetFolder: Could not access registry value {0}\\{1}.  Details: {2}", strRegPath, strRegSubPath, e.Message));
				}
			}

			// Ensure local folder specification is a UNC path if required to resolve as such
			bool fComputerIsLocal = string.IsNullOrEmpty(strComputer) || 0 == string.Compare(strComputer, "localhost", true);
			// Remote is refused for an empty name or localhost. This machine's own name passes and
			// is then rewritten to an admin share.
			if (relativity == FolderRelativity.Remote && fComputerIsLocal)
			{
				throw new ArgumentException("Remote path relativity was requested but the installation being queried is local.", "relativity");
			}

			// For minimal relativity, remote path stuff only applies if the query computer is definitely not the local machine.
			if (relativity == FolderRelativity.Minimal && !fComputerIsLocal)
			{
				if (String.Compare(System.Environment.MachineName, strComputer, true) == 0)
				{
					fComputerIsLocal = true;
				}
			}

			// Update path values if necessary (local=false)
			if (path != null && !fComputerIsLocal && relativity != FolderRelativity.Local)
			{
				// Variables are expanded from this machine's environment before the drive letter
				// is read; e.g. C:\WelleTec on SRV1 becomes \\SRV1\C$\WelleTec.
				path = System.Environment.ExpandEnvironmentVariables(path);

				string strRoot = Path.GetPathRoot(path);

				// If it's a mapped drive, assume the admin share
				if (strRoot.Length > 1 && strRoot[1] == ':')
				{
					// Remote path specified, check existence by UNC path name;
					path = "\\\\" + strComputer + "\\" + strRoot[0] + "$" + path.Substring(2);
				}
			}
			return path;
		}

		/// <summary>
		/// Returns the unique machine identifier that was generated based on four parameters at the time of install.  This can be used to 
		/// tie licensing between products.
		/// </summary>
		public static string SystemUniqueIdentifier
		{
			// Always read from this machine.
			get { return RegistryUtil.GetValue<string>(GetBaseRegKey(string.Empty), "System Identifier", string.Empty); }
		}

		/// <summary>
		/// Returns the registry key of a Product Suite service by computer name.  
		/// </summary>
		public static string GetServiceRegKey(string strComputer, Service service)
		{
			return GetServiceRegKey(strComputer, service, 0);
		}

		/// <summary>
		/// Gateway instance 0 formats as an empty string; every other case formats the instance
		/// number. The descriptor's RegKey becomes part of a format string, so a {0} in it receives
		/// the instance and literal braces would need doubling.
		/// </summary>
		public static string GetServiceRegKey(string strComputer, Service service, int iInstance)
		{
			if (service >= Service.NumModules)
			{
				throw new ArgumentOutOfRangeException("service", service, "Service index is too large");
			}

			object objInstance = iInstance;

			if (service == Service.Gateway && iInstance == 0)
			{
				// The fax gateway special cases instance 0's GUID to be absent; newer ones have a GUID
				objInstance = "";
			}

			// The inner Format builds the format string and the outer one fills in the instance.
			return string.Format(string.Format("{0}\\{1}", GetBaseRegKey(strComputer), WelleTecServiceInfos.Descriptors[service].RegKey),
				objInstance);
		}

		/// <summary>
		/// Returns the registry key of the WelleTec server in the install key. This path is under HKEY_LOCAL_MACHINE.  This function 
		/// takes into account the complete path in strRegKeyOtherComputer, so if this machine does not have a Fax Server and is just 
		/// a client then strRegKeyOtherComputer is usually like WKSTATION_FAX32 which it reading the registry of each workstation 
		/// and expecting one to be a Fax Server.
		/// </summary>
		/// <param name="strRegKeyOtherComputer">The name of the other machine's registry key and value name</param>
		/// <returns>Full local or remote computer path to a registry key</returns>
		public static string GetBaseRegKeyIndirect(string strComputer, string strRegKeyOtherComputer)
		{
			// The named value holds another computer's name. When it is missing, the local
			// machine's key is returned.
			string strRegKeyLocal = GetBaseRegKey(strComputer);
			string other = RegistryUtil.GetValue<string>(strRegKeyLocal, strRegKeyOtherComputer, "localhost");
			return RegistryUtil.MakeRemotePath(other, DefaultRegKey);
		}

		/// <summary>
		/// Makes a computer/registry key path on appropriately based on another registry key
		/// </summary>
		/// <param name="computer"></param>
		/// <param name="regKey"></param>
		/// <returns></returns>
		public static string MakeRegKeyPath(string computer, string regKey)
		{
			// A null computer is treated as the local machine.
			if (computer == null)
			{
				computer = string.Empty;
			}

			string machinePrefix = @"\\" + computer;
			// A key that already names a machine must start with \\computer. With an empty
			// computer the prefix is just \\, so any machine passes.
			if (regKey.StartsWith(@"\\"))
			{
				if (!regKey.StartsWith(machinePrefix))
				{
					throw new ArgumentException(
					  "The computer name already in regKey does not" +
						" match the one specified in computer.\n" +
					  string.Format("computer=\"{0}\"\nregKey=\"{1}\"",
						  computer, regKey), "computer");
				}
			}
			else
			{
				// Local keys stay as given; a named computer is prefixed as \\computer.
				if (computer != string.Empty)
				{
					regKey = machinePrefix + regKey;
				}
			}

			return regKey;
		}

		/// <summary>
		/// Returns the product name copyright string to go with the ProductName property
		/// </summary>
		public static string Copyright
		{
			get { return DefaultCopyright; }
		}

		/// <summary>
		/// Returns the product name per its legal, licensing, and copyright usage
		/// </summary>
		public static string ProductName
		{
			get { return DefaultProductName; }
		}

		/// <summary>
		/// Returns the product name as it appears in the work space
		/// </summary>
		public static string ProductNameShort
		{
			get { return DefaultProductNameShort; }
		}

		/// <summary>
		/// Expands service and registry macros of the form $(ServiceN.Value) or $(reg.Path\Value), and decodes {DEC:...} password macros.
		/// </summary>
		/// <param name="strComputer">The computer whose registry is read</param>
		/// <param name="str">The string holding the macros</param>
		/// <returns>The expanded string</returns>
		public static string ExpandServiceMacros(string strComputer, string str)
		{
			// For example, $(Server2.Foo\Bar) yields service Server, instance 2, key "<Server
			// instance 2 key>\Foo" and value name "Bar". Service names match case-insensitively.
			// Names that are neither a Service nor reg are left in the string.
			ArrayList macros = Strings.FindMacros(str, @"\$\(([a-zA-Z0-9_\.\\ ]*)\)", 1);
			foreach (KeyValuePair macro in macros)
			{
				string strValue = macro.Value as string;
				string strMacro = macro.Key as string;

				// Split off the value path after the first dot
				int i = strValue.IndexOf('.');
				string strSubPath = "";
				// With no dot the sub path is empty, so the built path ends in a backslash and the
				// value name read below is empty.
				if (i == -1)
				{
					i = strValue.Length;
				}
				else
				{
					strSubPath = strValue.Substring(i + 1);
				}
				string strName = strValue.Substring(0, i);

				// A trailing number selects the service instance
				int iInstance = 0;
				// The first digit starts the instance number; e.g. "Work12" gives Work and 12.
				i = strName.IndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' });
				if (i >= 0)
				{
					iInstance = Strings.TryParse(strName.Substring(i), 0);
					strName = strName.Substring(0, i);
				}

				string strRegPath = null;
				Enum service = (Enum)Strings.TryParseEnum(typeof(Service), strName, true);
				if (service != null)
				{
					string strServiceKey = GetServiceRegKey(strComputer, (Service)service, iInstance);
					strRegPath = strServiceKey + "\\" + strSubPath;
				}
				else if (string.Compare(strName, "reg", true) == 0)
				{
					strRegPath = strSubPath;
					if (!strRegPath.StartsWith("\\"))
					{
						strRegPath = "\\" + strRegPath;
					}
				}

				if (strRegPath != null)
				{
					string strValueName = strRegPath.Substring(strRegPath.LastIndexOf('\\') + 1);
					string strKey = strRegPath.Substring(0, strRegPath.Length - (strValueName.Length + 1));
					// The macro text is the default, so a missing value leaves the macro in place.
					// Replace swaps every occurrence of the same macro at once.
					strValue = RegistryUtil.GetValue<string>(strKey, strValueName, strMacro);
					str = str.Replace(strMacro, strValue);
				}
			}

			// Runs after the registry macros so that {DEC:...} text read from the registry is
			// decoded too. Only letters and digits match, which covers the hex written by
			// EncryptServiceAccountPassword.
			macros = Strings.FindMacros(str, @"\{DEC\:([a-zA-Z0-9]*)\}", 1);
			foreach (KeyValuePair macro in macros)
			{
				string strEncrypted = macro.Value as string;
				string strMacro = macro.Key as string;
				str = str.Replace(strMacro, DecryptServiceAccountPassword(strEncrypted));
			}

			return str;
		}

		/// <summary>
		/// Returns the version of the product installed.  If not installed then null is returned.
		/// </summary>
		public static Version GetInstalledVersion(string computer)
		{
			Version vReturn = null;

			// The sources are tried in order: the RFaxGate.exe file, the connector's MSI
			// registration, then the product suite. The first match supplies the version. Any
			// exception is logged and null is returned.
			try
			{
				// If the gateway is installed then use its version number.
				if (IsExchConnectorInstalled(computer))
				{
					string strInstallFolder = "";
					string installKeyMachine = RegistryUtil.MakeRemotePath(computer, InstallSettingsKey);
					strInstallFolder = RegistryUtil.GetValue<string>(installKeyMachine, "InstallFolder", @"c:\program files\welletec");
					// ProductVersion must parse as a Version; otherwise the catch returns null.
					vReturn = new Version(FileVersionInfo.GetVersionInfo(Path.Combine(ToComputerPath(computer, strInstallFolder), @"RFaxGate\RFaxGate.exe")).ProductVersion);
				}
				// Check Exchange 2007 connector
				else if (IsExch2007ConnectorInstalled(computer))
				{
					using (MsiHelper msi = MsiHelper.Instance)
					{
						Guid[] installs = msi.EnumRelatedProducts("WelleTec Connector for Exchange", ExchangeConnectorUpgradeCode);
						if (installs.Length > 0)
						{
							string strProdVersion = msi.GetProductInfo("WelleTec Connector for Exchange", installs[0], "VersionString");
							vReturn = new Version(strProdVersion);
						}
					}
				}
				// Else use the WelleTec Product Suite version number if it's installed
				else if (IsInstalled(computer))
				{
					//HKEY_LOCAL_MACHINE\SOFTWARE\WelleTec\Version == 0x720000
					string strInstallKey = RegistryUtil.MakeRemotePath(computer, DefaultRegKey);

					// Client only installs put the key directly in one key instead of splitting it into two
					if (IsClientOnlyInstall(computer))
					{
						// Get build-related information
						string filename = Path.Combine(GetBaseFolder(computer), @"Shared Files\rfwin32.dll");
						// Service Pack defaults to -1 here, so a missing value with a non-zero
						// Hotfix takes the file-version branch.
						int iPack = RegistryUtil.GetValue<int>(strInstallKey, "Service Pack", -1);
						int iFix = RegistryUtil.GetValue<int>(strInstallKey, "Hotfix", 0);

						using (MsiHelper msi = MsiHelper.Instance)
						{
							Guid[] installs =
							  msi.EnumRelatedProducts("WelleTec Client", ClientProductUpgradeCode);

							if (installs.Length > 0)
							{
								if (iFix == 0)
								{
									string strProdVersion = msi.GetProductInfo(DefaultProductName, installs[0],
									  "VersionString");
									vReturn = new Version(strProdVersion);
								}
								else if (iPack <= 0 || iFix == -1)
								{
									// Service Pack hasn't been installed, keep the version major and
									// minor the same and use the build number from the file.
									FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(filename);

									// The private part is divided by 1000; e.g. 12034 becomes
									// revision 12.
									vReturn = new Version(fvi.FileMajorPart, fvi.FileMinorPart,
									  fvi.FileBuildPart, fvi.FilePrivatePart / 1000);
								}
								else
								{
									// We have a service pack installed and there is a valid reason
									// for using the newer version number...
									Version verAssembly = new Version(FileVersionInfo.GetVersionInfo(filename).ProductVersion);
									int iMajor = verAssembly.Major;
									int iMinor = verAssembly.Minor;

									// Build from those major/minor numbers and use them
									vReturn = new Version(iMajor, iMinor, iPack, iFix);
								}
							}
						}
					}
					else
					{
						//HKEY_LOCAL_MACHINE\SOFTWARE\WelleTec\Version == 0x720000
						//Note: 7.20 is 7.32 if it's read as a number not a string

						int major = RegistryUtil.GetValue<int>(strInstallKey, "Version", 0);
						// The DWORD holds decimal digits written as hex: 0x7 prints "7", and 0x10
						// prints "10", giving 10. A hex form containing A–F makes int.Parse throw,
						// and the method then returns null.
						string majorHex = major.ToString("X");

						// Force base 10
						major = int.Parse(majorHex);

						int minor = RegistryUtil.GetValue<int>(strInstallKey, "MinorVersion", 0);
						if (minor > 40)
						{
							minor = minor / 16; //Gets us from 96 to 6
						}

						// Get Fix Pack and Hot Fix numbers
						int iPack = RegistryUtil.GetValue<int>(strInstallKey, "Service Pack", 0);
						int iFix = RegistryUtil.GetValue<int>(strInstallKey, "Hotfix", 0);

						using (MsiHelper msi = MsiHelper.Instance)
						{
							// First check the newer upgrade code, and then the older one
							Guid[] installs = msi.EnumRelatedProducts(DefaultProductName, FullProduct10Fp1UpgradeCode);
							if (installs.Length == 0)
							{
								installs = msi.EnumRelatedProducts(DefaultProductName, FullProductUpgradeCode);
							}
							if (installs.Length > 0)
							{
								if (iFix == 0)
								{
									string strProdVersion = msi.GetProductInfo(DefaultProductName, installs[0],
									  "VersionString");
									vReturn = new Version(strProdVersion);
								}
								else
								{
									string strMajor = msi.GetProductInfo(DefaultProductName, installs[0], "VersionMajor");
									string strMinor = msi.GetProductInfo(DefaultProductName, installs[0], "VersionMinor");

									int iMajor;
									int iMinor;
									// A failed parse leaves 0.
									int.TryParse(strMajor, out iMajor);
									int.TryParse(strMinor, out iMinor);

									vReturn = new Version(iMajor, iMinor, iPack, iFix);
								}
							}
							else
							{
								// Build from those major/minor numbers and use them
								vReturn = new Version(major, minor, iPack, iFix);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				GeneralTrace.Info(string.Format("ProductInfo.GetInstalledVersion: Unable to obtain WelleTec version: {0}", e.Message));
			}
			return vReturn;
		}

		/// <summary>
		/// Returns the version in a nice formatted string
		/// </summary>
		/// <param name="ver"></param>
		/// <returns></returns>
		public static string GetVersionNice(Version ver)
		{
			return GetVersionFormatted(ver, false);
		}

		/// <summary>
		/// Returns the version in a packed formatted string that matches MSI VersionString.
		/// </summary>
		/// <param name="ver"></param>
		/// <returns></returns>
		public static string GetVersionPacked(Version ver)
		{
			return GetVersionFormatted(ver, true);
		}

		/// <summary>
		/// Returns the version in a nice formatted string
		/// </summary>
		/// <param name="ver"></param>
		/// <param name="packed"></param>
		/// <returns></returns>
		public static string GetVersionFormatted(Version ver, bool packed)
		{
			StringBuilder sb = new StringBuilder();

			// Minor is written in hex, matching the registry form where 7.20 is stored as 0x20.
			// Version(7, 32, 2, 3) gives "7.20 FP2 Hotfix3", or "720FP2Hotfix3" when packed. A
			// build or revision of 0 or unset (-1) is omitted.
			sb.Append(ver.Major);
			if (!packed)
			{
				sb.Append(".");
			}
			sb.Append(ver.Minor.ToString("x"));

			if (ver.Build > 0)
			{
				if (!packed)
				{
					sb.Append(" ");
				}
				sb.Append("FP");
				sb.Append(ver.Build);
			}

			if (ver.Revision > 0)
			{
				if (!packed)
				{
					sb.Append(" ");
				}
				sb.Append("Hotfix");
				sb.Append(ver.Revision);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Returns the characters allowed in a serial number
		/// </summary>
		public static string ValidSerialChars
		{
			get { return "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789"; }
		}

		/// <summary>
		/// Returns if the serial number is at least 8 characters long and contains only valid characters
		/// </summary>
		/// <param name="serial"></param>
		/// <returns></returns>
		public static bool IsValidSerial(string serial)
		{
			bool fValid = false;

			// Null or fewer than 8 characters is invalid, and only ASCII letters and digits are
			// allowed.
			if (serial != null && serial.Length >= 8)
			{
				foreach (char c in serial)
				{
					if (ValidSerialChars.IndexOf(c) == -1)
					{
						return false;
					}
				}
				fValid = true;
			}

			return fValid;
		}

		/// <summary>
		/// Gets flags indicating which WelleTec components are installed on the given computer
		/// </summary>
		/// <param name="computer"><see cref="string" /> containing the name of the computer for which to determine WelleTecComponents.</param>
		/// <returns>WelleTecComponents value indicating all WelleTec components found on the given computer.</returns>
		public static WelleTecComponents QueryInstalledComponents(string computer)
		{
			// Flags come from services, MSI features and files under the base folder. Nothing is
			// set unless IsInstalled is true.
			WelleTecComponents components = WelleTecComponents.None;

			if (IsInstalled(computer))
			{
				WelleTecServiceInfos services = new WelleTecServiceInfos(computer);

				if (services.WelleTecServer.Exists())
				{
					components |= WelleTecComponents.Server;
				}

				if (services.WelleTecDocTransport.Exists())
				{
					components |= WelleTecComponents.DocTransport;
				}

				if (services.WelleTecFaxDb.Exists())
				{
					components |= WelleTecComponents.Server;	// FaxDb isn't a separate class to run as a service
				}

				if (services.WelleTecWorkServer1.Exists() ||
					services.WelleTecWorkServer2.Exists() ||
					services.WelleTecWorkServer3.Exists() ||
					services.WelleTecWorkServer4.Exists() ||
					services.WelleTecWorkServer5.Exists() ||
					services.WelleTecWorkServer6.Exists() ||
					services.WelleTecWorkServer7.Exists() ||
					services.WelleTecWorkServer8.Exists() ||
					services.WelleTecWorkServer9.Exists() ||
					services.WelleTecWorkServerA.Exists() ||
					services.WelleTecWorkServerB.Exists() ||
					services.WelleTecWorkServerC.Exists() ||
					services.WelleTecWorkServerD.Exists() ||
					services.WelleTecWorkServerE.Exists() ||
					services.WelleTecWorkServerF.Exists())
				{
					components |= WelleTecComponents.WorkServer;
				}

				string binFolder = GetBaseFolder(computer);

				// Features come from this machine's MSI database, whatever computer is passed.
				Dictionary<string, MsiFeatureState> installedFeatures = GetInstalledFeaturesFromMSI();
				foreach (KeyValuePair<string, MsiFeatureState> kvp in installedFeatures)
				{
					if (kvp.Key == WelleTecMSIFeatures.EFM.ToString())
					{
						components |= WelleTecComponents.Client_EFM;
					}
					if (kvp.Key == WelleTecMSIFeatures.FaxUtil.ToString())
					{
						components |= WelleTecComponents.Client_FUW;
					}
					if (kvp.Key == WelleTecMSIFeatures.Print_Driver.ToString() ||
						0 == string.Compare(kvp.Key, "FaxCtrl", StringComparison.InvariantCultureIgnoreCase))
					{
						components |= WelleTecComponents.Client_PRN;
					}
					if (kvp.Key == WelleTecMSIFeatures.Outlook.ToString() || kvp.Key == "OutlookAdvancedAddIn")
					{
						components |= WelleTecComponents.Client_OUT;
					}
					if (kvp.Key == WelleTecMSIFeatures.MAPIPrinter.ToString())
					{
						components |= WelleTecComponents.Client_MAP;
					}
					if (kvp.Key == WelleTecMSIFeatures.VIMPrinter.ToString())
					{
						components |= WelleTecComponents.Client_VIM;
					}
					if (kvp.Key == WelleTecMSIFeatures.AutoReply.ToString())
					{
						components |= WelleTecComponents.Client_ARC;
					}
					if (kvp.Key == WelleTecMSIFeatures.AdobeReaderHelper.ToString())
					{
						components |= WelleTecComponents.Client_AdoberReaderHelper;
					}
					if (kvp.Key == WelleTecMSIFeatures.eDocsOMExtender.ToString())
					{
						components |= WelleTecComponents.Client_eDocsOMExtender;
					}
					if (kvp.Key == WelleTecMSIFeatures.WebEFM.ToString())
					{
						components |= WelleTecComponents.WebApps_WebEFM;
					}
					if (kvp.Key == WelleTecMSIFeatures.RWA.ToString())
					{
						components |= WelleTecComponents.WebApps_WebClient;
					}
					if (kvp.Key == WelleTecMSIFeatures.SecureDocs.ToString())
					{
						components |= WelleTecComponents.WebApps_SecureDocsIIS;
					}
					if (kvp.Key == WelleTecMSIFeatures.SOAPServer.ToString())
					{
						components |= WelleTecComponents.WebApps_SOAPServer;
					}
					if (kvp.Key == WelleTecMSIFeatures.JavaXML.ToString())
					{
						components |= WelleTecComponents.WebApps_JAVAXML;
					}
					// The WebClient feature sets both Web508 and WebClient.
					if (kvp.Key == WelleTecMSIFeatures.WebClient.ToString())
					{
						components |= WelleTecComponents.WebApps_Web508;
					}
					if (kvp.Key == WelleTecMSIFeatures.WebClient.ToString())
					{
						components |= WelleTecComponents.WebApps_WebClient;
					}
					if (kvp.Key == WelleTecMSIFeatures.WelleTecGalaga.ToString())
					{
						components |= WelleTecComponents.WebApps_WelleTecGalaga;
					}
					if (kvp.Key == WelleTecMSIFeatures.WebReporter.ToString())
					{
						components |= WelleTecComponents.WebApps_WebReporter;
					}

					if (kvp.Key == WelleTecMSIFeatures.AdminTools.ToString())
					{
						components |= WelleTecComponents.AdminTools;
					}
					if (kvp.Key == WelleTecMSIFeatures.Alerting.ToString())
					{
						components |= WelleTecComponents.Alerting;
					}
					if (kvp.Key == WelleTecMSIFeatures.PPG.ToString())
					{
						components |= WelleTecComponents.PPG;
					}
					if (kvp.Key == WelleTecMSIFeatures.RemoteWorkserver.ToString() ||
						kvp.Key == WelleTecMSIFeatures.RemoteWorkserver.ToString())
					{
						components |= WelleTecComponents.WorkServer;
					}
				}

				// Check for files that may not have an MSI service entry.
				if (!File.Exists(Path.Combine(binFolder, @"worksrv\worksrv.exe")))
				{
					components &= ~WelleTecComponents.WorkServer;
				}

				if (File.Exists(Path.Combine(binFolder, @"EDC\bin\EDCMgr.exe")))
				{
					components |= WelleTecComponents.EDC;
				}

				if (File.Exists(Path.Combine(binFolder, @"RFaxGate\RFaxGate.exe")))
				{
					components |= WelleTecComponents.ExchangeConnector;
				}

				if (IsExch2007ConnectorInstalled(computer))
				{
					components |= WelleTecComponents.Exchange2007Connector;
				}


				if (services.CantataBostonHost.Exists())
				{
					components |= WelleTecComponents.CantataBostonHost;
				}

				if (File.Exists(Path.Combine(binFolder, @"SharePoint\SharepointWebService.exe")))
				{
					components |= WelleTecComponents.SharePoint;
				}

				//Check if Voice File is present
				string strFile = Path.Combine(GetLogicalFolder(computer, LogicalFolder.RFBoard), "Voices\\010.vox");
				if (File.Exists(strFile))
				{
					components |= WelleTecComponents.Hardware;
				}
			}

			return components;
		}

		/// <summary>
		/// Gets <see cref="Dictionary{T,TValue}" /> of all installed features of WelleTec from the MSI <seealso cref="MsiHelper" />.
		/// </summary>
		/// <returns>Dictionary of installed features and values for the full product and client upgrade codes.</returns>
		[CLSCompliant(false)]
		public static Dictionary<string, MsiFeatureState> GetInstalledFeaturesFromMSI()
		{
			// Any MSI failure discards partial results and returns an empty dictionary.
			Dictionary<string, MsiFeatureState> ListOfInstalledFeatures = new Dictionary<string, MsiFeatureState>();
			try
			{
				using (MsiHelper msi = MsiHelper.Instance)
				{
					FillListOfInstalledFeatures(msi, ListOfInstalledFeatures, FullProductUpgradeCode);
					FillListOfInstalledFeatures(msi, ListOfInstalledFeatures, ClientProductUpgradeCode);
				}
			}
			catch (Exception)
			{
				ListOfInstalledFeatures.Clear();
			}

			return ListOfInstalledFeatures;
		}

		/// <summary>
		/// Gets the list of installed features based on the upgrade code of the product.
		/// </summary>
		/// <param name="msi"><see cref="MsiHelper" />.</param>
		/// <param name="ListOfInstalledFeatures"></param>
		/// <param name="ProductGuidCode"></param>
		private static void FillListOfInstalledFeatures(MsiHelper msi, Dictionary<string, MsiFeatureState> ListOfInstalledFeatures, Guid ProductGuidCode)
		{
			Guid[] guids = msi.EnumRelatedProducts(DefaultProductName, ProductGuidCode);
			foreach (Guid g in guids)
			{
				// in case more than one, check if the one we are looking at is installed for the current user
				MsiProductState state = msi.QueryProductState(g);
				// Only products installed for the current user count. Only features in the Local
				// state are taken, and the first product listing a name wins.
				if (state == MsiProductState.InstalledForCurrentUser)
				{
					//Get a list of installed components like fax server, fax server db
					string[] features = msi.EnumFeatures(DefaultProductName, g, false, "");
					foreach (string name in features)
					{
						MsiFeatureState installState = msi.QueryFeatureState(g, name);
						if (installState == MsiFeatureState.Local && !ListOfInstalledFeatures.ContainsKey(name))
						{
							ListOfInstalledFeatures.Add(name, installState);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns if the client machine is running one individual component of the WelleTec application
		/// </summary>
		/// <param name="strComputer"></param>
		/// <returns></returns>
		public static bool IsClientOnlyInstall(string strComputer)
		{
			// Client-only means the suite is registered, no full product supplies an
			// InstallSource, and no Exchange connector is registered.
			bool fClientOnly = false;
			bool fHasExchangeSlipstream = false;
			if (IsInstalled(strComputer))
			{
				string sSource = string.Empty;
				using (MsiHelper msi = MsiHelper.Instance)
				{
					// The newer full-product upgrade code is tried first, and the older one only
					// when none is found.
					Guid[] guids = msi.EnumRelatedProducts(DefaultProductName, FullProduct10Fp1UpgradeCode);
					if (guids.Length == 0)
					{
						guids = msi.EnumRelatedProducts(DefaultProductName, FullProductUpgradeCode);
					}

					if (guids.Length > 0)
					{
						sSource = msi.GetProductInfo(DefaultProductName, guids[0], "InstallSource");
					}
					//Check for Exchange mail server installation
					Guid[] guids1 = msi.EnumRelatedProducts("WelleTec Connector for Exchange", ExchangeConnectorUpgradeCode);
					if (guids1.Length > 0)
					{
						fHasExchangeSlipstream = true;
					}

				}

				if (sSource == string.Empty)
				{
					fClientOnly = !fHasExchangeSlipstream;
				}


			}

			return fClientOnly;
		}

		/// <summary>
		/// Tells if this installation is the server type of installation
		/// </summary>
		public static bool IsServerInstall(string computer)
		{
			bool server = false;

			if (IsInstalled(computer))
			{
				// The Version value under the base key marks a server install.
				string strInstallKey = MakeRegKeyPath(computer, DefaultRegKey);
				server = RegistryUtil.Exists(strInstallKey, "Version");
			}

			return server;
		}

		/// <summary>
		/// Returns a valid digit from the serial chars
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		private static ushort FCPHelp1(char c)
		{
			// Maps '0'–'9' to 0–9 and 'A'–'F' to 10–15. Only uppercase digits decode, matching the
			// X4 format written by EncryptServiceAccountPassword.
			if (c > '9')
			{
				return (ushort)(c - 'A' + 10);
			}
			else
			{
				return (ushort)(c - '0');
			}
		}


		/// <summary>
		/// Returns the list of file extensions that are not
		/// blocked by the web applications and browsers.
		/// </summary>
		/// <param name="machine">
		/// The name of the machine to look for a whitelist
		/// in. If null, local machine will be searched.
		/// </param>
		/// <returns>Enumerable of valid extension strings</returns>
		public static IEnumerable<string> GetWhitelistExtensions(string machine = "")
		{
			// Reads whitelist.txt in the Bin folder, one extension per line. Text after the first
			// ';' is ignored, whitespace including '\r' is trimmed, and blank lines are dropped. A
			// missing file makes File.ReadAllText throw.
			string lines = GetLogicalFolder(machine, LogicalFolder.Bin);
			string fileName = Path.Combine(lines, "whitelist.txt");
			string txt = File.ReadAllText(fileName);
			string[] split = txt.Split('\n');
			var whitelisted = split.Select(line => line.Split(';').First().Trim()).Where(ext=>!String.IsNullOrEmpty(ext)).ToList();
			// pcl is always included, compared case-insensitively.
			if (!whitelisted.Any(ext => String.Compare(ext, "pcl", StringComparison.OrdinalIgnoreCase) == 0))
				whitelisted.Add("pcl");

			return whitelisted;
		}

		/// <summary>
		/// Local returns registry text as is. Remote rewrites drive paths to admin shares. Minimal
		/// rewrites them only when the computer is not this machine.
		/// </summary>
		public enum FolderRelativity
		{
			Local = 0,
			Remote = 1,
			Minimal = 2,
		}

		/// <summary>
		/// Values index the table in GetLogicalFolder; NumFolders is the count and must stay last.
		/// </summary>
		public enum LogicalFolder
		{
			Root = 0,
			Image = 1,
			Sig = 2,
			Papers = 3,
			FCS = 4,
			Bin = 5,
			Outgoing = 6,
			BFT = 7,
			RFBoard = 8,
			CmdData = 9,
			Shared = 10,
			ProdInl = 11,
			Database = 12,
			DocTransport = 13,
			RFaxGate = 14,
			Temp = 15,
			Druff = 16,
			COLL = 17,
			NumFolders = 18,
		}

		public enum ProductID
		{
			WelleTec = 0,
			EDC = 1,
			Workflow = 2,
			None = 3,
		}

		[Flags]
		public enum WelleTecComponents
		{
			None = 0,
			Server = 1,
			WorkServer = 2,
			DocTransport = 4,
			WebApps_WebEFM = 8,
			WebApps_WebClient = 16,
			WebApps_SOAPServer = 32,
			WebApps_SecureDocsIIS = 64,
			WebApps_JAVAXML = 128,
			Client_EFM = 256,
			Client_FUW = 512,
			Client_PRN = 1024,
			Client_OUT = 2048,
			Client_MAP = 4096,
			Client_VIM = 8192,
			Client_ARC = 16384,
			/// <summary>
			/// Client_EFM through Client_ARC: 256+512+1024+2048+4096+8192+16384 = 32512 (0x7F00).
			/// AdoberReaderHelper and eDocsOMExtender are not included.
			/// </summary>
			Client_Any = 32512,
			ExchangeConnector = 32768,
			EDC = 65536,
			CantataBostonHost = 131072,
			Hardware = 262144,
			AdminTools = 524288,
			Alerting = 1048576,
			PPG = 2097152,
			DocTransportOem = 4194304,
			Exchange2007Connector = 8388608,
			WebApps_Web508 = 16777216,
			SharePoint = 33554432,
			WebApps_WelleTecGalaga = 67108864,
			WebApps_WebReporter = 134217728,
			Client_AdoberReaderHelper = 268435456,
			Client_eDocsOMExtender = 536870912,
			/// <summary>
			/// 8+16+32+64+128 plus Web508, WelleTecGalaga and WebReporter = 218104056.
			/// </summary>
			WebApps_Any = 218104056,
			All = 259522559,
		}

		[Flags]
		public enum WelleTecMSIFeatures : long
		{
			Client = 0L,
			WelleTec = 1L,
			Server_Resources = 2L,
			Server_Res_NA = 4L,
			SqlScripts = 8L,
			SqlScripts_NA = 16L,
			Server = 32L,
			Server_Bin = 64L,
			SQLServer = 128L,
			EFM = 256L,
			FaxUtil = 512L,
			WebEFM = 1024L,
			IIS = 2048L,
			RWA = 4096L,
			VIMPrinter = 8192L,
			SecureDocs = 16384L,
			SOAPServer = 32768L,
			RemoteServices = 65536L,
			RemoteWorkserver = 131072L,
			Workserver = 131072L,
			RemoteAlerting = 262144L,
			Print_Driver = 524288L,
			PPG = 1048576L,
			Outlook = 2097152L,
			JavaXML = 4194304L,
			MAPIPrinter = 8388608L,
			RemoteBoardserver = 16777216L,
			Paperport = 33554432L,
			AutoReply = 67108864L,
			Connectors = 134217728L,
			Exchange2000 = 268435456L,
			Exch2KConnector = 536870912L,
			Exch2KMMC = 1073741824L,
			AdminTools = 2147483648L,
			Alerting = 4294967296L,
			WebClient = 8589934592L,
			WelleTecGalaga = 17179869184L,
			WebReporter = 34359738368L,
			AdobeReaderHelper = 68719476736L,
			eDocsOMExtender = 137438953472L,
		}

		/// <summary>
		/// Names are matched case-insensitively by ExpandServiceMacros, so renaming a member
		/// changes its macro name.
		/// </summary>
		public enum Service
		{
			None = 0,
			Server = 1,
			Database = 2,
			Board = 3,
			DocTransport = 4,
			RPC = 5,
			Paging = 6,
			Work = 7,
			Gateway = 8,
			Remoting = 9,
			Sync = 10,
			IsoConv = 11,
			AutoReply = 12,
			Production = 13,
			Install = 14,
			Alerting = 15,
			SAPConnector = 16,
			Mimesend = 17,
			Queue = 18,
			PPGAdmin = 19,
			PPG = 20,
			Archive = 21,
			DocFlow = 22,
			EDCMGR = 23,
			EDCChildMon = 24,
			EDCConvert = 25,
			EDCFileCopy = 26,
			EDCGenImage = 27,
			EDCGenText = 28,
			EDCLookUp = 29,
			EDCParentMon = 30,
			EDCSend = 31,
			EDCSendStatus = 32,
			EDCGenPCL = 33,
			EDCPrint = 34,
			EDCSMTPSender = 35,
			EDCKonicabEST = 36,
			EWSService = 37,
			SharepointApp = 38,
			KMBSHealthChecker = 39,
			BostService = 40,
			WFActiveDirectory = 41,
			WFEventHandler = 42,
			WFSWS = 43,
			CapaSync = 44,
			ExchangeConnector = 45,
			Exchange2007Connector = 46,
			DocTransportOem = 47,
			Licensing = 48,
			SharePoint = 49,
			WorkerHost = 50,
			/// <summary>
			/// Bounds Descriptors lookups and must stay last.
			/// </summary>
			NumModules = 51,
		}
	}
}
