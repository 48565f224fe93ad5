/*
 * Two handlers that can be wired to events in XAML or code. FocusHandler passes focus that lands
 * on the component itself to the first tab stop returned by VisualHelper. EnabledChangedHandler
 * focuses a control each time it becomes enabled.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Fax.XamlTools
{
    public static class FocusHelper
    {
        [DebuggerNonUserCode]
        public static void FocusHandler(object sender, RoutedEventArgs e)
        {
            var component = (System.Windows.UIElement)sender;
            // Focus bubbling up from a child is ignored, so a child that already has focus is not
            // overridden.
            if (e.OriginalSource == component)
            {
                var control = VisualHelper.FindFirstTabStop(component);
                if (control != null)
                {
                    control.Focus();
                }
            }
        }

        public static void EnabledChangedHandler(object sender, DependencyPropertyChangedEventArgs e)
        {
            var control = (Control)sender;
            if ((bool)e.NewValue)
            {
                control.Focus();
            }
        }
    }
}
