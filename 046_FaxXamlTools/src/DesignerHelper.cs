using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;

namespace Fax.XamlTools
{
    public static class DesignerHelper
    {
        private static bool? isDesignMode;

        /// <summary>Gets a value indicating whether the current Xaml element is being processed in a designer.</summary>
        /// <value>true if the item is being processed by the designer, false otherwise.</value>
        public static bool IsDesignMode
        {
            get
            {
                if (!isDesignMode.HasValue)
                {
                    DependencyProperty prop = DesignerProperties.IsInDesignModeProperty;

                    // Reads the default metadata value of IsInDesignMode as seen for
                    // FrameworkElement, so no element instance is needed. The result is computed
                    // once and cached for the process.
                    isDesignMode = (bool)DependencyPropertyDescriptor
                        .FromProperty(prop, typeof(FrameworkElement))
                        .Metadata.DefaultValue;
                }

                return isDesignMode.GetValueOrDefault();
            }
        }
    }
}
