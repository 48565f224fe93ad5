/*
 * Builds the list of deployment actions for a named service. GetActions matches the name
 * case-insensitively and hands off to one private builder per service. Each builder returns a new
 * list, so every call gets fresh action objects that can keep per-run state. Each list ends by
 * starting or restarting the service, and the CapaSync and SAP lists also stop it before their
 * settings are written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelleTec.Tools.Configuration;

namespace DeploySettings.Deployment
{
    internal static class DeploymentActionGenerator
    {
        #region Public Methods and Operators

        public static List<DeploymentAction> GetActions(string serviceName)
        {
            // ToLower makes the match case-insensitive; a null name throws NullReferenceException
            // here rather than the NotSupportedException below.
            switch (serviceName.ToLower()) {
                case "rfremote":
                    return GetRfRemoteActions();

                case "rfisoconv":
                    return GetRfIsoConvActions();

                case "capasync":
                    return GetRfSyncActions();
                    
                case "rfprod":
                    return GetIntegrationActions();

                case "rfsap":
                    return GetSapActions();

                case "rfserver":
                    return GetFaxServerActions();
            }

            throw new NotSupportedException(String.Format("Service {0} is not supported for settings deployment.", serviceName));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Copies the root connection string and folder values, the FaxServer key with its root
        /// values minus the listed ones, and Production\INL. It then stops four services and starts
        /// them again in reverse order.
        /// </summary>
        private static List<DeploymentAction> GetFaxServerActions()
        {
            // An empty key path addresses values directly under the product base key, because
            // Path.Combine with an empty second part returns the first part unchanged.
            List<DeploymentAction> output =
                new List<DeploymentAction>
                {
                    new RegistryValueDeploymentAction(String.Empty, "ADO SqlConnection"),
                    new RegistryValueDeploymentAction(String.Empty, "ODBC SqlConnection"),
                    new RegistryValueDeploymentAction(String.Empty, "BFT"),
                    new RegistryValueDeploymentAction(String.Empty, "CmdData"),
                    new RegistryValueDeploymentAction(String.Empty, "Image"),
                    new RegistryValueDeploymentAction(String.Empty, "Outgoing"),
                    new RegistryValueDeploymentAction(String.Empty, "Papers"),
                    new RegistryValueDeploymentAction(String.Empty, "Sig"),
                    new RegistryValueDeploymentAction(String.Empty, "BFT"),
                    new RegistryKeyDeploymentAction("FaxServer")
                    {
                        IncludeRootValues = true,
                        ExcludeValues = new[] { "FD_LogLevel", "FS_LogLevel", "MaxThreads", "MaxIOThreads","ExcludeFromMaintenance","ServerGUID" }
                    },
                    new RegistryKeyDeploymentAction(@"Production\INL")
                        {
                            IncludeRootValues = true
                        },
                    new ServiceStopDeploymentAction(ProductInfo.Service.DocTransport, "DocTransport"),
                    new ServiceStopDeploymentAction(ProductInfo.Service.Server, "Fax Server"),
                    new ServiceStopDeploymentAction(ProductInfo.Service.RPC, "RPC Server"),
                    new ServiceStopDeploymentAction(ProductInfo.Service.Queue, "Queue Handler"),
                    new ServiceStartDeploymentAction(ProductInfo.Service.Queue, "Queue Handler"),
                    new ServiceStartDeploymentAction(ProductInfo.Service.RPC, "RPC Server"),
                    new ServiceStartDeploymentAction(ProductInfo.Service.Server, "Fax Server"),
                    new ServiceStartDeploymentAction(ProductInfo.Service.DocTransport, "DocTransport")
                };
            return output;
        }

        /// <summary>
        /// Stops CapaSync, runs the key deletion action on CapaSync, copies the key tree without
        /// its root values, copies and re-registers the map files, then starts the service.
        /// </summary>
        private static List<DeploymentAction> GetRfSyncActions()
        {
            List<DeploymentAction> deploymentActions = new List<DeploymentAction>
                {
                    new ServiceStopDeploymentAction(ProductInfo.Service.CapaSync, "CapaSync"),
                    new RegistryKeyDeletionDeploymentAction("CapaSync"),
                    new RegistryKeyDeploymentAction("CapaSync") {IncludeRootValues = false},
                    new CapaSyncMapDeploymentAction(),
                    new ServiceStartDeploymentAction(ProductInfo.Service.CapaSync, "CAPASYNC"),
                };
            return deploymentActions;
        }

        /// <summary>
        /// Copies the subkeys of Production, but not its root values, and restarts the production
        /// service.
        /// </summary>
        private static List<DeploymentAction> GetIntegrationActions()
        {
            List<DeploymentAction> deploymentActions = new List<DeploymentAction>
                {
                    new RegistryKeyDeploymentAction(@"Production")
                        {
                            IncludeRootValues = false,
                        },
                    new ServiceRestartDeploymentAction(ProductInfo.Service.Production, "RFPROD")
                };
            return deploymentActions;
        }

        /// <summary>
        /// Stops the SAP connector and removes its registration. It then copies the SAP key,
        /// SAPRFC.INI and the system services file, installs instances up to the count found on the
        /// source, and starts them.
        /// </summary>
        private static List<DeploymentAction> GetSapActions()
        {
            List<DeploymentAction> output = new List<DeploymentAction>
                {
                    new ServiceStopDeploymentAction(ProductInfo.Service.SAPConnector, "RFSAP"),
                    // STOP & uninstall on target:
                    // manipulate registry
                    // install service, start
                    new ServiceDeploymentAction(ProductInfo.Service.SAPConnector, "RFSAP", ServiceDeploymentAction.ServiceAction.Remove),
                    new RegistryKeyDeploymentAction(@"SAP")
                        {
                            IncludeRootValues = true
                        },
                    new FileDeploymentAction(@"SAP\SAPRFC.INI"),
                    new FileDeploymentAction(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), @"drivers\etc\services")),
                    new ServiceDeploymentAction(ProductInfo.Service.SAPConnector, "RFSAP", ServiceDeploymentAction.ServiceAction.Install),
                    new ServiceStartDeploymentAction(ProductInfo.Service.SAPConnector, "RFSAP")
                };
            return output;
        }
        /// <summary>
        /// Copies the two connection string values at the root of the product key and restarts the
        /// remoting service.
        /// </summary>
        private static List<DeploymentAction> GetRfRemoteActions()
        {
            List<DeploymentAction> output = new List<DeploymentAction>
                       {
                           new RegistryValueDeploymentAction(String.Empty, "ADO SqlConnection"),
                           new RegistryValueDeploymentAction(String.Empty, "ODBC SqlConnection"),
                           new ServiceRestartDeploymentAction(ProductInfo.Service.Remoting, "RFREMOTE")
                       };
            return output;
        }

        private static List<DeploymentAction> GetRfIsoConvActions()
        {
            List<DeploymentAction> output = new List<DeploymentAction>();
            // ExcludeKeys is matched by subkey name at every level of the copy, so any subkey
            // named Diagnostics or Plugins is skipped, not only those directly under IsoConv.
            output.Add(new RegistryKeyDeploymentAction("IsoConv"){ IncludeRootValues = false, ExcludeKeys = new[] { "Diagnostics", "Plugins" }});
            output.Add(new ServiceRestartDeploymentAction(ProductInfo.Service.IsoConv, "RFISOCONV"));
            return output;
        }

        #endregion
    }
}
