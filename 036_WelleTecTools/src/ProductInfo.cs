using System;
using System.Collections;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Text;
using System.IO;

// for MsiProductState
using WelleTec.Tools.WindowsInstaller;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Creds;

namespace WelleTec.Tools
{
    public class ProductInfo
    {
        //
        // Constants
        //

        private const string DefaultCopyright = "Copyright (C) Lorvidex 2004.  All rights reserved.";
        private const string DefaultProductName = "WelleTec Product Suite";
        private const string DefaultProductNameShort = "WelleTec";
        private const string DefaultRegKey = @"\HKLM\SOFTWARE\WelleTec";
        private const string DefaultClassesRegKey = @"\HKCR\WelleTec";
        private const int NT_PASSWORD_SIZE_LIMIT = 127;
        private const int ENCRYPT_PASSWORD_LIMIT = 508;
        private const int OLD_ENCRYPT_PASSWORD_LIMIT = 92;    // this is how long the encrypted service account for Version 9.2 is

        public const String InstallKey = @"\HKLM\SOFTWARE\WelleTec\Install";
        public const String InstallSettingsKey = InstallKey + @"\Settings";
        private const String InstallTestValue = "InstallDir";
        private const String DefaultInstallSubPath = @"Install\" + InstallTestValue;

        private const String DefaultProductFolder = @"%ProgramFiles%\WelleTec";

        private const string macroExpr = @"\$\(([a-zA-Z0-9_\.\\ ]*)\)";
        private const string decryptExpr = @"\{DEC\:([a-zA-Z0-9]*)\}";

        private ProductInfo()
        {
        }

        #region FOLDER ACCESS

        /// <summary>
        /// This enum describes the relative path form that paths are requested in when the computer parameter
        /// refers to a remote computer.
        /// </summary>
        public enum FolderRelativity
        {
            /// <summary>
            /// Return paths in a form that is usable from the machine that owns it.
            /// </summary>
            Local,
            /// <summary>
            /// Return in UNC dos format "\\machine\C$\Program Files\welletec"
            /// </summary>
            Remote,
            /// <summary>
            /// Return a UNC path for a remote computer, and a local path when the computer
            /// refers to the current machine.
            /// </summary>
            Minimal
        }

        private static string GetFolder(string strComputer, string strRegSubPath, FolderRelativity relativity)
        {
            string strFolder = null;
            string strRegKey;
            string strRegSubKey;

            if (IsInstalled(strComputer))
            {
                strRegKey = DefaultRegKey;
                int i = strRegSubPath.IndexOf('\\');
                if (i >= 0)
                {
                    strRegKey = Path.Combine(strRegKey, strRegSubPath.Substring(0, i));
                    strRegSubKey = strRegSubPath.Substring(i + 1);
                }
                else
                {
                    strRegSubKey = strRegSubPath;
                }

                // convert to remote path regardless because GetValue can't handle local machine
                // hardcoded versions of the key.
                strRegKey = RegistryUtil.MakeRemotePath(strComputer, strRegKey);

                try
                {
                    string strTempFolder = RegistryUtil.GetValue<string>(strRegKey, strRegSubKey, strFolder);

                    if (strTempFolder != null)
                    {
                        strFolder = strTempFolder;

                        if (strFolder.EndsWith("\\"))
                        {
                            strFolder = strTempFolder.TrimEnd(new char[] { '\\' });
                        }
                    }
                }
                catch (Exception e)
                {
                    EzTrace.GeneralTrace.Info(string.Format("ProductInfo.GetFolder: Could not access registry value {0}\\{1}.  Details: {2}", strRegKey, strRegSubKey, e.Message));
                }
            }

            bool localMachine = strComputer == null || strComputer.Length == 0 ||
                string.Compare(strComputer, "localhost", true) == 0;			// Local Machine Included?
            if (relativity == FolderRelativity.Remote)
            {
                if (localMachine)
                {
                    throw new ArgumentException("Remote path relativity was requested but the installation being queried is local.", "relativity");
                }
            }

            // if it happens to refer to the current machine then treat it exactly as local for minimal types
            if (relativity == FolderRelativity.Minimal && !localMachine)
            {
                if (string.Compare(Environment.MachineName, strComputer, true) == 0)
                {
                    localMachine = true;
                }
            }

            // convert it to a UNC version of the path
            if (strFolder != null && !localMachine && relativity != FolderRelativity.Local)
            {
                strFolder = Environment.ExpandEnvironmentVariables(strFolder);

                string strRoot = Path.GetPathRoot(strFolder);
                if (strRoot.Length > 1 && strRoot[1] == ':')
                {
                    strFolder = @"\\" + strComputer + @"\" + strRoot[0] + @"$" + strFolder.Substring(2);
                }
            }

            return strFolder;
        }

        /// <summary>
        /// This function returns the base installation folder of an installation by looing
        /// in the remote computer's registry if available.
        /// </summary>
        /// <param name="strComputer">The DNS name of the computer to contact through remote registry.</param>
        /// <returns>The folder found in the registry of the remote machine or the default installation folder if none found.</returns>
        public static string GetBaseFolder(string strComputer)
        {
            return GetBaseFolder(strComputer, FolderRelativity.Minimal);
        }

        public static string GetBaseFolder(string strComputer, FolderRelativity relativity)
        {
            string strFolder = GetFolder(strComputer, DefaultInstallSubPath, relativity);

            if (null == strFolder)
            {
                strFolder = DefaultProductFolder;
            }

            return Environment.ExpandEnvironmentVariables(strFolder);
        }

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
        };

        /// <summary>
        /// This function returns a logical folder from the root node of a WelleTec installation. Using this
        /// method insulates you against changes in the installation directory which is only accessible via
        /// registry and can differ for any given machine.
        /// </summary>
        /// <param name="strComputer">This is the computer that you want to obtain path information for. It also
        /// specifies which registry we must look in to obtain actual folder data since the folder location is
        /// not guarunteed to be contiguous with known paths in WelleTec.</param>
        /// <param name="folder">The folder that you want the location of.</param>
        /// <returns>The full path to the file requested.</returns>
        public static string GetLogicalFolder(string strComputer, LogicalFolder folder)
        {
            return GetLogicalFolder(strComputer, folder, FolderRelativity.Minimal);
        }

        public static string GetLogicalFolder(string strComputer, LogicalFolder folder, FolderRelativity relativity)
        {
            WelleTec.Tools.Types.Pair[] folderGet = new WelleTec.Tools.Types.Pair[]
            {
                new WelleTec.Tools.Types.Pair(DefaultInstallSubPath,    @"" ),
                new WelleTec.Tools.Types.Pair(@"IMAGE",                 @"Image" ),
                new WelleTec.Tools.Types.Pair(@"SIG",                   @"SIG" ),
                new WelleTec.Tools.Types.Pair(@"PAPERS",                @"PAPERS" ),
                new WelleTec.Tools.Types.Pair(@"FCS",                   @"FCS" ),
                new WelleTec.Tools.Types.Pair(@"BIN",                   @"BIN" ),
                new WelleTec.Tools.Types.Pair(@"OUTGOING",              @"OUTGOING" ),
                new WelleTec.Tools.Types.Pair(@"BFT",                   @"BFT" ),
                new WelleTec.Tools.Types.Pair(@"RFBOARD",               @"RFBOARD" ),
                new WelleTec.Tools.Types.Pair(@"CMDDATA",               @"CMDDATA" ),
                new WelleTec.Tools.Types.Pair(@"Shared Files",          @"Shared Files" ),
                new WelleTec.Tools.Types.Pair(@"PRODINLDIR",            @"production\INL" ),
                new WelleTec.Tools.Types.Pair(@"DATABASE",              @"Database" ),
                new WelleTec.Tools.Types.Pair(@"DOCTRANSPORT",          @"DocTransport" ),
                new WelleTec.Tools.Types.Pair(@"RFAXGATE",     	        @"RFaxGate" ),
           };

            if (folder < 0 || (int)folder >= folderGet.Length)
            {
                throw new ArgumentException("Parameter exceeds the limits of the information table", "folder");
            }

            Types.Pair p = folderGet[(int)folder];
            string strFolder = GetFolder(strComputer, p.Str1, relativity);

            if (strFolder == null)
            {
                string strBase = GetBaseFolder(strComputer, relativity);
                strFolder = Path.Combine(strBase, p.Str2);
            }

            return strFolder;
        }

        #endregion

        #region REGISTRY KEY FUNCTIONS

        public enum ProductID
        {
            WelleTec,   // welletec base product suite installation
            EDC,        // EDC for welletec server installation
            Workflow,   // WelleTec plug-ins for MOSS/WSS workflow integration
            None
        };

        /// <summary>
        /// This function returns the combined registry key strings for the
        /// registry location in the target machine of the WelleTec installation identified by
        /// each strings, with an identifier for the component installed.
        /// </summary>
        /// <param name="strComputer">The DNS name of the computer to contact through remote registry.</param>
        /// <returns>The full registry path, starting with HKEY_CLASSES_ROOT or HKEY_LOCAL_MACHINE.</returns>
        public static string GetBaseRegKey(string strComputer)
        {
            return RegistryUtil.MakeRemotePath(strComputer, DefaultRegKey);
        }

        /// <summary>
        /// This function returns the combined registry key string for HKEY_CLASSES_ROOT in the remote computer.
        /// This include registry values like email type and address.
        /// </summary>
        /// <param name="strComputer">The DNS name of the computer to contact through remote registry.</param>
        /// <returns>The full registry path, starting with HKEY_CLASSES_ROOT or HKEY_LOCAL_MACHINE.</returns>
        public static string GetBaseClassesRegKey(string strComputer)
        {
            return RegistryUtil.MakeRemotePath(strComputer, DefaultClassesRegKey);
        }

        public enum Service
        {
            None = 0,                   // No service to be installed or queried at all
            Server,                     // WelleTec Server service
            Database,                   // WelleTec Database service
            Board,                      // WelleTec long/short Resource (Board) service
            DocTransport,               // WelleTec Doc transport (SecureDocs Host) service
            RPC,                        // WelleTec RPC / File transfer service
            Paging,                     // WelleTec outgoing queue splitter service
            Work,                       // WelleTec work server service
            Gateway,                    // WelleTec email connector service
            Remoting,                   // WelleTec server remoting interface service
            Sync,                       // WelleTec supervisor service
            IsoConv,                    // WelleTec isolation converter service
            AutoReply,                  // WelleTec AutoReply service
            Production,                 // WelleTec Standard Production service
            Install,                    // WelleTec license install tracking service
            Alerting,                   // WelleTec cluster alerting resource service
            SAPConnector,               // WelleTec SAP connector service
            ExchangeConnector,          // WelleTec Exchange connector service
            Mimesend,                   // WelleTec mime send service
            Queue,                      // WelleTec queue service
            PPGAdmin,                   // WelleTec PPG Admin
            PPG,                        // WelleTec PPG framework service
            Archive,                    // WelleTec archival service
            DocFlow,                    // WelleTec DocFlow framework service
            EDCMGR,                     // WelleTec EDC Cluster Manager
            EDCChildMon,                // WelleTec EDC Child Monitor
            EDCConvert,                 // WelleTec EDC Converter
            EDCFileCopy,                // WelleTec EDC File Copier
            EDCGenImage,                // WelleTec EDC Image File Generator
            EDCGenText,                 // WelleTec EDC Text File Generator
            EDCLookUp,                  // WelleTec EDC Recipient LookUp
            EDCParentMon,               // WelleTec EDC Parent Monitor
            EDCSend,                    // WelleTec EDC Fax Sender
            EDCSendStatus,              // WelleTec EDC Send Status Monitor
            EDCGenPCL,                  // WelleTec EDC PCL File Generator
            EDCPrint,                   // WelleTec EDC Printer
            EDCSMTPSender,              // WelleTec EDC SMTP Email Sender
            BostService,                // WelleTec Cantata Boston service
            WFActiveDirectory,          // WelleTec SharePoint Active Recipient Directory Service
            WFEventHandler,             // WelleTec SharePoint Event handling service
            WFSWS,                      // WelleTec SharePoint Service Web Service
            CapaSync,                   // WelleTec CapaSync service
            Exchange2007Connector,      // WelleTec Exchange 2007 connector service
            NumModules
        };

        public static string GetServiceRegKey(string strComputer, Service service, int iInstance)
        {
            if (service >= ProductInfo.Service.NumModules)
            {
                throw new ArgumentOutOfRangeException("service", service, "Service index is too large");
            }

            object oInstance = iInstance;
            if (ProductInfo.Service.Gateway == service && 0 == iInstance)
            {
                oInstance = "";
            }

            return String.Format(String.Format(@"{0}\{1}",
                GetBaseRegKey(strComputer), WelleTecServiceInfos.Descriptors[service].RegKey), oInstance);
        }

        public static string GetServiceRegKey(string strComputer, Service service)
        {
            return GetServiceRegKey(strComputer, service, 0);
        }

        /// <summary>
        /// This function reads a computer name from a value under the base registry key of the
        /// specified computer and returns the base registry key of the computer named there.
        /// </summary>
        /// <param name="strComputer">This is the computer that the registry belongs to.</param>
        /// <param name="strRegKeyOtherComputer">
        /// The name of the registry value that specifies another computer name.
        /// If this value cannot be found, "localhost" is used.
        /// </param>
        /// <returns>
        /// The base registry installation key of the computer named in the registry value.
        /// </returns>
        public static string GetBaseRegKeyIndirect(string strComputer, string strRegKeyOtherComputer)
        {
            string strBaseRegKey = GetBaseRegKey(strComputer);
            string strComputerActual = RegistryUtil.GetValue<string>(strBaseRegKey, strRegKeyOtherComputer, "localhost");

            return RegistryUtil.MakeRemotePath(strComputerActual, DefaultRegKey);
        }

        /// <summary>
        /// This function will convert a local key to a fully qualified network path if you provide the computer name
        /// or convert the registry key to a local one if the computer is null or ".". This function should be called
        /// in order to always make your registry code behave properly in common cases.
        /// </summary>
        /// <param name="computer">The computer to prepare this regkey for. Use null, "." or a machine name.</param>
        /// <param name="regKey">The local or network registry key to mutate to a local or networked key (provided the key isn't already in that state).</param>
        /// <returns>The converted regKey which can be used with WelleTec.Tools.Registry.RegistryUtil class.</returns>
        public static string MakeRegKeyPath(string computer, string regKey)
        {
            if (computer == null)
            {
                computer = String.Empty;
            }

            string strRoot = "\\\\" + computer;
            if (regKey.StartsWith("\\\\"))
            {
                if (!regKey.StartsWith(strRoot))
                {
                    throw new ArgumentException(
                        string.Format("The computer name already in regKey does not match the one specified in computer.\ncomputer=\"{0}\"\nregKey=\"{1}\"",
                    computer, regKey), "computer");
                }
            }
            else
            {
                if (computer != String.Empty)
                {
                    regKey = strRoot + regKey;
                }
            }
            return regKey;
        }

        #endregion

        #region REGISTRY / BRANDING DATA

        /// <summary>
        /// Returns the copyright string of the product.
        /// </summary>
        public static string Copyright { get { return DefaultCopyright; } }

        /// <summary>
        /// Returns the name of the product.
        /// </summary>
        public static string ProductName { get { return DefaultProductName; } }

        /// <summary>
        /// Returns the name of the product in a shortened form.
        /// </summary>
        public static string ProductNameShort { get { return DefaultProductNameShort; } }

        /// <summary>
        /// Access the unique identifier within the local system that allows license 
        /// information to be associated with this particular instance of the WelleTec
        /// suite. It is read from the base registry key of the local machine.
        /// </summary>
        public static string SystemUniqueIdentifier
        {
            get
            {
                return RegistryUtil.GetValue<string>(GetBaseRegKey(String.Empty), "System Identifier", string.Empty);
            }
        }

        #endregion

        #region REGISTRY / DIRECT ACCESS

        /// <summary>
        /// This function obtains a string of data from a remote machine computer, parsing it for
        /// special macros that contain meta information about the installation on that machine.
        /// The $( and ) form of substitution is used by this macro system.
        /// </summary>
        /// <param name="strComputer">The name of the computer in DNS format.</param>
        /// <param name="str">A string embedded with macros. Any Service name can be specified, optionally followed by an
        /// instance number, then a period and the name of a registry value below the service key, such as $(Server.FileFolder).
        /// $(reg.path\value) reads an arbitrary registry value. {DEC:...} is replaced by the decrypted service account password.
        /// </param>
        /// <returns>The string after special substitution has occurred.</returns>
        public static string ExpandServiceMacros(string strComputer, string str)
        {
            // The simplest form of macro references a registry path
            ArrayList matches = Strings.FindMacros(str, macroExpr, 1);
            foreach (WelleTec.Tools.Types.KeyValuePair kvp in matches)
            {
                string macroValue = kvp.Value as string;
                string macroString = kvp.Key as string;

                int n = macroValue.IndexOf('.');
                string value = "";

                // All registry references must have a "Service." section
                if (-1 == n)
                {
                    n = macroValue.Length;
                }
                else
                {
                    value = macroValue.Substring(n + 1);
                }
                string strService = macroValue.Substring(0, n);

                int instance = 0;
                n = strService.IndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' });
                if (n >= 0)
                {
                    instance = Strings.TryParse(strService.Substring(n), 0);
                    strService = strService.Substring(0, n);
                }

                // Map the service instance to a registry key
                string keyName = null;
                Enum en = (Enum)Strings.TryParseEnum(typeof(ProductInfo.Service), strService, true);
                if (null != en)
                {
                    string key = ProductInfo.GetServiceRegKey(strComputer, (ProductInfo.Service)en, instance);
                    keyName = Path.Combine(key, value);
                }
                else if (0 == string.Compare(strService, "reg", true))
                {
                    keyName = value;
                    if (keyName.StartsWith(@"\") == false)
                    {
                        keyName = @"\" + keyName;
                    }
                }

                if (null != keyName)
                {
                    string name = Path.GetFileName(keyName);
                    string path = keyName.Substring(0, keyName.Length - (name.Length + 1));

                    macroValue = RegistryUtil.GetValue<string>(path, name, macroString);

                    str = str.Replace(macroString, macroValue);
                }
            } // for (... each macro string ...)

            // Now find decryption macros
            matches = Strings.FindMacros(str, decryptExpr, 1);
            foreach (WelleTec.Tools.Types.KeyValuePair kvp in matches)
            {
                string macroValue = kvp.Value as string;
                string macroString = kvp.Key as string;

                str = str.Replace(macroString, ProductInfo.DecryptServiceAccountPassword(macroValue));
            }

            return str;
        }

        #endregion

        #region REGISTRY / APPLICATION VERSION

        /// <summary>
        /// Determines the version of the WelleTec server on the specified computer.
        /// </summary>
        /// <param name="computer">Which computer to obtain version from.</param>
        /// <returns>A
        /// <see cref="Version">Version</see></returns>
        public static Version GetInstalledVersion(string computer)
        {
            Version version = null;
            try
            {
                if (IsExchConnectorInstalled(computer))
                {
                    string localInstallDir = "";
                    string remoteKey = RegistryUtil.MakeRemotePath(computer, InstallSettingsKey);
                    localInstallDir = RegistryUtil.GetValue(remoteKey, "InstallFolder", @"c:\program files\welletec");
                    version = new Version(System.Diagnostics.FileVersionInfo.GetVersionInfo(System.IO.Path.Combine(ToComputerPath(computer, localInstallDir), @"RFaxGate\RFaxGate.exe")).ProductVersion);
                }
                else if (IsExch2007ConnectorInstalled(computer))
                {
                    // New version stuff to read.
                    string localInstallDir = IsLocalComputer(computer)
                        ? RegUtilx64.GetValue_x64(@"SOFTWARE\WelleTec\Install", InstallTestValue, @"c:\program files\welletec")
                        : ToComputerPath(computer, RegistryUtil.GetValue<string>(RegistryUtil.MakeRemotePath(computer, InstallKey), InstallTestValue, @"c:\program files\welletec"));
                    version = new Version(System.Diagnostics.FileVersionInfo.GetVersionInfo(Path.Combine(localInstallDir, @"Exchange2007\RFExchConn.exe")).ProductVersion);

                    // 9.4.1 didn't supply a connector version. It
                    // was given a special one:
                    Version special = new Version(9, 4, 1, 219);
                    if (special.Equals(version))
                    {
                        version = new Version(9, 4, 1, 0);
                    }
                    else
                    {
                        string rev = version.Revision.ToString();
                        version = new Version(version.Major, version.Minor, version.Build, int.Parse(rev.Substring(0, 1)));
                    }
                }
                else if (IsInstalled(computer))
                {
                    string remoteKey = RegistryUtil.MakeRemotePath(computer, DefaultRegKey);
                    if (IsClientOnlyInstall(computer))
                    {
                        // Have to use rfwin32.dll as a template here. It does not have the WelleTec reg path.
                        string clientDllPath = Path.Combine(GetBaseFolder(computer), @"Shared Files\rfwin32.dll");
                        Version versionBase = new Version(System.Diagnostics.FileVersionInfo.GetVersionInfo(clientDllPath).ProductVersion);
                        int iHotfix = RegistryUtil.GetValue(remoteKey, "Hotfix", 0);

                        int iResetValue = RegistryUtil.GetValue(remoteKey, "FP1HotfixResetValue", 0);
                        if (versionBase.Major == 9 && versionBase.Minor == 3 && versionBase.Build == 1 && iResetValue == 0)
                        {
                            // This is brand spanking new and nobody here has done the hotfix yet
                            iHotfix = 0;
                        }
                        version = new Version(versionBase.Major, versionBase.Minor, versionBase.Build, iHotfix);

                        if (version.Major == 9 && version.Minor == 3 && version.Build == 2)
                        {
                            // There will never be an update to rfwin32.dll so we have to check
                            // the 9.3.2 FP2 registry equivalent hotfix to rfwin32.dll as a standin.
                            version = new Version(version.Major, version.Minor, version.Build,
                                RegistryUtil.GetValue(remoteKey, "93FP2Hotfix", 0));
                        }
                    }
                    else
                    {
                        int iMajor = RegistryUtil.GetValue(remoteKey, "Version", 0);
                        int iMinor = RegistryUtil.GetValue(remoteKey, "MinorVersion", 0);

                        // The following works around a problem in the installer.
                        // Since we can't release a new client like that, we have to fix the minor version
                        // like this if it is more than 40 which implies at least 0x40 minor version.
                        if (iMinor > 40)
                            iMinor = iMinor / 16;

                        int iMajorSP = RegistryUtil.GetValue(remoteKey, "Service Pack", 0);
                        int iMajorHotfix = RegistryUtil.GetValue(remoteKey, "Hotfix", 0);

                        int iResetValue = RegistryUtil.GetValue(remoteKey, "FP1HotfixResetValue", 0);
                        if (iMajor == 9 && iMinor == 3 && iMajorSP == 1 && iResetValue == 0)
                        {
                            // This is brand spanking new and nobody here has done the hotfix yet
                            iMajorHotfix = 0;
                        }

                        version = new Version(iMajor, iMinor, iMajorSP, iMajorHotfix);

                        if (version.Major == 9 && version.Minor == 3 && version.Build == 2)
                        {
                            // There will never be an update to rfwin32.dll so we have to check
                            // the 9.3.2 FP2 registry equivalent hotfix to rfwin32.dll as a standin.
                            version = new Version(version.Major, version.Minor, version.Build,
                                RegistryUtil.GetValue(remoteKey, "93FP2Hotfix", 0));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                EzTrace.GeneralTrace.Info(string.Format("ProductInfo.GetInstalledVersion: Unable to obtain WelleTec version: {0}", e.Message));
            }

            return version;
        }

        public static string GetVersionNice(Version ver)
        {
            return GetVersionFormatted(ver, false);
        }

        /// <summary>
        /// Converts a 4 member version record into a packed format string
        /// For example: 9.3.1.3 will be converted into 93FP1Hotfix3
        /// </summary>
        /// <param name="ver"></param>
        /// <returns></returns>
        public static string GetVersionPacked(Version ver)
        {
            return GetVersionFormatted(ver, true);
        }

        public static string GetVersionFormatted(Version ver, bool packed)
        {
            StringBuilder formatted = new StringBuilder();
            formatted.Append(ver.Major);
            if (false == packed)
            {
                formatted.Append(".");
            }

            formatted.Append(ver.Minor.ToString("x")); // this is expected to be lower case hex
            if (ver.Build > 0)
            {
                if (false == packed)
                {
                    formatted.Append(" ");
                }

                formatted.Append("FP");
                formatted.Append(ver.Build);
            }
            if (ver.Revision > 0)
            {
                if (false == packed)
                {
                    formatted.Append(" ");
                }

                formatted.Append("Hotfix");
                formatted.Append(ver.Revision);
            }
            return formatted.ToString();
        }

        /// <summary>
        /// Returns a list of the 62 (alphanumeric) characters which can be considered
        /// valid for a WelleTec serial number. Serial numbers are considered invalid
        /// unless the string is at least 8 characters long. Serial numbers are upper
        /// and lower case sensitive.
        /// </summary>
        /// <returns>A string of valid serial number characters.</returns>
        public static string ValidSerialChars { get { return "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789"; } }

        /// <summary>
        /// Checks a user provided serial number to see whether or not it is valid
        /// based on the criteria provided in the ValidSerialChars property.
        /// </summary>
        /// <param name="serial">The string to validate as a serial number</param>
        /// <returns>True if valid, otherwise false.</returns>
        public static bool IsValidSerial(string serial)
        {
            bool bValid = false;
            if (null != serial && serial.Length >= 8)
            {
                foreach (char c in serial)
                {
                    if (-1 == ValidSerialChars.IndexOf(c))
                    {
                        return false;
                    }
                }

                bValid = true;
            }

            return bValid;
        }

        private static bool IsLocalComputer(string strComputer)
        {
            return string.IsNullOrEmpty(strComputer) ||
                string.Compare(strComputer, "localhost", true) == 0 ||
                string.Compare(strComputer, Environment.MachineName, true) == 0;
        }

        private static string ToComputerPath(string strComputer, string strPath)
        {
            if (IsLocalComputer(strComputer))
            {
                return strPath;
            }

            string strRoot = Path.GetPathRoot(strPath);
            if (strRoot.Length > 1 && strRoot[1] == ':')
            {
                strPath = @"\\" + strComputer + @"\" + strRoot[0] + @"$" + strPath.Substring(2);
            }
            return strPath;
        }

        /// <summary>
        /// This is used to check to see if the component WelleTec and Exchange Connector has been installed
        /// on the specified server machine.
        /// </summary>
        /// <param name="strComputer">DNS name of the server in question or all blank for the current machine.</param>
        /// <returns>True if installed, false if not.</returns>
        public static bool IsExchConnectorInstalled(string strComputer)
        {
            bool bInstalled = false;

            string strKey = RegistryUtil.MakeRemotePath(strComputer, InstallSettingsKey);

            try
            {
                string strInstallFolder = RegistryUtil.GetValue<string>(strKey, "InstallFolder", @"c:\program files\welletec");
                bInstalled = File.Exists(Path.Combine(ToComputerPath(strComputer, strInstallFolder), @"RFaxGate\RFaxGate.exe"));
            }
            catch (Exception e)
            {
                EzTrace.GeneralTrace.Info(string.Format("ProductInfo.IsExchConnectorInstalled: Could not access registry key {0}.  Details: {1}", strKey, e.Message));
            }

            return bInstalled;
        }

        /// <summary>
        /// This is used to check to see if the WelleTec Exchange 2007 Connector has been installed
        /// on the specified machine.
        /// </summary>
        /// <param name="strComputer">DNS name of the server in question or all blank for the current machine.</param>
        /// <returns>True if installed, false if not.</returns>
        public static bool IsExch2007ConnectorInstalled(string strComputer)
        {
            bool bInstalled = false;

            string strKey = RegistryUtil.MakeRemotePath(strComputer, InstallKey);

            try
            {
                string strInstallFolder = IsLocalComputer(strComputer)
                    ? RegUtilx64.GetValue_x64(@"SOFTWARE\WelleTec\Install", InstallTestValue, @"c:\program files\welletec")
                    : ToComputerPath(strComputer, RegistryUtil.GetValue<string>(strKey, InstallTestValue, @"c:\program files\welletec"));
                bInstalled = File.Exists(Path.Combine(strInstallFolder, @"Exchange2007\RFExchConn.exe"));
            }
            catch (Exception e)
            {
                EzTrace.GeneralTrace.Info(string.Format("ProductInfo.IsExch2007ConnectorInstalled: Could not access registry key {0}.  Details: {1}", strKey, e.Message));
            }

            return bInstalled;
        }

        /// <summary>
        /// This is used to check to see if the welletec suite of software had been installed on the remote computer
        /// or machine.
        /// </summary>
        /// <param name="strComputer">The name of the remote computer being checked.</param>
        /// <returns>True if installed, false if not.</returns>
        public static bool IsInstalled(string strComputer)
        {
            bool bInstalled = false;

            string strKey = RegistryUtil.MakeRemotePath(strComputer, InstallSettingsKey);

            try
            {
                bInstalled = RegistryUtil.Exists(strKey, "InstallFolder");

                if (!bInstalled)
                {
                    bInstalled = IsExch2007ConnectorInstalled(strComputer);
                }
            }
            catch (Exception e)
            {
                EzTrace.GeneralTrace.Info(string.Format("ProductInfo.IsInstalled: Could not access registry key {0}.  Details: {1}", strKey, e.Message));
            }

            return bInstalled;
        }

        /// <summary>
        /// This function returns a boolean flag indicating whether or not the installation is a "Client Only"
        /// or "Workstation Only" instance of the WelleTec suite. The determination is made by checking for the
        /// presence or absence of the Version and RFExchConn registry values directly under HKLM\Software\Welletec.
        /// </summary>
        /// <returns>
        /// True if the installation is "Client Only", false otherwise.
        /// </returns>
        public static bool IsClientOnlyInstall(string strComputer)
        {
            bool bIsClientOnly = false;

            if (IsInstalled(strComputer))
            {
                string strFaxInstallKey = MakeRegKeyPath(strComputer, DefaultRegKey);
                if (false == RegistryUtil.Exists(strFaxInstallKey, "Version") &&
                     false == RegistryUtil.Exists(strFaxInstallKey, "RFExchConn"))
                {
                    bIsClientOnly = true;
                }
                else
                {
                    bIsClientOnly = false;
                }
            }

            return bIsClientOnly;
        }

        /// <summary>
        /// This function returns a boolean flag indicating whether or not the installation is a  
        /// "Server" instance of the WelleTec suite. The determination is made by checking for the
        /// presence of the Version registry subkey directly under HKLM\Software\Welletec.  
        /// </summary>
        /// <returns>
        /// True if the installation is a server installation, false otherwise.
        /// </returns>
        public static bool IsServerInstall(string computer)
        {
            bool serverInstall = false;

            if (IsInstalled(computer))
            {
                string faxInstallKey = MakeRegKeyPath(computer, DefaultRegKey);
                if (RegistryUtil.Exists(faxInstallKey, "Version") == true)
                {
                    serverInstall = true;
                }
            }

            return serverInstall;
        }

        /// <summary>
        /// This enumeration describes the possible bit values returned by the QueryInstalledComponents method.
        /// </summary>
        [Flags]
        public enum WelleTecComponents
        {
            None = 0,
            Server = 0x00001,
            WorkServer = 0x00002,
            DocTransport = 0x00004,
            WebApps_WebEFM = 0x00008,
            WebApps_WebClient = 0x00010,
            WebApps_SOAPServer = 0x00020,
            WebApps_SecureDocsIIS = 0x00040,
            WebApps_JAVAXML = 0x00080,
            WebApps_Any = WebApps_JAVAXML | WebApps_SecureDocsIIS | WebApps_SOAPServer | WebApps_WebClient | WebApps_WebEFM,//0x000F8
            Client_EFM = 0x00100,
            Client_FUW = 0x00200,
            Client_PRN = 0x00400,
            Client_OUT = 0x00800,
            Client_MAP = 0x01000,
            Client_VIM = 0x02000,
            Client_ARC = 0x04000,
            Client_Any = Client_PRN | Client_OUT | Client_MAP | Client_EFM | Client_VIM | Client_ARC | Client_FUW,//0x7F00
            ExchangeConnector = 0x08000,
            EDC = 0x10000,
            CantataBostonHost = 0x20000,
            Hardware = 0x40000,
            Admin_Utilities = 0x80000,
            Exchange2007Connector = 0x100000,
            All = WelleTecComponents.Client_Any | WelleTecComponents.WebApps_Any | WelleTecComponents.DocTransport | WelleTecComponents.Server | WelleTecComponents.WorkServer
                | WelleTecComponents.ExchangeConnector | WelleTecComponents.EDC | WelleTecComponents.CantataBostonHost | WelleTecComponents.Hardware | WelleTecComponents.Exchange2007Connector
        };

        /// <summary>
        /// This enumeration describes the possible bit values returned by the GetInstalledFeaturesFromMSI method.
        /// </summary>
        [Flags]
        public enum WelleTecMSIFeatures : long
        {
            Client = 0x00000,
            WelleTec = 0x00000001,
            Server_Resources = 0x00000002,
            Server_Res_NA = 0x00000004,
            SqlScripts = 0x00000008,
            SqlScripts_NA = 0x00000010,
            Server = 0x00000020,
            Server_Bin = 0x00000040,
            SQLServer = 0x00000080,
            EFM = 0x00000100,
            FaxUtil = 0x00000200,
            WebEFM = 0x00000400,
            IIS = 0x00000800,
            RWA = 0x00001000,
            VIMPrinter = 0x00002000,
            /// <summary>
            /// Obsolete feature value.
            /// </summary>
            SecureDocsIIS = 0x00001000 | VIMPrinter,
            SOAPServer = 0x00008000,
            RemoteServices = 0x00010000,
            RemoteWorkserver = 0x00020000,
            RemoteAlerting = 0x00040000,
            Print_Driver = 0x00080000,
            PPG = 0x00100000,
            Outlook = 0x00200000,
            JavaXML = 0x00400000,
            MAPIPrinter = 0x00800000,
            RemoteBoardserver = 0x01000000,
            Paperport = 0x02000000,
            AutoReply = 0x04000000,
            Connectors = 0x08000000,
            Exchange2000 = 0x10000000,
            Exch2KConnector = 0x20000000,
            Exch2KMMC = 0x40000000,
            Admin_Utilities = (long)((ulong)0x80000000)
        };

        /// <summary>
        /// Queries the installed components on the machine using both MSI features where installed and
        /// countercheck where files are expected to be in the registry. At some point the countercheck
        /// will be removed as the MSI technology becomes more reliable.
        /// </summary>
        /// <param name="computer">The name of the machine to access.</param>
        /// <returns>WelleTec component information.</returns>
        public static WelleTecComponents QueryInstalledComponents(string computer)
        {
            WelleTecComponents flags = WelleTecComponents.None;

            if (IsInstalled(computer))
            {
                WelleTecServiceInfos rfsvcs = new WelleTecServiceInfos(computer);

                if (rfsvcs.WelleTecServer.Exists())
                {
                    flags |= WelleTecComponents.Server;
                }
                if (rfsvcs.WelleTecEDCManager.Exists())
                {
                    flags |= WelleTecComponents.EDC;
                }
                if (rfsvcs.WelleTecDocTransport.Exists())
                {
                    flags |= WelleTecComponents.DocTransport;
                }

                // the following block assumes if there is no faxdb on the system, this install is a standalone workstation which will have no services
                if (rfsvcs.WelleTecFaxDb.Exists())
                {
                    flags |= WelleTecComponents.Server;
                }

                if (rfsvcs.WelleTecWorkServer1.Exists() ||
                    rfsvcs.WelleTecWorkServer2.Exists() ||
                    rfsvcs.WelleTecWorkServer3.Exists() ||
                    rfsvcs.WelleTecWorkServer4.Exists() ||
                    rfsvcs.WelleTecWorkServer5.Exists() ||
                    rfsvcs.WelleTecWorkServer6.Exists() ||
                    rfsvcs.WelleTecWorkServer7.Exists() ||
                    rfsvcs.WelleTecWorkServer8.Exists() ||
                    rfsvcs.WelleTecWorkServer9.Exists() ||
                    rfsvcs.WelleTecWorkServerA.Exists() ||
                    rfsvcs.WelleTecWorkServerB.Exists() ||
                    rfsvcs.WelleTecWorkServerC.Exists() ||
                    rfsvcs.WelleTecWorkServerD.Exists() ||
                    rfsvcs.WelleTecWorkServerE.Exists() ||
                    rfsvcs.WelleTecWorkServerF.Exists())
                {
                    flags |= WelleTecComponents.WorkServer;
                }

                {
                    string folder = GetBaseFolder(computer);

                    // Universal approach (sufficient in most cases)
                    Dictionary<string, WindowsInstaller.MsiFeatureState> feat
                        = ProductInfo.GetInstalledFeaturesFromMSI();

                    // Iterate through the installed features to convert and OR them into
                    // a single consolidated flags variable.
                    foreach (KeyValuePair<string, WindowsInstaller.MsiFeatureState> pair
                        in feat)
                    {
                        if (pair.Key == WelleTecMSIFeatures.EFM.ToString()) flags |= WelleTecComponents.Client_EFM;
                        if (pair.Key == WelleTecMSIFeatures.FaxUtil.ToString()) flags |= WelleTecComponents.Client_FUW;
                        if (pair.Key == WelleTecMSIFeatures.Print_Driver.ToString()) flags |= WelleTecComponents.Client_PRN;
                        if (pair.Key == WelleTecMSIFeatures.Outlook.ToString()) flags |= WelleTecComponents.Client_OUT;
                        if (pair.Key == WelleTecMSIFeatures.MAPIPrinter.ToString()) flags |= WelleTecComponents.Client_MAP;
                        if (pair.Key == WelleTecMSIFeatures.VIMPrinter.ToString()) flags |= WelleTecComponents.Client_VIM;
                        if (pair.Key == WelleTecMSIFeatures.AutoReply.ToString()) flags |= WelleTecComponents.Client_ARC;
                        if (pair.Key == WelleTecMSIFeatures.WebEFM.ToString()) flags |= WelleTecComponents.WebApps_WebEFM;
                        if (pair.Key == WelleTecMSIFeatures.RWA.ToString()) flags |= WelleTecComponents.WebApps_WebClient;
                        if (pair.Key == WelleTecMSIFeatures.SecureDocsIIS.ToString()) flags |= WelleTecComponents.WebApps_SecureDocsIIS;
                        if (pair.Key == WelleTecMSIFeatures.SOAPServer.ToString()) flags |= WelleTecComponents.WebApps_SOAPServer;
                        if (pair.Key == WelleTecMSIFeatures.JavaXML.ToString()) flags |= WelleTecComponents.WebApps_JAVAXML;
                        if (pair.Key == WelleTecMSIFeatures.Admin_Utilities.ToString()) flags |= WelleTecComponents.Admin_Utilities;
                    }

                    // Special case for Exchange Gateway
                    if (File.Exists(Path.Combine(folder, @"RFaxGate\RFaxGate.exe")))
                    {
                        flags |= WelleTecComponents.ExchangeConnector;
                    }

                    if (IsExch2007ConnectorInstalled(computer))
                    {
                        flags |= WelleTecComponents.Exchange2007Connector;
                    }
                }

                if (rfsvcs.CantataBostonHost.Exists())
                {
                    flags |= WelleTecComponents.CantataBostonHost;
                }

                {
                    string file = Path.Combine(GetLogicalFolder(computer, LogicalFolder.RFBoard), @"Voices\010.vox");

                    if (File.Exists(file))
                    {
                        flags |= WelleTecComponents.Hardware;
                    }
                }
            }

            return flags;
        }

        /// <summary>
        /// Fetch the installed features list from the Windows Installer
        /// </summary>
        /// <returns></returns>
        /// <remarks>This always queries the in-process Windows Installer, so local machine only features are valid</remarks>
        public static Dictionary<string, WindowsInstaller.MsiFeatureState> GetInstalledFeaturesFromMSI()
        {
            Dictionary<string, WindowsInstaller.MsiFeatureState> features = new Dictionary<string, WindowsInstaller.MsiFeatureState>();

            try
            {
                using (MsiHelper helper = MsiHelper.Instance)
                {
                    // Go through the product guids first.
                    string[] products = { "{10EC28ED-CF34-4484-BE46-20D4E5631FE0}", "{E60146B0-C083-47BE-BD6B-EFA57AC8D9B1}" };
                    foreach (string productGuid in products)
                    {
                        MsiProductState state = helper.QueryProductState(productGuid);

                        if (state == MsiProductState.InstalledForCurrentUser)
                        {
                            // Get all installed features
                            string[] installedFeatures = helper.EnumFeatures(ProductInfo.DefaultProductName, productGuid);
                            for (int i = 0; i < installedFeatures.Length; ++i)
                            {
                                MsiFeatureState featureState = helper.QueryFeatureState(productGuid, installedFeatures[i]);
                                if (featureState == MsiFeatureState.Local)
                                {
                                    features.Add(installedFeatures[i], featureState);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                features.Clear();
            }

            return features;
        }

        private static ushort FCPHelp1(char c)
        {
            return (ushort)(c > '9' ? c - 'A' + 10 : c - '0');
        }

        /// <summary>
        /// Decrypts a service account password from the provided encrypted string.
        /// This function will parse out old and new 16-bit encrypted strings automatically.
        /// </summary>
        /// <param name="strEncPassword">The Encrypted Service Account Password as checked
        /// out from the system registry of a WelleTec machine.</param>
        /// <returns>String containing unencrypted service account password.</returns>
        public static string DecryptServiceAccountPassword(string strEncPassword)
        {
            StringBuilder strTheirScrambled = new StringBuilder(ENCRYPT_PASSWORD_LIMIT + 1);
            StringBuilder strMyClear = new StringBuilder(NT_PASSWORD_SIZE_LIMIT + 1);

            // Empty string, nothing to scramble or unscramble.
            if (strEncPassword.Length <= 0)
                return strEncPassword;

            if (strEncPassword.Length == OLD_ENCRYPT_PASSWORD_LIMIT)
            {
                strTheirScrambled.Append(strEncPassword);

                int k, i;
                ushort w;
                for (i = k = 0; i < 22; i++)
                {
                    w = (ushort)(FCPHelp1(strTheirScrambled[k++]) << 12);
                    w |= (ushort)(FCPHelp1(strTheirScrambled[k++]) << 8);
                    w |= (ushort)(FCPHelp1(strTheirScrambled[k++]) << 4);
                    w |= FCPHelp1(strTheirScrambled[k++]);

                    w = (ushort)((w ^ 0xfccf) & 0x00ff);
                    strMyClear.Append((char)((w >> 4) | ((w & 0xf) << 4)));
                }

                w = (ushort)(FCPHelp1(strTheirScrambled[88]) << 12);
                w |= (ushort)(FCPHelp1(strTheirScrambled[89]) << 8);
                w |= (ushort)(FCPHelp1(strTheirScrambled[90]) << 4);
                w |= FCPHelp1(strTheirScrambled[91]);

                w ^= 0x6900;

                if (w < strMyClear.Length)
                {
                    strMyClear.Length = w;
                    return strMyClear.ToString();
                }
                else
                {
                    return strEncPassword;
                }
            }
            else
            {
                strTheirScrambled.Append(strEncPassword);

                int k, i;
                ushort w;
                for (i = k = 0; i < 126; i++)
                {
                    w = (ushort)(FCPHelp1(strTheirScrambled[k++]) << 12);
                    w |= (ushort)(FCPHelp1(strTheirScrambled[k++]) << 8);
                    w |= (ushort)(FCPHelp1(strTheirScrambled[k++]) << 4);
                    w |= FCPHelp1(strTheirScrambled[k++]);

                    w = (ushort)((w ^ 0xfccf) & 0x00ff);
                    strMyClear.Append((char)((w >> 4) | ((w & 0xf) << 4)));
                }

                w = (ushort)(FCPHelp1(strTheirScrambled[504]) << 12);
                w |= (ushort)(FCPHelp1(strTheirScrambled[505]) << 8);
                w |= (ushort)(FCPHelp1(strTheirScrambled[506]) << 4);
                w |= FCPHelp1(strTheirScrambled[507]);

                w ^= 0xd100;

                if (w < strMyClear.Length)
                {
                    strMyClear.Length = w;
                    return strMyClear.ToString();
                }
                else
                {
                    return strEncPassword;
                }
            }
        }

        /// <summary>
        /// Encrypts a plain text password with a pseudo random seed value.
        /// </summary>
        /// <param name="strPassword">The clear text password to convert.</param>
        /// <returns>An encrypted password value.</returns>
        public static string EncryptServiceAccountPassword(string strPassword)
        {
            StringBuilder strTheirScrambled = new StringBuilder(ENCRYPT_PASSWORD_LIMIT + 1);
            ushort[] usPasswordBuff = new ushort[NT_PASSWORD_SIZE_LIMIT];
            ushort usOffset;
            ushort usInsert;
            int j = 0;
            ushort w5FF0 = 0x5300;
            int iRand = (int)DateTime.Now.Ticks;

            for (usOffset = 0; usOffset < usPasswordBuff.Length; usOffset++)
            {
                usPasswordBuff[usOffset] = (ushort)iRand;
            }

            usPasswordBuff[126] = (ushort)strPassword.Length;
            for (usOffset = 0; j < strPassword.Length; j++)
            {
                char cVal = strPassword[j];
                usInsert = (ushort)(w5FF0 | ((cVal & 0xF) << 4) | ((byte)cVal >> 4));
                w5FF0 += 0x100;
                usPasswordBuff[usOffset++] = (ushort)(usInsert ^ 0xfccf);
            }

            for (; usOffset < usPasswordBuff.Length; usOffset++)
            {
                usPasswordBuff[usOffset] ^= w5FF0;
                w5FF0 += 0x100;
            }

            for (usOffset = 0; usOffset < usPasswordBuff.Length; usOffset++)
            {
                strTheirScrambled.AppendFormat("{0:X4}", usPasswordBuff[usOffset]);
            }
            return strTheirScrambled.ToString();
        }

        /// <summary>
        /// Identifies what values to query for a particular service when it's credentials are
        /// requested.
        /// </summary>
        /// <param name="computer">The computer which you want the information for.</param>
        /// <param name="service">The target service</param>
        /// <param name="key">Out parameter for the registry key</param>
        /// <param name="userValueName">Out parameter the user name registry subvalue</param>
        /// <param name="passwordValueName">Out parameter the password registry subvalue</param>
        internal static void GetServiceCredentialsValueNames(string computer,
            Service service, out string key, out string userValueName,
            out string passwordValueName)
        {
            // Verify inputs. Note that desktop keys are not secure in this fashion, this is only
            // for services.
            if (service >= Service.NumModules)
            {
                throw new ArgumentOutOfRangeException("service", service,
                    string.Format("The service parameter value \"{0}\" is out of the range supported", service));
            }

            string svcKey = WelleTecServiceInfos.Descriptors[service].ServiceAccountPrefix;
            if (null == svcKey)
            {
                throw new NotSupportedException(
                    string.Format("The service \"{0}\" is not supported for credentials storage", service));
            }

            // If it contains $(ServiceKey) the credentials are stored below the service key,
            // otherwise as an account / password value pair.
            key = Path.GetDirectoryName(svcKey);
            string valueName = Path.GetFileName(svcKey);
            if (svcKey.Contains("$(ServiceKey)"))
            {
                key = key.Replace("$(ServiceKey)", GetServiceRegKey(computer, service, 0));
                userValueName = valueName;
                passwordValueName = null;
            }
            else
            {
                key = RegistryUtil.MakeRemotePath(computer, key);
                userValueName = valueName + " Account";
                passwordValueName = valueName + " Password";
            }
        }

        /// <summary>
        /// Gets the service credentials for the given service. Produces a reliable credential for local system if
        /// one has not been specified but needs one.
        /// </summary>
        /// <param name="strComputer">The target computer</param>
        /// <param name="service">The service to query for service account information.</param>
        /// <returns>The credentials read from the registry, with the password decrypted as neccessary.
        /// A user account with an empty user name is returned as ServiceAccount.LocalSystem.
        /// </returns>
        public static ServiceCredentials GetServiceCredentials(string strComputer, Service service)
        {
            // Some services read their credentials from well known registry locations, so those are
            // queried directly.
            var csc = new ServiceCredentials();

            string key, userValueName, passwordValueName;
            GetServiceCredentialsValueNames(strComputer, service,
                out key, out userValueName, out passwordValueName);

            if (null == passwordValueName)
            {
                csc.Load(key, userValueName, false);
            }
            else
            {
                // Read the user / password directly from the registry and decrypt the password.
                csc.UsernameResolved = RegistryUtil.GetValue<string>(key, userValueName, string.Empty);
                csc.Password = RegistryUtil.GetValue<string>(key, passwordValueName, string.Empty);
                csc.Password = DecryptServiceAccountPassword(csc.Password);
            }

            //  A user account with an empty username means the local system account.
            if (ServiceAccount.User == csc.Auth && csc.Username.Length == 0)
            {
                csc.Auth = ServiceAccount.LocalSystem;
            }

            return csc;
        }

        /// <summary>
        /// Sets the service credentials for the given service based on a credential object passed
        /// as a parameter.
        /// </summary>
        /// <param name="strComputer">The computer provided credentils will be set on.</param>
        /// <param name="service">The service that needs modified.</param>
        /// <param name="creds">The ServiceCredentials object containing the credentials to be used.</param>
        public static void SetServiceCredentials(string strComputer, Service service, ServiceCredentials creds)
        {
            string key, userValueName, passwordValueName;
            GetServiceCredentialsValueNames(strComputer, service,
                out key, out userValueName, out passwordValueName);

            if (null == passwordValueName)
            {
                creds.Save(key, userValueName, false, false);
            }
            else
            {
                // Store the user name and the encrypted password directly in the registry.
                string passwordEncrypted = EncryptServiceAccountPassword(creds.PasswordResolved);
                RegistryUtil.SetValue(key, userValueName, creds.UsernameResolved);
                RegistryUtil.SetValue(key, passwordValueName, passwordEncrypted);
            }
        }

        /// <summary>
        /// Fetches the server guid value from the base registry key for WelleTec.
        /// </summary>
        /// <param name="computer">The computer to fetch server guid from.</param>
        /// <returns>The server guid. Throws an exception on error. Error is ArgumentException
        /// if the system is misconfigured and does not have a VALID Server Guid in it.</returns>
        /// <exception cref="System.ArgumentException" />
        public static Guid GetServerGuid(string computer)
        {
            string guidStr = RegistryUtil.GetValue(ProductInfo.GetBaseRegKey(computer) + @"\FaxServer", "ServerGUID", string.Empty);
            if (guidStr == string.Empty)
            {
                throw new ArgumentException(
                    string.Format("The computer '{0}' does not appear to be a valid WelleTec server, or permissions are preventing access to its registry.",
                    computer));
            }
            try
            {
                Guid serverGuid = new Guid(guidStr);
                return serverGuid;
            }
            catch (System.Exception)
            {
                // nada.
            }

            throw new ArgumentException(string.Format("The computer '{0}' is configured with an invalid WelleTec Server GUID.", computer));
        }

        /// <summary>
        /// Fetches the multi-server cluster guid from the registry of a WelleTec system.
        /// </summary>
        /// <param name="computer">The computer that you are querying for this information.</param>
        /// <returns>The cluster guid string, or an empty string if none is configured.</returns>
        public static string GetClusterGuid(string computer)
        {
            string clusterGuid = RegistryUtil.GetValue(ProductInfo.GetBaseRegKey(computer) + @"\Cluster", "ClusterGUID", string.Empty);
            if (string.IsNullOrEmpty(clusterGuid))
            {
                clusterGuid = string.Empty;
            }

            return clusterGuid;
        }

        #endregion
    }
}
