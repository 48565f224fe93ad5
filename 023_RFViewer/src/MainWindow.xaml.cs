using System.ComponentModel;
using System.Windows;

namespace RFViewer
{
    /// <summary>The viewer's window; its DataContext is the MainModel.</summary>
    public partial class MainWindow : Window
    {
        private bool exitDone;

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The close waits for the documents to close (each may ask to save) and for the source to be told;
        /// when a document refuses, the window stays open.
        /// </summary>
        protected override async void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (exitDone) return;
            e.Cancel = true;
            if (await App.Current.Model.OnExit())
            {
                exitDone = true;
                Close();
            }
        }

        private async void OnDrop(object sender, DragEventArgs e)
        {
            var files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files != null)
            {
                await App.Current.Model.DropFiles(files, e);
            }
        }
    }
}
