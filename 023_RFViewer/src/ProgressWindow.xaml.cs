/*
 * Window that starts its ProgressModel's work once loaded and closes itself when that task
 * completes. DataContext must hold a ProgressModel before Loaded fires.
 */
using System.Windows;
using RFViewer.Models;

namespace RFViewer
{
    /// <summary>
    /// ProgressWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressWindow : Window
    {
        public ProgressWindow()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private async void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            await Model.DoWork();
            Close();
        }

        /// <summary>
        /// A DataContext of any other type makes this cast throw InvalidCastException.
        /// </summary>
        private ProgressModel Model => (ProgressModel) DataContext;
    }
}
