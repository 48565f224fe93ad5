/*
 * Main window code-behind that prepares the application model once the window has loaded, then
 * binds the window to it.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using WelleTec.Tools.Configuration;

namespace DeploySettings
{
    public partial class MainWindow : Window
    {
        #region Constructor
        public MainWindow()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }
        #endregion

        #region Event Handlers
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // OnStartup runs before DataContext is set, so bindings first see the model after
            // start-up.
            App.Model.OnStartup();
            DataContext = App.Model.MainModel;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // Runs here because WPF creates the native window handle just before this point.
            WindowStyleHelper.RemoveIcon(this);
        }
        #endregion
    }
}
