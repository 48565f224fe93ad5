/*
 * Builds the service account and SQL connection settings groups as their windows do, on an STA
 * thread through Sta.Run, and reads each item's restart list through Restarts. The account test
 * checks the item count, the one service each account item restarts, and an empty restart list for
 * the group itself. It then steps the account control's validity check through user and
 * LocalSystem accounts. The SQL test checks the general connection string's restarts against the
 * per-service strings, first as sorted lists and then in exact order.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using RFServiceConfig.SqlConnection.UI;
using RFServiceConfig.UI;
using WelleTec.Tools.Service;
using Xunit;
using Service = WelleTec.Tools.Configuration.ProductInfo.Service;

namespace Fax.Suite.Tests.ServiceConfig
{
    /// <summary>
    /// RFServiceConfig's groups as its windows build them: which services each item restarts, and the account check
    /// the service account dialog makes before it accepts.
    /// </summary>
    [Collection("WinForms")]
    public class ServiceConfigTests
    {

        /// <summary>
        /// Single throws when no item or more than one item has the title, so a renamed or
        /// duplicated title fails at the lookup and not at the comparison.
        /// </summary>
        static Service[] Restarts(ConfigGroup group, string title)
        {
            return group.ConfigItems.Single(item => item.Logic.Title == title).Logic.GetServicesToRestart().ToArray();
        }

        [Fact]
        public void ServiceAccountChangeRestartsItsServiceAndNeedsAValidAccount()
        {
            // The controls are made and disposed on the STA thread; anything thrown there comes
            // back wrapped as "UI thread failed".
            Sta.Run(() =>
            {
                using (var accounts = new ServiceAccountConfigGroup())
                {
                    Assert.Equal(11, accounts.ConfigItems.Count());
                    Assert.Equal(new[] { Service.Server }, Restarts(accounts, "Server Service Account"));
                    Assert.Equal(new[] { Service.RPC }, Restarts(accounts, "RPC Service Account"));
                    Assert.Equal(new[] { Service.IsoConv }, Restarts(accounts, "WelleTec Conversion Engine Service Account"));
                    // Each account item names one service, yet the group itself asks for no
                    // restart.
                    Assert.Empty(accounts.GetServicesToRestart());
                }
                using (var account = new CtrlServiceAccount())
                {
                    account.AccountType = ServiceAccount.User;
                    // A user account without name and password is refused; after the switch to
                    // LocalSystem an empty name passes.
                    Assert.False(account.CheckValid(false));
                    account.Username = @"FAXDOM\faxsvc";
                    account.Password = "pw";
                    Assert.True(account.CheckValid(false));
                    account.AccountType = ServiceAccount.LocalSystem;
                    account.Username = "";
                    Assert.True(account.CheckValid(false));
                }
            });
        }

        [Fact]
        public void GeneralSqlConnectionRestartsEveryServiceThePerServiceStringsDo()
        {
            Sta.Run(() =>
            {
                using (var dialog = new SqlConnectionConfigDialog())
                {
                    ConfigGroup group = dialog.ConnectionConfigGroup;
                    Assert.Equal(new[] { Service.Server, Service.Work }, Restarts(group, "Server SQL Connection String"));
                    var perService = new[] { "Server", "DocTransport", "Remoting", "eTransport" }
                        .SelectMany(name => Restarts(group, name + " SQL Connection String"));
                    // SelectMany keeps repeats, so a service named by two per-service strings
                    // would have to appear twice in the general list. Sorting both sides makes
                    // only the counts matter here; the next check pins the order.
                    Assert.Equal(perService.OrderBy(s => s), Restarts(group, "General SQL Connection String").OrderBy(s => s));
                    // The restart prompt lists the services one a line, by name.
                    Assert.Equal("Server\nWork\nRemoting\nMimesend\nDocTransport", string.Join("\n", Restarts(group, "General SQL Connection String")));
                }
            });
        }
    }
}
