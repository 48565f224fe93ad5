using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Machine;
using Service = WelleTec.Tools.Configuration.ProductInfo.Service;

namespace RFServiceConfig.UI
{
    /// <summary>
    /// A group of settings items for one server: loads them when shown, saves them on Apply, and
    /// afterwards restarts the services the saved items name.
    /// </summary>
    public abstract class ConfigGroup : UserControl
    {
        private static readonly TimeSpan restartTimeout = TimeSpan.FromSeconds(60);
        private readonly Localizer loc = new Localizer();

        /// <summary>
        /// The panel holding the ConfigItemControls.
        /// </summary>
        protected abstract Panel Items { get; }

        /// <summary>
        /// The server whose services are configured; empty means this machine.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ServerName { get; set; }

        public IEnumerable<ConfigItemControl> ConfigItems
        {
            get { return Items.Controls.OfType<ConfigItemControl>(); }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!DesignMode)
            {
                foreach (ConfigItemControl item in ConfigItems)
                    item.LoadData(ServerName);
            }
        }

        /// <summary>
        /// Saves every changed item; the first failure throws and leaves the rest unsaved.
        /// </summary>
        public void Apply()
        {
            foreach (ConfigItemControl item in ConfigItems)
                item.Logic.SaveData();
        }

        /// <summary>
        /// The services of every saved item, each once.
        /// </summary>
        public IEnumerable<Service> GetServicesToRestart()
        {
            return ConfigItems.Where(item => item.Logic.Updated).SelectMany(item => item.Logic.GetServicesToRestart()).Distinct();
        }

        /// <summary>
        /// Offers to restart the services the saved items need, then restarts the server when an
        /// item asked for it (the item has already asked the user).
        /// </summary>
        public void RestartServices(IWin32Window owner)
        {
            List<Service> services = GetServicesToRestart().ToList();
            if (services.Count > 0 &&
                MessageBox.Show(owner, loc.Get("Restart.Question", "The changes take effect when these services restart:") + "\n\n" + string.Join("\n", services) + "\n\n" +
                    loc.Get("Restart.Now", "Restart them now?"), loc.Get("Restart.Title", "Restart Services"), MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                ProcessInfoCollection instances = new WelleTecServiceInfos(ServerName).CreateServiceInstances(services).GetExistingServices();
                instances.PerformOperation(ProcessInfoOperation.Stop, restartTimeout, true);
                instances.PerformOperation(ProcessInfoOperation.Start, restartTimeout, true);
            }

            ConfigLogic reboot = ConfigItems.Select(item => item.Logic).FirstOrDefault(logic => logic.RestartRequested);
            if (reboot != null)
                WindowsShutdown.Shutdown(reboot.ServerName, reboot.RestartMessage);
        }
    }
}
