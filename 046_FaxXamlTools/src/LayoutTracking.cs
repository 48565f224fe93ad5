using System;
using System.Windows;
using System.Windows.Controls;

namespace Fax.XamlTools
{
    /// <summary>This class attaches helper methods for tracking and adjusting layout within software.</summary>
    public class LayoutTracking : DependencyObject
    {
        /// <summary>Gets or sets whether layout updates for this object are enabled. This adds SizeChanged handlers to a given layout object.</summary>
        public static readonly DependencyProperty EnableProperty = DependencyProperty.RegisterAttached("Enable", typeof(bool), typeof(LayoutTracking), new PropertyMetadata(false, new PropertyChangedCallback(EnablePropertyChanged)));

        /// <summary>Gets or sets the actual size of an object. This is bound by attached handers.</summary>
        public static readonly DependencyProperty ActualSizeProperty = DependencyProperty.RegisterAttached("ActualSize", typeof(Size), typeof(LayoutTracking), new PropertyMetadata(new Size()));

        public static void SetEnable(FrameworkElement element, bool value)
        {
            element.SetValue(EnableProperty, value);
        }

        public static bool GetEnable(FrameworkElement element)
        {
            return (bool)element.GetValue(EnableProperty);
        }

        public static Size GetActualSize(FrameworkElement d)
        {
            return (Size)d.GetValue(ActualSizeProperty);
        }

        public static void SetActualSize(FrameworkElement d, Size value)
        {
            d.SetValue(ActualSizeProperty, value);
        }

        /// <summary>
        /// Adds or removes the SizeChanged handler as Enable flips. The old handler is removed
        /// before the new one is added, and the callback only fires on a real change, so an element
        /// holds at most one handler.
        /// </summary>
        private static void EnablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Nothing is wired in the designer, so ActualSize keeps its default empty Size there.
            if (DesignerHelper.IsDesignMode)
            {
                return;
            }

            FrameworkElement depObject = (FrameworkElement)d;

            if ((bool)e.OldValue)
            {
                depObject.SizeChanged -= new SizeChangedEventHandler(AttacheeSizeChanged);
            }

            if ((bool)e.NewValue)
            {
                depObject.SizeChanged += new SizeChangedEventHandler(AttacheeSizeChanged);
            }
        }

        /// <summary>
        /// Copies the rendered width and height into ActualSize so XAML can bind to them. For
        /// example, an element laid out at 300 by 120 gets Size(300, 120).
        /// </summary>
        private static void AttacheeSizeChanged(object sender, EventArgs eventArgs)
        {
            if (sender == null)
            {
                return;
            }

            FrameworkElement element = (FrameworkElement)sender;
            Size size = new Size(element.ActualWidth, element.ActualHeight);

            LayoutTracking.SetActualSize(element, size);
        }

    }
}
