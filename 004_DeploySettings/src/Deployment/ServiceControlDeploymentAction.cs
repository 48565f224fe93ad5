/*
 * Stops, starts or restarts every existing instance of a product service on the target host.
 * Nothing is read from the source, so DoSourceAction completes at once. Subclasses set the control
 * action and supply TargetActionDescription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelleTec.Tools.Configuration;

namespace DeploySettings.Deployment {
    public abstract class ServiceControlDeploymentAction : DeploymentAction
    {
        private string serviceName;
        private ServiceControlAction serviceControlAction;
        private readonly ProductInfo.Service serviceType;

        #region Constructors

        public ServiceControlDeploymentAction(ProductInfo.Service serviceType, string displayName, ServiceControlAction controlAction)
        {
            serviceName = displayName;
            serviceControlAction = controlAction;
            this.serviceType = serviceType;
        }

        #endregion

        #region Public Properties

        public override string DisplayName
        {
            get { return serviceName; }
        }

        /// <summary>
        /// Restart takes both branches in DoTargetAction: a stop, then a start.
        /// </summary>
        public enum ServiceControlAction
        {
            Start,
            Stop,
            Restart
        }

        public override string SourceActionDescription
        {
            get { return string.Format("Reading {0}.", DisplayName); }
        }

        #endregion

        #region Public Methods and Operators

        public override Task DoSourceAction(string sourceHost)
        {
            return Task.Run(() =>
                            {
                                return;
                            });
        }

        public override Task DoTargetAction(string targetHost)
        {
            return Task.Run(() =>
                            {
                                // Instances are listed on the target host on each run; if none
                                // exist, the loop does nothing and the action still succeeds.
                                List<ProcessInfo> servicesInstances = new WelleTecServiceInfos(targetHost).GetAllServiceInstances(serviceType).GetExistingServices().ToList();
                                
                                // Each stop or start of an instance waits up to one minute.
                                TimeSpan timeout = TimeSpan.FromMinutes(1);
                                foreach (ProcessInfo serviceInstance in servicesInstances)
                                {
                                    // Restart stops and then starts each instance before moving to
                                    // the next one, rather than stopping all of them first.
                                    if (serviceControlAction == ServiceControlAction.Stop || serviceControlAction == ServiceControlAction.Restart)
                                    {
                                        serviceInstance.Stop(timeout);
                                    }
                                    if (serviceControlAction == ServiceControlAction.Start || serviceControlAction == ServiceControlAction.Restart)
                                    {
                                        serviceInstance.Start(false, timeout);
                                    }
                                }
                            });
        }

        #endregion
    }
}
