/*
 * Code-behind that starts the deployment once the control is loaded, by running the
 * DeployActionsModel found in its DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace DeploySettings
{
    /// <summary>Interaction logic for DeployActionsControl.xaml</summary>
    public partial class DeployActionsControl : UserControl
    {
        public DeployActionsControl()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            var model = ((DeployActionsModel)DataContext);
            model.Run();
        }
    }
}
