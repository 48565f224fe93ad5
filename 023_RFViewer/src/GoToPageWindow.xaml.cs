/*
 * Code-behind for a page-number dialog. It focuses the Number text box once loaded and lets only
 * digits plus editing, caret, Tab and Escape keys through. On Enter it flushes the text binding
 * into GoToPageModel and then executes its AcceptCommand. The key handler assumes its sender is a
 * TextBox.
 */
using System.Windows;
using System.Windows.Input;
using RFViewer.Models;

namespace RFViewer
{
    /// <summary>
    /// Interaction logic for GoToPageWindow.xaml
    /// </summary>
    public partial class GoToPageWindow : Window
    {


        public GoToPageWindow()
        {
            InitializeComponent();
            // Focusing in the constructor would be too early; Loaded runs once Number is part of
            // the live tree.
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Initial focus is causing a problem with multiple inits and not selecting value until second selection
            Number.Focus();
        }

        private void UIElement_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // As a preview handler this sees keys before the text box does, so setting Handled
            // blocks the character.
            switch (e.Key)
            {
                case Key.Enter:
                    // Handled is set so the text box does not also act on Enter.
                    e.Handled = true;
                    // Force update of view model before calling OK since this
                    // may have happened via outband event and not yet refreshed.
                    var binding = ((System.Windows.Controls.TextBox) sender).GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
                    if (binding != null)
                    {
                        // This commits text that the binding has not yet written to the model, for
                        // example when the source updates only on focus loss.
                        binding.UpdateSource();
                    }
                    ((GoToPageModel)DataContext).AcceptCommand.Execute(null);
                    break;

                // The permitted keys fall through without Handled and reach the text box normally.
                case Key.D0:
                case Key.D1:
                case Key.D2:
                case Key.D3:
                case Key.D4:
                case Key.D5:
                case Key.D6:
                case Key.D7:
                case Key.D8:
                case Key.D9:
                case Key.NumPad0:
                case Key.NumPad1:
                case Key.NumPad2:
                case Key.NumPad3:
                case Key.NumPad4:
                case Key.NumPad5:
                case Key.NumPad6:
                case Key.NumPad7:
                case Key.NumPad8:
                case Key.NumPad9:
                case Key.NumLock:
                case Key.Back:
                case Key.Delete:
                case Key.Tab:
                case Key.Escape:
                case Key.Home:
                case Key.End:
                case Key.Right:
                case Key.Left:
                    break;

                default:
                    // Any other key, such as a letter or minus sign, is discarded, so a negative
                    // or fractional page number cannot be typed.
                    e.Handled = true;
                    break;
            }
        }
    }
}
