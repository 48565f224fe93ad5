using System.Windows;
using OutlookAddInControls.Models;

namespace OutlookAddInControls
{
    /// <summary>
    /// Interaction logic for ConfigureServer.xaml: edits the server connection settings of a ConfigureServerModel;
    /// OK closes with true only when they are valid, and the caller then writes them (ConfigureServerModel.Write).
    /// </summary>
    public partial class ConfigureServer : Window
    {
        readonly ConfigureServerModel model;

        public ConfigureServer(ConfigureServerModel model)
        {
            this.model = model;
            InitializeComponent();
        }

        void OK_Click(object sender, RoutedEventArgs e)
        {
            if (model.IsValid)
                DialogResult = true;
        }
    }
}
