using System.Windows;
using System.Windows.Controls;

namespace OutlookAddInControls
{
    /// <summary>
    /// Attached property PasswordHelper.Password: lets a PasswordBox's password be bound (PasswordBox.Password is no
    /// dependency property). The box's changes are copied into the property, and a bound value into the box.
    /// </summary>
    public static class PasswordHelper
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached("Password",
            typeof(string), typeof(PasswordHelper), new FrameworkPropertyMetadata(null, OnPasswordPropertyChanged));

        public static string GetPassword(DependencyObject d) { return (string)d.GetValue(PasswordProperty); }

        public static void SetPassword(DependencyObject d, string value) { d.SetValue(PasswordProperty, value); }

        static void OnPasswordPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = d as PasswordBox;
            if (box == null) return;
            box.PasswordChanged -= PasswordChanged;
            if (box.Password != (string)e.NewValue) box.Password = (string)e.NewValue ?? string.Empty;
            box.PasswordChanged += PasswordChanged;
        }

        static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;
            SetPassword(box, box.Password);
        }
    }
}
