using System;
using System.Linq;
using DeploySettings.Deployment;
using Xunit;

namespace Fax.Suite.Tests.Wpf
{
    /// <summary>DeploySettings: the steps DeploymentActionGenerator makes for a service (the window is WPF and does not run here).</summary>
    public class DeploySettingsTests
    {
        [Fact]
        public void CapaSyncIsStoppedItsKeysReplacedItsMapsCopiedAndStartedAgain()
        {
            var actions = DeploymentActionGenerator.GetActions("CapaSync");

            Assert.Equal(
                new[] { typeof(ServiceStopDeploymentAction), typeof(RegistryKeyDeletionDeploymentAction), typeof(RegistryKeyDeploymentAction), typeof(CapaSyncMapDeploymentAction), typeof(ServiceStartDeploymentAction) },
                actions.Select(action => action.GetType()));
            Assert.Equal("Deleting CapaSync.", actions[1].TargetActionDescription);
            Assert.Throws<NotSupportedException>(() => DeploymentActionGenerator.GetActions("rfwork"));
        }
    }
}
