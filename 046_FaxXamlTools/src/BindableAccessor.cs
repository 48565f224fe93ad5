using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Fax.XamlTools
{
    /// <summary>Attaches various helper properties that can be accessed from XAML bindings.</summary>
    public class BindableAccessor : DependencyObject
    {
        /// <summary>Gets or sets the visibility of an object. Used by DataGridColumn to bind visibility to item collections.</summary>
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.RegisterAttached("Visibility", typeof(Visibility), typeof(BindableAccessor), new PropertyMetadata(Visibility.Visible, new PropertyChangedCallback(VisibilityPropertyChanged)));

        /// <summary>
        /// Getter and setter let XAML use BindableAccessor.Visibility as an attached property; its
        /// default is Visible.
        /// </summary>
        public static Visibility GetVisibility(DependencyObject element)
        {
            return (Visibility)element.GetValue(VisibilityProperty);
        }

        public static void SetVisibility(DependencyObject element, Visibility value)
        {
            element.SetValue(VisibilityProperty, value);
        }

        /// <summary>
        /// Only a DataGridColumn gets the new value copied to its own Visibility; on any other
        /// element the attached value is stored and has no effect.
        /// </summary>
        private static void VisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DataGridColumn)
            {
                ((DataGridColumn)d).Visibility = (Visibility)e.NewValue;
            }
        }

    }
}
