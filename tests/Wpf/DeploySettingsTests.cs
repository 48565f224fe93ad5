/*
 * Checks the DeploySettings deployment code in three xUnit facts. The first covers the ordered
 * action types DeploymentActionGenerator returns for the CapaSync service, and its refusal of
 * another service name. The second checks that a DirectoryDeploymentAction whose source and target
 * host differ only in letter case leaves the folder's files unchanged. The third checks that the
 * assembly's compiled WPF resources contain the startup page.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Resources;
using DeploySettings.Deployment;
using Xunit;

namespace Fax.Suite.Tests.Wpf
{
    /// <summary>DeploySettings: the steps DeploymentActionGenerator makes for a service, and the page its start opens (the window is WPF and does not run here).</summary>
    public class DeploySettingsTests
    {
        [Fact]
        public void CapaSyncIsStoppedItsKeysReplacedItsMapsCopiedAndStartedAgain()
        {
            var actions = DeploymentActionGenerator.GetActions("CapaSync");

            // Comparing only runtime types pins both which steps exist and their order: the
            // service stop comes first and the start last, around key deletion, key writing and
            // the map copy.
            Assert.Equal(
                new[] { typeof(ServiceStopDeploymentAction), typeof(RegistryKeyDeletionDeploymentAction), typeof(RegistryKeyDeploymentAction), typeof(CapaSyncMapDeploymentAction), typeof(ServiceStartDeploymentAction) },
                actions.Select(action => action.GetType()));
            // Index 1 is the registry key deletion step, so its target description names the
            // service whose keys are deleted.
            Assert.Equal("Deleting CapaSync.", actions[1].TargetActionDescription);
            // A service name with no action list, here "rfwork", must make GetActions throw rather
            // than return an empty list.
            Assert.Throws<NotSupportedException>(() => DeploymentActionGenerator.GetActions("rfwork"));
        }

        [Fact]
        public void AFolderDeployedToItsOwnHostIsLeftAsItIs()
        {
            // The "N" Guid format gives 32 hex digits with no dashes, so each run works in a fresh
            // folder.
            string folder = Path.Combine(Path.GetTempPath(), "DeployDir" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "a.ini"), "x");
                var action = new DirectoryDeploymentAction(folder);
                // "FAX1" and "fax1" differ only in case, and the test expects them to count as the
                // same host, so the target step must leave a.ini as it was.
                action.DoSourceAction("FAX1").Wait();
                action.DoTargetAction("fax1").Wait();
                Assert.Equal("x", File.ReadAllText(Path.Combine(folder, "a.ini")));
            }
            finally
            {
                // The recursive delete in finally removes the folder and a.ini even when an
                // assertion fails.
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// A WPF build compiles each XAML page into lowercase BAML inside the
        /// "&lt;assembly&gt;.g.resources" manifest resource, so finding "mainwindow.baml" there
        /// shows that the startup page exists without opening a window.
        /// </summary>
        [Fact]
        public void TheStartupUriOfAppXamlNamesACompiledPage()
        {
            // App.xaml: StartupUri="mainwindow.xaml", resolved against the root of DeploySettings.exe
            using (var stream = typeof(DeploymentActionGenerator).Assembly.GetManifestResourceStream("DeploySettings.g.resources"))
            using (var reader = new ResourceReader(stream))
                Assert.Contains("mainwindow.baml", reader.Cast<DictionaryEntry>().Select(entry => (string)entry.Key));
        }
    }
}
