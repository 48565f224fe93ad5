using System;
using System.Windows;

namespace Fax.XamlTools
{
    /// <summary>This class purely holds reference to the BoolToValueConverter so that values can be used in Xaml.</summary>
    public class BoolToObjectConverter : BoolToValueConverter<Object>
    {
    }
}
