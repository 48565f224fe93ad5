/*
 * Main dialog model for one service: it finds the service on the host, loads the other shared
 * services nodes as ServerModel entries and lets the user pick targets. Initialize must run before
 * the dialog is shown, since ServiceDisplayName reads the service it locates. Accepting the dialog
 * calls Deploy, which opens a modal progress dialog with a DeployActionsModel for the selected,
 * deployable servers; errors there are shown in a message box and keep the dialog open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Fax.Localization;
using Fax.XamlTools;
using WelleTec.Api.Common;
using WelleTec.Api.Remoting;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Registry;
using Task = System.Threading.Tasks.Task;

namespace DeploySettings
{
    public class ServiceDeploymentModel : ModelBase
    {
        private ProcessInfo processInfo;
        private readonly string serviceName;

        public Command DeployCommand { get; private set; }

        public ServiceDeploymentModel(string serviceName)
        {
            this.serviceName = serviceName;
            Servers = new List<ServerModel>();
            // The command can execute only while at least one server is selected.
            DeployCommand = new Command(param => Deploy(), param => IsAnyTargetSelected);
            Title = new LocalizedString(GetType(), "TitleFormat", "Apply Settings to Shared Services Nodes");
        }

        private bool IsAnyTargetSelected
        {
            get { return Servers.Any(server => server.IsDeploymentTarget); }
        }

        private void Deploy()
        {
            // Checked again here because OnAccept calls Deploy directly; the exception text
            // becomes the message shown there.
            if (!IsAnyTargetSelected)
            {
                throw new Exception(new LocalizedString(GetType(), "Deploy.NoTargets", "Please select one or more shared services nodes to deploy settings to."));
            }

            var xaml = new DeployActionsControl();
            // Servers must be both selected and deployable; a selected server that failed its
            // check is left out.
            var deployActionsModel = new DeployActionsModel(App.Model.Host, Servers.Where(server => server.IsDeploymentTarget && server.IsDeployable).Select(server => server.ServerName), serviceName)
            {
                Title =
                    new LocalizedString(GetType(), "DeployActionsTitleFormat",
                        string.Format("Deploying Settings for {0}", ServiceDisplayName))
            };
            var dialog = Dialog.Create(xaml, deployActionsModel);
            // Strips the window icon once the dialog's native window exists; ShowDialog then
            // blocks until the deployment dialog closes.
            dialog.SystemWindow.SourceInitialized += WindowStyleHelper.SystemWindowOnSourceInitialized_RemoveIcon;
            dialog.ShowDialog(Application.Current.MainWindow);
        }

        public void Initialize()
        {
            var services = new WelleTecServiceInfos(App.Model.Host);
            // Takes the first installed service whose name starts with the given name, ignoring
            // case, so a prefix is enough.
            processInfo = services.GetAllInstalledServices().FirstOrDefault(process => process.ServiceName.StartsWith(serviceName, StringComparison.OrdinalIgnoreCase));
            if (processInfo == null) throw new Exception(new LocalizedString(GetType(), "CannotLocateService", string.Format("Could not locate service, \"{0}\".", serviceName)));
            try
            {
                var names = GetCollectiveMembersNative();
                var localServer = Environment.MachineName;

                // Blank entries and this machine's own name (not Host) are dropped; each remaining
                // name becomes a ServerModel whose deployability check starts at once.
                Servers.AddRange(names
                    .Where(name => !string.IsNullOrWhiteSpace(name))
                    .Where(name => string.Compare(name, localServer, StringComparison.CurrentCultureIgnoreCase) != 0)
                    .Select(CreateServerModel));
            }
            catch (Exception ex)
            {
                throw new Exception(new LocalizedString(GetType(), "CannotLoadCollectiveNodes", "Unable to load shared services nodes."), ex);
            }
            // Outside the try, so an empty list gives this message rather than the load-failure
            // one.
            if (Servers.Count == 0) throw new Exception(new LocalizedString(GetType(), "NoCollectiveServersMessage", "There are no other Shared Services servers currently running."));
        }

        private ServerModel CreateServerModel(string serverName)
        {
            var serverModel = new ServerModel(serverName, DeployCommand);
            serverModel.CheckForDeployability();
            return serverModel;
        }

        static private IEnumerable<string> GetCollectiveMembersNative()
        {
            using (var remoteHandle = new TempRfApi32Handle(App.Model.Host))
            {
                // Fixed buffer whose capacity is passed to the native call as its size limit.
                var hostList = new StringBuilder(200);

                RFApi32.ErrorToEx = RFApi32.RFaxGetCollectiveList2(remoteHandle.Handle, 2, hostList, (ulong)hostList.Capacity);
                var collStr = hostList.ToString();

                if (string.IsNullOrWhiteSpace(collStr))
                {
                    return new string[] { };
                }

                // The list is '^'-separated: "a^b" becomes a and b, and empty pieces from "a^^b"
                // are filtered later by Initialize.
                return collStr.Split('^').ToList();
            }
        }

        protected override Task<bool> OnAccept()
        {
            try
            {
                Deploy();
                return base.OnAccept();
            }
            catch (Exception ex)
            {
                var title = new LocalizedString(GetType(), "CannotAcceptTitleFormat", "Unable to Deploy Settings");
                MessageBox.Show(ex.Message, title);
                // Returning false keeps this dialog open after the error is shown.
                return Task.FromResult(false);
            }
        }

        public string ServiceDisplayName
        {
            get { return processInfo.DisplayName; }
        }

        public string Description
        {
            get { return string.Format("Deploy settings for {0}", ServiceDisplayName); }
        }

        public List<ServerModel> Servers { get; set; }
    }
}
