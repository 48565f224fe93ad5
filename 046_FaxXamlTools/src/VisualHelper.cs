using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Fax.XamlTools
{
    /// <summary>
    /// Walks the visual tree (and the logical tree where an element has no visual parent).
    /// </summary>
    public static class VisualHelper
    {
        /// <summary>Whether <paramref name="child"/> is <paramref name="parent"/> or lies below it.</summary>
        public static bool IsChild(DependencyObject parent, DependencyObject child)
        {
            for (var current = child; current != null; current = GetParent(current))
            {
                if (current == parent)
                    return true;
            }
            return false;
        }

        /// <summary>The first enabled, visible tab stop below the element, depth first, or null.</summary>
        public static UIElement FindFirstTabStop(DependencyObject element)
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                var uiElement = child as UIElement;
                if (uiElement != null && uiElement.Focusable && uiElement.IsEnabled && uiElement.IsVisible
                    && (!(uiElement is Control) || ((Control)uiElement).IsTabStop))
                    return uiElement;
                var found = FindFirstTabStop(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>The topmost framework element above the element (normally its window), or the element itself.</summary>
        public static FrameworkElement GetTopParent(FrameworkElement element)
        {
            var top = element;
            for (var current = GetParent(element); current != null; current = GetParent(current))
            {
                if (current is FrameworkElement)
                    top = (FrameworkElement)current;
            }
            return top;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            var parent = element is Visual ? VisualTreeHelper.GetParent(element) : null;
            return parent ?? System.Windows.LogicalTreeHelper.GetParent(element);
        }
    }

    /// <summary>
    /// Reads the validation state that WPF shows on an element.
    /// </summary>
    public static class VisualStateHelper
    {
        /// <summary>Whether a binding of the element currently has a validation error.</summary>
        public static bool IsInvalid(FrameworkElement element)
        {
            return System.Windows.Controls.Validation.GetHasError(element);
        }
    }
}
