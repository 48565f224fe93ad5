using System;
using System.Threading;
using System.Windows.Forms;
using Fax.Text;
using RFServiceConfig.UI;
using WelleTec;

namespace RFServiceConfig
{
    /// <summary>
    /// Started by <see cref="GlobalAppStart"/>: shows the service configuration window for the
    /// server named by the first argument (the local machine when there is none).
    /// </summary>
    public class RFServiceConfigStart : IGlobalAppStart
    {
        public int Main(string[] args)
        {
            Application.EnableVisualStyles();
            // A failing load, save or restart is reported, and the window stays open.
            Application.ThreadException += delegate(object sender, ThreadExceptionEventArgs e)
            {
                MessageBox.Show(ExceptionFormatter.FormatUser(e.Exception), "WelleTec Service Configuration", MessageBoxButtons.OK, MessageBoxIcon.Error);
            };
            Application.Run(new ServiceConfigDialog(args.Length > 0 ? args[0] : null));
            return 0;
        }
    }
}
