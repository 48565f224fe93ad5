/*
 * Code-behind only loads the window's XAML layout and bindings.
 */
using System.Windows;

namespace RFViewer
{
    public partial class DiagnosticsWindow : Window
    {
        public DiagnosticsWindow()
        {
            InitializeComponent();
        }
    }
}
