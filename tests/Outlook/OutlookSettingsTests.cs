/*
 * Checks how the add-in settings pick up install values from the 32-bit registry view. Each test
 * saves the values it touches, changes them, checks the result and restores the saved values in a
 * finally block. Values that did not exist before are deleted again.
 */
using System.Linq;
using Microsoft.Win32;
using Outlook2010Tools;
using Xunit;

namespace Fax.Suite.Tests.Outlook
{
    public class OutlookSettingsTests
    {
        const string UserKey = @"Software\WelleTec Client\OutlookExtension";
        const string InstallKey = @"Software\Wow6432Node\WelleTec\Install\Settings";
        const string Install32Key = @"Software\WelleTec\Install\Settings";

        // No server in the user's add-in settings: the connection takes the server from the install settings
        // (WelleTecServerName), and the name is kept in the user's settings.
        [Fact]
        public void ServerComesFromInstallSettingsAndIsKeptForTheUser()
        {
            // CreateSubKey opens each key or creates it when missing, so the test also runs where
            // these settings were never written.
            using (var user = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32).CreateSubKey(UserKey))
            using (var install = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(InstallKey))
            {
                var savedUser = user.GetValue("ServerName");
                var savedInstall = install.GetValue("WelleTecServerName");
                try
                {
                    // Removing the user value forces the connection to fall back to the install
                    // value.
                    user.DeleteValue("ServerName", false);
                    install.SetValue("WelleTecServerName", "127.0.0.1");

                    var connection = new WelleTecServerConnection(false, true);

                    Assert.Equal("127.0.0.1", connection.Servername);
                    // The name found in the install settings is written back into the user's key.
                    Assert.Equal("127.0.0.1", user.GetValue("ServerName"));
                }
                finally
                {
                    if (savedUser == null) user.DeleteValue("ServerName", false); else user.SetValue("ServerName", savedUser);
                    if (savedInstall == null) install.DeleteValue("WelleTecServerName", false); else install.SetValue("WelleTecServerName", savedInstall);
                }
            }
        }

        // No install settings under Wow6432Node (a 32-bit system): the install folder comes from the settings without it.
        [Fact]
        public void InstallPathComesFromInstallSettingsWithoutWow6432Node()
        {
            using (var machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (var install = machine.CreateSubKey(Install32Key))
            {
                // All values of the Wow6432Node key are copied first, because the whole key is
                // deleted below.
                var wow = machine.OpenSubKey(InstallKey);
                var savedWow = wow == null ? null : wow.GetValueNames().ToDictionary(n => n, n => wow.GetValue(n));
                var savedFolder = install.GetValue("InstallFolder");
                try
                {
                    // With that key gone, the expected folder is present only under the key
                    // without Wow6432Node.
                    machine.DeleteSubKeyTree(InstallKey, false);
                    install.SetValue("InstallFolder", @"C:\Program Files\WelleTec");

                    Assert.Equal(@"C:\Program Files\WelleTec", OutlookRegistryInfo.GetInstallPath());
                }
                finally
                {
                    if (savedFolder == null) install.DeleteValue("InstallFolder", false); else install.SetValue("InstallFolder", savedFolder);
                    // The Wow6432Node key is recreated only if it existed before, and its saved
                    // values are written back.
                    if (savedWow != null)
                        using (var restored = machine.CreateSubKey(InstallKey))
                            foreach (var value in savedWow) restored.SetValue(value.Key, value.Value);
                }
            }
        }
    }
}
