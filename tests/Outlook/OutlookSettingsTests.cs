using Microsoft.Win32;
using Outlook2010Tools;
using Xunit;

namespace Fax.Suite.Tests.Outlook
{
    public class OutlookSettingsTests
    {
        const string UserKey = @"Software\WelleTec Client\OutlookExtension";
        const string InstallKey = @"Software\Wow6432Node\WelleTec\Install\Settings";

        // No server in the user's add-in settings: the connection takes the server from the install settings
        // (WelleTecServerName), and the name is kept in the user's settings.
        [Fact]
        public void ServerComesFromInstallSettingsAndIsKeptForTheUser()
        {
            // Both keys open in the 32-bit registry view; creating the key under LocalMachine
            // needs write access there.
            using (var user = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32).CreateSubKey(UserKey))
            using (var install = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(InstallKey))
            {
                // A null saved value means the value was absent; the finally block deletes it in
                // that case so the machine is left as it was.
                var savedUser = user.GetValue("ServerName");
                var savedInstall = install.GetValue("WelleTecServerName");
                try
                {
                    user.DeleteValue("ServerName", false);
                    install.SetValue("WelleTecServerName", "127.0.0.1");

                    var connection = new WelleTecServerConnection(false, true);

                    Assert.Equal("127.0.0.1", connection.Servername);
                    Assert.Equal("127.0.0.1", user.GetValue("ServerName"));
                }
                finally
                {
                    if (savedUser == null) user.DeleteValue("ServerName", false); else user.SetValue("ServerName", savedUser);
                    if (savedInstall == null) install.DeleteValue("WelleTecServerName", false); else install.SetValue("WelleTecServerName", savedInstall);
                }
            }
        }
    }
}
