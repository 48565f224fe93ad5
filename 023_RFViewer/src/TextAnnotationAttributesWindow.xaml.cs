using System.Windows;

namespace RFViewer
{
    /// <summary>
    /// Interaction logic for TextAnnotationAttributesWindow.xaml
    /// </summary>
    public partial class TextAnnotationAttributesWindow : Window
    {
        public TextAnnotationAttributesWindow()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Size is set after load so the height grows to fit any controls added at runtime.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Needed in case we added a "Linked Annotation" combo box, otherwise we will be too small.
            SizeToContent = System.Windows.SizeToContent.Height;
        }
    }
}
