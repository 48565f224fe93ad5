/*
 * Starts every existing instance of a product service on the target host, reporting "Starting
 * <name>." as its target step text.
 */
using WelleTec.Tools.Configuration;

namespace DeploySettings.Deployment
{
    public class ServiceStartDeploymentAction : ServiceControlDeploymentAction
    {
        public ServiceStartDeploymentAction(ProductInfo.Service serviceType, string serviceName)
            : base(serviceType, serviceName, ServiceControlAction.Start)
        {
        }

        public override string TargetActionDescription
        {
            get { return string.Format("Starting {0}.", DisplayName); }
        }
    }
}
