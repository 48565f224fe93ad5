/*
 * Shows a toggle button beside optional text and an icon, and the button opens this control's
 * context menu. Text and Icon are dependency properties, so markup can bind them. The button stays
 * checked while the menu is open.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Fax.XamlTools
{
    public partial class DropToolButton : UserControl
    {
        /// <summary>
        /// Defaults to an empty string, so the Text getter returns empty rather than null until it
        /// is set.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof (string), typeof (DropToolButton),
                                        new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof (object), typeof (DropToolButton), new PropertyMetadata(null));

        public DropToolButton()
        {
            InitializeComponent();
        }

        public string Text
        {
            get
            {
                return (string) GetValue(TextProperty);
            }
            set {
                SetValue(TextProperty, value);
            }
        }

        public object Icon
        {
            get { return GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public Visibility TextSeparatorVisibility
        {
            // Collapsed when Text is null or empty, so a control with no text hides the separator;
            // the value is worked out on each read.
            get { return string.IsNullOrEmpty(Text) ? Visibility.Collapsed : Visibility.Visible; }
        }

        private void DropButtonClick(object sender, RoutedEventArgs e)
        {
            var dropButton = (ToggleButton) sender;
            // Anchors the control's ContextMenu to the clicked toggle button; ContextMenu must be
            // set or this line throws.
            ContextMenu.PlacementTarget = dropButton;
            dropButton.IsChecked = true;
            // Clears the checked state when the menu closes, so the button looks pressed only
            // while the menu is open.
            ContextMenu.Closed += (s, a) => { dropButton.IsChecked = false; };
            ContextMenu.IsOpen = true;
        }
    }
}
