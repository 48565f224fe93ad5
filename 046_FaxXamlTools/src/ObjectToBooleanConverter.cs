/*
 * One-way converter giving true when the value's text is non-empty, so null and "" give false,
 * while 0 or false give true because their text is "0" and "False"; ConvertBack always throws.
 */
using System;
using System.Windows.Data;


namespace Fax.XamlTools
{
	public class ObjectToBooleanConverter : System.Windows.Data.IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
            if (value == null) return false;
            return value.ToString().Length != 0;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
