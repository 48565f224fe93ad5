/*
 * Builds the main window around a ServiceAccountConfigGroup, with an extra button in the
 * acceptance panel that opens the SQL connection dialog for the same server. OK first saves the
 * account items, then offers the service restarts, and only then closes; if saving throws, the
 * later steps never run. ServiceAccountConfigGroup creates one ConfigItemControl for each concrete
 * ServiceAccountConfigLogic subclass that reflection finds and reports its flow panel as the
 * items.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RFServiceConfig.ServiceAccount;
using RFServiceConfig.SqlConnection.UI;
using WelleTec.Tools.UI;

namespace RFServiceConfig.UI
{
    /// <summary>
    /// The main window: the service account of each WelleTec service, and the SQL connection
    /// strings through SqlConnectionConfigDialog. OK saves the accounts and offers the restarts.
    /// </summary>
    public class ServiceConfigDialog : DialogOkCancel
    {
        private readonly ServiceAccountConfigGroup accounts = new ServiceAccountConfigGroup();
        private readonly Button sqlConnections = new Button();

        public ServiceConfigDialog(string serverName)
        {
            // This must be set before the group is shown, because its OnLoad passes ServerName to
            // every item.
            accounts.ServerName = serverName;
            accounts.Location = new Point(13, 13);
            sqlConnections.Text = "&SQL Connections...";
            sqlConnections.Size = new Size(120, 23);
            sqlConnections.Location = new Point(8, 9);
            sqlConnections.Click += sqlConnections_Click;
            acceptancePanel.Controls.Add(sqlConnections);
            Controls.Add(accounts);
            ClientSize = new Size(accounts.Width + 26, accounts.Height + 26 + acceptancePanel.Height);
            buttonOk.Location = new Point(ClientSize.Width - 168, 9);
            buttonCancel.Location = new Point(ClientSize.Width - 87, 9);
            ShowInTaskbar = true;
            StartPosition = FormStartPosition.CenterScreen;
            // A null or empty server name means the local machine, so the title shows its name.
            Text = "WelleTec Service Configuration (" + (string.IsNullOrEmpty(serverName) ? Environment.MachineName : serverName) + ")";
        }

        private void sqlConnections_Click(object sender, EventArgs e)
        {
            using (SqlConnectionConfigDialog dlg = new SqlConnectionConfigDialog())
            {
                // The SQL dialog works on the server chosen here; services are offered for restart
                // only after it closes with OK.
                dlg.ConnectionConfigGroup.ServerName = accounts.ServerName;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    dlg.ConnectionConfigGroup.RestartServices(this);
            }
        }

        protected override bool OnOK()
        {
            // Apply throws on the first failing item, which skips the restart and the close; the
            // application's thread-exception handler then reports it and the window stays open.
            accounts.Apply();
            accounts.RestartServices(this);
            return base.OnOK();
        }
    }

    /// <summary>
    /// One item for each service account logic.
    /// </summary>
    public class ServiceAccountConfigGroup : ConfigGroup
    {
        private readonly FlowLayoutPanel layout = new FlowLayoutPanel();

        public ServiceAccountConfigGroup()
        {
            layout.FlowDirection = FlowDirection.TopDown;
            layout.Dock = DockStyle.Fill;
            // Every non-abstract subclass in the logic's assembly becomes one item, with no list
            // to keep in step.
            foreach (Type type in typeof(ServiceAccountConfigLogic).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(ServiceAccountConfigLogic)) && !t.IsAbstract))
                layout.Controls.Add(new ConfigItemControl { LogicType = type });
            Controls.Add(layout);
            // Each item is 42 pixels high, and the flow panel's default margins bring it to 48;
            // items that LoadData later hides still count here.
            Size = new Size(350, layout.Controls.Count * 48);
        }

        /// <summary>
        /// ConfigGroup loads, saves and restarts the items it finds in this panel.
        /// </summary>
        protected override Panel Items
        {
            get { return layout; }
        }
    }
}
