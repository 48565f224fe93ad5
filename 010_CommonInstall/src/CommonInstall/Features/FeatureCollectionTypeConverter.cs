/*
 * Converts a feature collection to a display string and supports no other target type beyond those
 * the base TypeConverter allows. Each top-level feature becomes Name, State and RequestedChange
 * pairs joined by &, and features are separated by semicolons.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Globalization;

namespace CommonInstall.Features
{
  public class FeatureCollectionTypeConverter : TypeConverter
  {
    const string NameName = "Name";
    const string StateName = "State";
    const string RequestedChangeName = "RequestedChange";

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(string))
        return true;

      return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == typeof(string))
      {
        var result = new StringBuilder();

        foreach (var feature in (FeatureCollection)value)
        {
          if (result.Length > 0)
            result.Append(";");

          // For example, "Name=Alerting Module&State=None&RequestedChange=Add". Subfeatures are
          // not included in the output.
          var piece = String.Format("{0}={1}&{2}={3}&{4}={5}", NameName, feature.Name, StateName, feature.State, RequestedChangeName, feature.RequestedChange);
          result.Append(piece);
        }

        return result.ToString();
      }

      return base.ConvertTo(context, culture, value, destinationType);
    }
  }
}
