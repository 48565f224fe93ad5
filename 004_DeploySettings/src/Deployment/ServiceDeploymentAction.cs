/*
 * Removes or installs the service registrations of a product service on a target host.
 * DoSourceAction counts the existing instances on the source and fails if there are none. That
 * count feeds both the install loop and the progress text, so the source action must run before
 * DoTargetAction. Install registers instances from the target's instance list until the source
 * count is reached; Remove deletes every instance in that list.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using WelleTec.Tools.Configuration;

namespace DeploySettings.Deployment
{
    public class ServiceDeploymentAction : DeploymentAction
    {
        private readonly string serviceName;
        private readonly ServiceAction serviceDeploymentAction;
        private int serviceCount;
        private readonly ProductInfo.Service serviceType;

        #region Constructors

        public ServiceDeploymentAction(ProductInfo.Service serviceType, string serviceName, ServiceAction deployAction)
        {
            this.serviceName = serviceName;
            serviceDeploymentAction = deployAction;
            this.serviceType = serviceType;
            // Defaults to one, so the description and the install loop have a count before the
            // source is read.
            serviceCount = 1;
        }

        #endregion

        #region Public Properties

        public enum ServiceAction
        {
            Remove,
            Install
        }

        public override string DisplayName
        {
            get { return serviceName; }
        }

        public override string SourceActionDescription
        {
            get { return string.Format("Collecting service info"); }
        }

        public override string TargetActionDescription
        {
            get
            {
                string serviceCountDescription = serviceName;
                // For example, RFSAP with three source instances gives "Removing RFSAP 1 - 3";
                // with one instance the range is left out.
                if (serviceCount > 1)
                {
                    serviceCountDescription += " 1 - " + serviceCount;
                }
                string output;
                if (serviceDeploymentAction == ServiceAction.Remove)
                {
                    output = string.Format("Removing {0}", serviceCountDescription);
                }
                else
                {
                    output = string.Format("Installing {0}", serviceCountDescription);
                }
                return output;
            }
        }

        #endregion

        #region Public Methods and Operators

        public override Task DoSourceAction(string sourceHost)
        {
            return Task.Run(() =>
                            {
                                var servicesInstances = new WelleTecServiceInfos(sourceHost).GetAllServiceInstances(serviceType).GetExistingServices();
                                // An empty result throws, failing this action with the service
                                // name in the message.
                                if (!servicesInstances.Any())
                                {
                                    throw new Exception(string.Format("Could not locate service, \"{0}\".", serviceName));
                                }
                                serviceCount = servicesInstances.Count();
                            });
        }

        public override Task DoTargetAction(string targetHost)
        {
            return Task.Run(() =>
            {
                if (serviceDeploymentAction == ServiceAction.Install) {
                    // This list is used without GetExistingServices, unlike the list read from the
                    // source host.
                    ProcessInfoCollection existingsServiceInstances = new WelleTecServiceInfos(targetHost).GetAllServiceInstances(serviceType);
                    int iServicesToCreate = serviceCount;
                    foreach (ServiceInfo serviceInstance in existingsServiceInstances.Cast<ServiceInfo>()) {
                        serviceInstance.InstallService(serviceType);
                        // Create the minimum number of instances of this service.
                        iServicesToCreate--;
                        if (iServicesToCreate == 0) {
                            return;
                        }
                    }

                }
                else {
                    // Remove deletes every entry in the list, whatever the source count.
                    foreach(var servicesInstance in new WelleTecServiceInfos(targetHost).GetAllServiceInstances(serviceType).Cast<ServiceInfo>()) {
                        servicesInstance.DeleteService();
                    }
                }
            });
        }

        #endregion
    }
}
