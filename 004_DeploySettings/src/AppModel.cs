/*
 * Holds the startup state: OnStartup reads the service and host options from the command-line
 * arguments, then builds and initializes the deployment model that the rest of the program reads
 * through MainModel and Host.
 */
using WelleTec.Tools.Text;
using System;

namespace DeploySettings
{
    public class AppModel
    {
        public AppModel(string[] args)
        {
            Args = args;
        }

        private string[] Args { get; set; }


        public void OnStartup()
        {
            var serviceName = CommandLine.GetOptionValue(Args, "service", null);
            if (string.IsNullOrWhiteSpace(serviceName)) throw new Exception("No service name specified.");
            Host = CommandLine.GetOptionValue(Args, "host", null);
            // A missing or blank host option falls back to this machine's name.
            if (string.IsNullOrWhiteSpace(Host)) Host = Environment.MachineName;
            var mainModel = new ServiceDeploymentModel(serviceName);
            mainModel.Initialize();
            // MainModel is assigned only after Initialize succeeds, so a failed startup leaves it
            // null.
            MainModel = mainModel;
        }


        public string Host { get; protected set; }


        public ServiceDeploymentModel MainModel { get; private set; }

        public void DeploymentCompleted()
        {
            System.Windows.Application.Current.Shutdown();
        }
    }
}
