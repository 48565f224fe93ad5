using System.Windows;
using RFViewer.Models;

namespace RFViewer
{
    /// <summary>
    /// Builds the application model, shows the main window on it, then processes the command line
    /// (<c>-image file|key</c>, <c>-text file|key</c>, <c>-title</c>, <c>-readonly</c>, ...) and reports to the source process.
    /// </summary>
    public partial class App : Application
    {
        public new static App Current
        {
            get { return (App)Application.Current; }
        }

        public AppModel Model { get; private set; }

        private async void OnStartup(object sender, StartupEventArgs e)
        {
            Model = new AppModel();
            MainWindow = new MainWindow { DataContext = Model.Main };
            MainWindow.Show();
            await Model.ProcessCommandLine(e.Args);
            Model.ReportForDuty(MainWindow);
        }

        public MessageBoxResult ShowMessage(string message, MessageBoxButton buttons = MessageBoxButton.OK, Window owner = null)
        {
            owner = owner ?? MainWindow;
            return owner != null && owner.IsVisible
                ? MessageBox.Show(owner, message, global::RFViewer.Properties.Resources.MainWindow_Title, buttons)
                : MessageBox.Show(message, global::RFViewer.Properties.Resources.MainWindow_Title, buttons);
        }
    }
}
