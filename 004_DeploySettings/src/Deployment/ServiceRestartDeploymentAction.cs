/*
 * Restarts every existing instance of a product service on the target host, reporting "Restarting
 * <name>." as its target step text.
 */
using WelleTec.Tools.Configuration;

namespace DeploySettings.Deployment
{
    internal class ServiceRestartDeploymentAction : ServiceControlDeploymentAction
    {
        public ServiceRestartDeploymentAction(ProductInfo.Service serviceType, string serviceName)
            : base(serviceType, serviceName, ServiceControlAction.Restart)
        {
        }

        public override string TargetActionDescription
        {
            get { return string.Format("Restarting {0}.", DisplayName); }
        }
    }
}
