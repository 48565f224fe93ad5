using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Fax.XamlTools
{
    /// <summary>This is an attached property that will bind a text source when a property changed event occurs. This should be rarely used and only where the two way sources aren't enough for a given situation.</summary>
    public class BindOnPropertyChanged
    {
        /// <summary>Gets or sets whether this property is enabled. If bindings aren't updated via two-way binding and INotifyPropertyChanged the attached TextBox will update source when TextChanged is invoked.</summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(BindOnPropertyChanged), new PropertyMetadata(false, IsEnabledPropertyChanged));

        /// <summary>Gets whether this attached property is enabled.</summary>
        /// <param name="target">The target control upon which the attached property is applied.</param>
        /// <returns>True if this attached property is enabled, otherwise False.</returns>
        public static bool GetIsEnabled(DependencyObject target)
        {
            return (bool)target.GetValue(IsEnabledProperty);
        }

        /// <summary>Indicates whether this attached property is enabled.</summary>
        /// <param name="target">The target control upon which the attached property is applied.</param>
        /// <param name="value">The target value.</param>
        public static void SetIsEnabled(DependencyObject target, bool value)
        {
            target.SetValue(IsEnabledProperty, value);
        }

        /// <summary>Occurs when IsEnabled property is changed. This will add or remove the TextChanged event handler on TextBox controls.</summary>
        /// <param name="target">The target control upon which the attached property is applied.</param>
        /// <param name="e">The DependencyPropertyChangedEventArgs.</param>
        private static void IsEnabledPropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            // True subscribes the handler and false unsubscribes it. The callback only runs on a
            // real change, so a TextBox holds at most one subscription.
            bool IsBindingRequested = (bool)e.NewValue;
            TextBox TextBoxControl = target as TextBox;

            // Controls other than TextBox accept the value but get no handler, so setting it on
            // them does nothing.
            if (TextBoxControl != null)
            {
                if (IsBindingRequested)  
                {
                    TextBoxControl.TextChanged += OnTextChanged;  
                }
                else { TextBoxControl.TextChanged -= OnTextChanged; }
            }
        }

        /// <summary>Occurs when a TextBox control's Text property has changed. This will update the source (backing property) immediately.</summary>
        /// <param name="sender">The sender object contains the applicable TextBox control for the event changed.</param>
        /// <param name="e">The TextChangedEventArgs.</param>
        private static void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // The cast holds because the handler is only ever attached to TextBox instances.
            TextBox sourceTextBox = (TextBox)sender;
            // Only a binding on Text is pushed. This gives an update on each keystroke whatever
            // UpdateSourceTrigger the binding declares.
            BindingExpression bindingExpression = sourceTextBox.GetBindingExpression(TextBox.TextProperty);

            // A TextBox whose Text is not bound is left alone.
            if (bindingExpression != null)
            {
                bindingExpression.UpdateSource();
            }
        }
    }
}
