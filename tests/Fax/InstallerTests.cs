/*
 * Checks two Installer paths. Step sets the uninstall state in OnUninstalling and records what its
 * commit and rollback handlers receive. The first test passes the state that Uninstall returns
 * into UninstallCommit and UninstallRollback. Ordered adds an InstallOrder, and the second test
 * checks that CreateInstallTransactions with checkpoints 0, 10 and 20 keeps all three installers,
 * in order, across the transactions.
 */
using System.Collections.Generic;
using System.Linq;
using Fax.Installation;
using Xunit;

namespace Fax.Suite.Tests.Fax
{
    /// <summary>
    /// Installer: the state an uninstall returns comes back to its commit and rollback handlers;
    /// CheckpointedInstall puts every installer into one of its transactions.
    /// </summary>
    public class InstallerTests
    {
        class Step : Installer
        {
            public object Committed, RolledBack;
            public override string Name { get { return "step"; } }
            /// <summary>
            /// The true set here becomes the state Uninstall returns, which the commit and rollback
            /// handlers then record.
            /// </summary>
            protected override void OnUninstalling(UninstallEventArgs args) { args.State = true; }
            protected override void OnUninstallCommitted(InstallerEventArgs args) { Committed = args.State; }
            protected override void OnUninstallRollingBack(InstallerEventArgs args) { RolledBack = args.State; }
        }

        [Fact]
        public void UninstallCommitAndRollbackSeeTheUninstallState()
        {
            var step = new Step();
            var context = new InstallerContext(new Dictionary<string, object>(), null);
            var state = step.Uninstall(false, context);
            step.UninstallCommit(state, context);
            step.UninstallRollback(state, context);
            Assert.Equal(new object[] { true, true }, new[] { step.Committed, step.RolledBack });
        }

        class Ordered : Step
        {
            readonly int order;
            public Ordered(int order) { this.order = order; }
            public override int InstallOrder { get { return order; } }
        }

        [Fact]
        public void CheckpointsLeaveNoInstallerOutOfTheTransactions()
        {
            // Order 5 lies between checkpoints 0 and 10, and 15 between 10 and 20. Order 25 lies
            // after the last checkpoint yet must still appear in a transaction.
            var installers = new IInstaller[] { new Ordered(5), new Ordered(15), new Ordered(25) };
            var transactions = new CheckpointedInstall().CreateInstallTransactions(installers, 0, 10, 20);
            Assert.Equal(new[] { 5, 15, 25 }, transactions.SelectMany(t => t.Installers).Select(i => i.InstallOrder));
        }
    }
}
