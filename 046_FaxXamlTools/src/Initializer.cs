/*
 * Runs an attached ICommand when its element raises Loaded, passing the element as both the
 * CanExecute and the Execute argument. Setting the property subscribes to Loaded, and clearing it
 * unsubscribes. Nothing runs in design mode.
 */
using System.Windows;
using System.Windows.Input;

namespace Fax.XamlTools
{
    public class Initializer : DependencyObject
    {
        #region Command

        public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(Initializer), new PropertyMetadata(null, CommandPropertyChanged));

        public static ICommand GetCommand(DependencyObject d)
        {
            return (ICommand)d.GetValue(CommandProperty);
        }

        public static void SetCommand(DependencyObject d, ICommand value)
        {
            d.SetValue(CommandProperty, value);
        }
        
        /// <summary>
        /// Subscribing per value change keeps one Loaded handler while the value is non-null.
        /// Replacing one command with another leaves a single subscription, and the new command is
        /// read at load time.
        /// </summary>
        private static void CommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement)d;
            if (e.OldValue != null)
            {
                element.Loaded -= ElementLoaded;
            }
            if (e.NewValue != null)
            {
                element.Loaded += ElementLoaded;
            }
        }

        /// <summary>
        /// Loaded can be raised again each time the element re-enters a visual tree, so the command
        /// may run more than once per element.
        /// </summary>
        private static void ElementLoaded(object sender, RoutedEventArgs e)
        {
            if (DesignerHelper.IsDesignMode)
            {
                return;
            }

            // Skips a Loaded raised with a different original source, so only the element's own
            // load runs the command.
            if (e.OriginalSource != null && e.OriginalSource != sender)
            {
                return;
            }

            var element = (FrameworkElement)sender;
            var command = GetCommand(element);
            if (command.CanExecute(element))
            {
                command.Execute(element);
            }
        }

        #endregion
    }
}
