using System.Windows;
using System.Windows.Threading;
using Fax.Text;

namespace DeploySettings
{
    /// <summary>
    /// Starts with <c>-service &lt;name&gt; [-host &lt;h&gt;]</c>; MainWindow runs <see cref="AppModel.OnStartup"/> once it is loaded.
    /// </summary>
    public partial class App : Application
    {
        public static AppModel Model { get; private set; }

        private void OnStartup(object sender, StartupEventArgs e)
        {
            Model = new AppModel(e.Args);
        }

        /// <summary>A failed startup or deployment is shown to the user, and the program ends.</summary>
        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show(ExceptionFormatter.FormatUser(e.Exception), "Settings Deployment");
            e.Handled = true;
            Shutdown(1);
        }
    }
}
