/*
 * Reads and writes the Outlook extension's settings in the registry and uses them to decide
 * whether the client is set up and can reach a WelleTec server. ReadRegistryKey searches the
 * per-user key first and then several machine-wide keys. Any server name it finds machine-wide is
 * copied back into the per-user key through WriteRegistryKey. SystemIsConfigured only inspects
 * stored values. ConfigureSystemDefault seeds default NT-auth settings and opens a
 * WelleTecServerConnection, which reads the same keys itself. It maps the outcome to a
 * ConnectionState and may store or clear ServerName.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using Microsoft.Win32;
using WelleTec.Api.Client;
using WelleTec.Api.Common;

namespace Outlook2010Tools
{
    public static class OutlookRegistryInfo
    {
        public enum WelletecEmailProperties
        {
            RFFaxServerName,
            RFBI1,
            RFBI2
        }

        /// <summary>
        /// Outcome reported by ConfigureSystemDefault; Failedtologin is its starting value and is
        /// returned whenever no other case applies.
        /// </summary>
        public enum ConnectionState
        {
            Success,
            Oldserver,
            Emptyservername,
            Failedtologin,
            SMTPNotEnabled
        }

        /// <summary>
        /// Per-user settings key; it is the first place ReadRegistryKey looks and the only key
        /// WriteRegistryKey changes.
        /// </summary>
        private const string OUTLOOKBASEKEY = @"Software\WelleTec Client\OutlookExtension";
        /// <summary>
        /// Consulted only for names containing Server, with Server0Name as the fallback value
        /// inside it.
        /// </summary>
        private const string LM64FUW32KEY = @"Software\Wow6432Node\WelleTec Client\FUW32";
        private const string OUTLOOKLM64BASEKEY = @"Software\Wow6432Node\WelleTec Client\OutlookExtension";
        /// <summary>
        /// The install settings keys are tried last, the Wow6432Node one first; for server lookups
        /// their WelleTecServerName value takes precedence over the requested name. GetInstallPath
        /// reads InstallFolder from them in the same order.
        /// </summary>
        private const string LM32BASEKEY = @"Software\WelleTec\Install\Settings";
        private const string LM64BASEKEY = @"Software\Wow6432Node\WelleTec\Install\Settings";
        /// <summary>
        /// Minimum server version ConfigureSystemDefault accepts; a connected server reporting less
        /// is treated as Oldserver.
        /// </summary>
        private const uint TenFive = 2641; 

        /// <summary>
        /// Returns the first non-empty value of keyName from up to five locations, and never null:
        /// missing or unreadable values become empty so the search moves on.
        /// </summary>
        public static string ReadRegistryKey(string keyName)
        {
            //first try HKCU RegKey and next try HKLM
            // Because outlook runs in 64bit and HKLM RegKey's need to be read in 64bit mode.
            // 32bit must be added for Outlook to read the keys.
            // Check in HKCU version.
            string RetVal = string.Empty;
            RegistryKey MainKey = null;
            int i = 0;

            // The loop stops as soon as RetVal is non-empty, so earlier locations win; i ends one
            // past the index that produced the value.
            for (i = 0; i < 5 && RetVal == string.Empty; i++)
            {
                if (i == 0)
                {
                    // Every location is opened through the 32-bit registry view.
                    MainKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32).OpenSubKey(OUTLOOKBASEKEY);
                }
                // Next try LM64 version
                else if (i == 1)
                {
                    MainKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(OUTLOOKLM64BASEKEY);
                }
                else if (i == 2)
                {
                    // Only server names consult the FUW32 key.
                    if (keyName.Contains("Server"))
                        MainKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(LM64FUW32KEY);
                }
                else if (i == 3)
                {
                    MainKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(LM64BASEKEY);
                }
                else
                {// try LM Version
                    MainKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(LM32BASEKEY);
                }

                try
                {
                    if (MainKey != null)
                    {
                        if (keyName.Contains("Server"))
                        {
                            // In the install settings the server is stored as WelleTecServerName,
                            // so that value wins over the requested name; continue skips the
                            // lookup below, and the loop condition then ends the search.
                            if (i == 3 || i == 4)
                            {
                                RetVal = (string)MainKey.GetValue("WelleTecServerName");
                                if (!string.IsNullOrEmpty(RetVal)) continue;
                            }

                            RetVal = (string)MainKey.GetValue(keyName);
                        }
                        else
                        {
                            RetVal = (string)MainKey.GetValue(keyName);
                        }

                        // Within the FUW32 key, Server0Name is the fallback when the requested
                        // server value is absent.
                        if (string.IsNullOrEmpty(RetVal) && i == 2 && keyName.Contains("Server"))
                            RetVal = (string)MainKey.GetValue("Server0Name");
                    }
                }
                catch (Exception ex)
                {
                    // A value of another type fails the string cast and is treated as missing, so
                    // the next location is tried.
                    RetVal = string.Empty;
                }

                // GetValue yields null for an absent value; turning it into empty keeps the loop
                // condition, which compares against string.Empty, true.
                if (RetVal == null)
                    RetVal = string.Empty;
            }

            if (RetVal == null)
            {
                RetVal = string.Empty;
            }
            else if (!string.IsNullOrEmpty(RetVal) && keyName.Contains("Server") && i > 1)
            {
                // A server name found outside the per-user key is cached there under ServerName
                // whatever keyName was. Found at index 1, the loop exits with i equal to 2, which
                // passes the i > 1 test; a per-user hit leaves i at 1 and writes nothing.
                WriteRegistryKey("ServerName", RetVal);
            }

            return RetVal;
        }

        /// <summary>
        /// Returns InstallFolder from the Wow6432Node install settings, falling back to the plain
        /// install settings key; the result is null or empty when neither holds it.
        /// </summary>
        public static string GetInstallPath()
        {
            string RetVal = string.Empty;
            RegistryKey baseKey = null;
            RegistryKey mainKey = null;

            baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            mainKey = baseKey.OpenSubKey(LM64BASEKEY);
            if (mainKey != null)
                RetVal = (string)mainKey.GetValue("InstallFolder");
            if (string.IsNullOrEmpty(RetVal))
            {
                mainKey = baseKey.OpenSubKey(LM32BASEKEY);
                if (mainKey != null)
                    RetVal = (string)mainKey.GetValue("InstallFolder");
            }

            return RetVal;
        }

        public static void WriteRegistryKey(string keyName, string value)
        {
            //write HKCU version
            RegistryKey MainKey = null;
            RegistryKey BaseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);

            try
            {
                // Opened writable; a null value means delete the value rather than store it.
                MainKey = BaseKey.OpenSubKey(OUTLOOKBASEKEY, true);

                if (MainKey != null)
                {
                    if (value == null)
                        MainKey.DeleteValue(keyName);
                    else
                        MainKey.SetValue(keyName, value);
                }
                else if (value != null)
                {
                    // The key is created only when there is something to store; deleting from an
                    // absent key does nothing.
                    MainKey = Registry.CurrentUser.CreateSubKey(OUTLOOKBASEKEY);
                    if (MainKey != null && value != null)
                        MainKey.SetValue(keyName, value);
                }
            }
            catch (Exception ex)
            {
                // Failures while deleting are swallowed, such as DeleteValue throwing for a value
                // that does not exist, while failures while storing reach the caller.
                if (value != null)
                    throw ex;
            }
        }

        /// <summary>
        /// Checks stored settings only, without contacting a server: ServerName and UseNTAuth must
        /// be non-empty, and with UseNTAuth set to 0 a UserID is also required.
        /// </summary>
        public static bool SystemIsConfigured()
        {
            bool result = !string.IsNullOrEmpty(OutlookRegistryInfo.ReadRegistryKey("ServerName"));

            if (result && string.IsNullOrEmpty(OutlookRegistryInfo.ReadRegistryKey("UseNTAuth")))
                result = false;

            if (result && OutlookRegistryInfo.ReadRegistryKey("UseNTAuth").Equals("0"))
            {
                if (string.IsNullOrEmpty(OutlookRegistryInfo.ReadRegistryKey("UserID")) || OutlookRegistryInfo.ReadRegistryKey("UserPassword") == null)
                    result = false;
            }

            return result;
        }

        /// <summary>
        /// Tests a connection and reports the outcome; with keepCurrentSettings false it may also
        /// write defaults, store the server name or clear it.
        /// </summary>
        public static ConnectionState ConfigureSystemDefault(bool keepCurrentSettings, bool bSilent = false)
        {
            var result = ConnectionState.Failedtologin;

            // Defaults are seeded only when none of the three authentication values exist, so
            // existing credentials are left alone. The stored password is the encrypted form of an
            // empty string.
            if (!keepCurrentSettings && string.IsNullOrEmpty(OutlookRegistryInfo.ReadRegistryKey("UseNTAuth")) && string.IsNullOrEmpty(OutlookRegistryInfo.ReadRegistryKey("UserID")) && string.IsNullOrEmpty(OutlookRegistryInfo.ReadRegistryKey("UserPassword")))
            {
                OutlookRegistryInfo.WriteRegistryKey("UseNTAuth", "1");
                OutlookRegistryInfo.WriteRegistryKey("UserID", "");
                OutlookRegistryInfo.WriteRegistryKey("UserPassword", RFApi32.strEncrypt("",RFApi32.GetEncryptionKey()));
            }

            if (string.IsNullOrEmpty(OutlookRegistryInfo.ReadRegistryKey("ServerName")))
            {
                if (!keepCurrentSettings)
                {
                    //ok we don't have the server set in the registry let's use the FUW32 value to set default instead.
                    string fuw32Server = OutlookRegistryInfo.ReadRegistryKey("WelleTecServerName") ?? string.Empty;
                    // The read above also searches the install settings and may copy the name into
                    // the per-user ServerName, which WelleTecServerConnection then reads on its
                    // own; fuw32Server is only used for the final write.
                    if (!string.IsNullOrEmpty(fuw32Server))
                    {
                        var welleTecServerTest = new WelleTecServerConnection(false, bSilent);
                        // Success needs a name, an open connection and a version of at least
                        // TenFive. A connected but older server gives Oldserver; an unreachable
                        // one leaves Failedtologin.
                        if ((!string.IsNullOrWhiteSpace(welleTecServerTest.Servername)) && welleTecServerTest.IsConnected && welleTecServerTest.MServerversion >= OutlookRegistryInfo.TenFive)
                        {
                            result = ConnectionState.Success;
                            OutlookRegistryInfo.WriteRegistryKey("ServerName", fuw32Server);
                        }
                        else if (string.IsNullOrWhiteSpace(welleTecServerTest.Servername))
                        {
                            result = ConnectionState.Emptyservername;
                        }
                        else if (welleTecServerTest.IsConnected && welleTecServerTest.MServerversion < OutlookRegistryInfo.TenFive)
                        {
                            result = ConnectionState.Oldserver;
                        }
                    }
                }
                else
                {
                    // With keepCurrentSettings nothing is looked up or written when no server name
                    // is stored.
                    result = ConnectionState.Emptyservername;
                }
            }
            else
            {
                //test current settings
                var welleTecServerTest = new WelleTecServerConnection(false, false);
                // A failed connection and a too-old server are both treated as unusable here.
                if (!welleTecServerTest.IsConnected || welleTecServerTest.MServerversion < OutlookRegistryInfo.TenFive)
                {
                    if (!keepCurrentSettings)
                    {
                        // The value is overwritten with an empty string, not deleted, so later
                        // reads of ServerName fall through to the machine-wide keys.
                        OutlookRegistryInfo.WriteRegistryKey("ServerName", "");
                        result = ConnectionState.Emptyservername;
                    }
                    else
                    {
                        // A version of 0 means none was obtained, such as when the constructor
                        // returned early or no Server object was created, so the result stays
                        // Failedtologin; a non-zero version below TenFive gives Oldserver.
                        if (welleTecServerTest.MServerversion != 0)
                        {
                            result = (welleTecServerTest.MServerversion < OutlookRegistryInfo.TenFive) ? ConnectionState.Oldserver : ConnectionState.Failedtologin;
                        }
                    }
                }
                else
                {
                    result = ConnectionState.Success;
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Plain holder for two billing codes and a description, with no behaviour of its own.
    /// </summary>
    public class WelleTecEmailProperties
    {
        #region Properties //---------------------------------------------------

        /// <summary>
        /// Billing Code 1 value
        /// </summary>
        public string BillingCode1
        { get; set; }
        /// <summary>
        /// Billing Code 2 value
        /// </summary>
        public string BillingCode2
        { get; set; }
        /// <summary>
        /// Billing Code Description value
        /// </summary>
        public string BillingCodeDescription
        { get; set; }

        #endregion //-------------------------------------------------------------
    }
}
