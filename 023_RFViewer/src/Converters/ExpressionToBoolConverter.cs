using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;
using Fax.XamlTools;

namespace RFViewer.Converters
{
	public class ExpressionToBoolConverter : IValueConverter
	{
		/// <summary>
		/// The parameter is converted to the bound value's type with invariant number format, so
		/// "2" matches an int 2; a null value throws.
		/// </summary>
		public object Convert(object value, Type t, object parameter, CultureInfo culture)
		{
			var converted = System.Convert.ChangeType(parameter, value.GetType(), CultureInfo.InvariantCulture.NumberFormat);

			return value.Equals(converted);
		}

		public object ConvertBack(object value, Type t, object parameter, CultureInfo culture)
		{
			//
			// since we're bound in two-way mode, WPF will attempt to
			// convert the value back from true to false.  We don't want
			// these bouncing around, so we return unset when value is false
			// (since false doesn't make any sense)
			//
			return value.Equals(false) ? DependencyProperty.UnsetValue : parameter;
		}
	}



}
