/*
 * Stops every existing instance of a product service on the target host, reporting "Stopping
 * <name>." as its target step text.
 */
using WelleTec.Tools.Configuration;

namespace DeploySettings.Deployment
{
    internal class ServiceStopDeploymentAction : ServiceControlDeploymentAction
    {
        public ServiceStopDeploymentAction(ProductInfo.Service serviceType, string serviceName)
            : base(serviceType, serviceName, ServiceControlAction.Stop)
        {
        }

        public override string TargetActionDescription
        {
            get { return string.Format("Stopping {0}.", DisplayName); }
        }
    }
}
