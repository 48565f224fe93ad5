/*
 * Describes one candidate target server: its name, whether the user selected it, whether it can be
 * deployed to, and a status text. CheckForDeployability probes the server's registry on a
 * background task and sends the visible status changes back through Post. Selection changes are
 * registered as a dependency of the deploy command passed in.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Fax.XamlTools;
using WelleTec.Tools.Registry;

namespace DeploySettings
{
    public class ServerModel : ModelBase
    {
        public string ServerName { get; private set; }

        public ServerModel(string serverName, Command deployCommand)
        {
            ServerName = serverName;
            // A null command, as the design-time sample passes, skips the dependency registration.
            if (deployCommand != null)
            {
                RegisterCommandDependency(deployCommand, () => IsDeploymentTarget);
            }
            // New servers start as deployable and selected until the check says otherwise.
            IsDeployable = true;
            IsDeploymentTarget = true;
        }

        public bool IsDeploymentTarget
        {
            get { return isDeploymentTarget; }
            set
            {
                isDeploymentTarget = value;
                DoPropertyChanged(() => IsDeploymentTarget);
            }
        }

        public bool IsDeployable
        {
            get { return isDeployable; }
            set
            {
                isDeployable = value;
                DoPropertyChanged(() => IsDeployable);
            }
        }

        public string DeployabilityDetail
        {
            get { return deployabilityDetail; }
            internal set
            {
                deployabilityDetail = value;
                DoPropertyChanged(() => DeployabilityDetail);
            }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            private set
            {
                isBusy = value;
                DoPropertyChanged(() => IsBusy);
            }
        }

        public void CheckForDeployability()
        {
            // Runs on a worker thread so the remote registry lookup does not block the caller; the
            // status text and IsBusy are set through Post.
            Task.Factory.StartNew(() =>
            {
                Post(() =>
                {
                    DeployabilityDetail = "Checking Connection…";
                    IsBusy = true;
                });
                try
                {
                    if (!IsWelleTecInstalled())
                    {
                        IsDeployable = false;
                        IsDeploymentTarget = false;
                        Post(() => DeployabilityDetail = "WelleTec not installed");
                    }
                    else
                    {
                        Post(() => DeployabilityDetail = "");
                    }
                }
                catch (Exception)
                {
                    // Any exception from the lookup deselects the server and marks it unavailable,
                    // as opposed to not installed.
                    IsDeployable = false;
                    IsDeploymentTarget = false;
                    Post(() => DeployabilityDetail = "Unavailable");
                }
                finally
                {
                    Post(() => IsBusy = false);
                }
            });
        }

        public bool IsWelleTecInstalled()
        {
            // True only if the named value exists under that key in the remote server's
            // local-machine registry.
            return RegistryUtil.Exists(RegistryUtil.MakeRemotePath(ServerName, @"\HKLM\SOFTWARE\WelleTec\Install\Settings"), "InstallFolder");
        }

        private bool isDeploymentTarget;
        private bool isDeployable;
        private string deployabilityDetail;
        private bool isBusy;
    }
}
