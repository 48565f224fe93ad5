using System;
using System.IO;
using System.Threading.Tasks;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Registry;

namespace DeploySettings.Deployment
{
    /// <summary>
    /// Deletes a registry key tree under the product base key on the target, so that a following
    /// RegistryKeyDeploymentAction leaves no keys the source lacks. Nothing is read from the source,
    /// and a target that is the source host itself is left alone.
    /// </summary>
    internal class RegistryKeyDeletionDeploymentAction : DeploymentAction
    {
        private readonly string keySubPath;

        public RegistryKeyDeletionDeploymentAction(string keySubPath)
        {
            this.keySubPath = keySubPath;
        }

        public override string DisplayName
        {
            get { return Path.GetFileName(keySubPath); }
        }

        public override string SourceActionDescription
        {
            get { return string.Format("Reading {0}.", DisplayName); }
        }

        public override string TargetActionDescription
        {
            get { return string.Format("Deleting {0}.", DisplayName); }
        }

        protected string SourceHost { get; private set; }

        public override Task DoSourceAction(string sourceHost)
        {
            return Task.Run(() => SourceHost = sourceHost);
        }

        public override Task DoTargetAction(string targetHost)
        {
            return Task.Run(() =>
            {
                if (String.Compare(SourceHost, targetHost, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return;
                }
                RegistryUtil.Delete(Path.Combine(ProductInfo.GetBaseRegKey(targetHost), keySubPath));
                GoSlowly();
            });
        }
    }
}
