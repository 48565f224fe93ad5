using System;
using System.Globalization;
using System.Windows.Data;

namespace Fax.XamlTools
{
    /// <summary>
    /// Converts true to <see cref="TrueValue"/> and anything else to <see cref="FalseValue"/>, and back.
    /// </summary>
    public class BoolToValueConverter<T> : IValueConverter
    {
        public T TrueValue { get; set; }

        public T FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, TrueValue);
        }
    }
}
