/*
 * Handles the "Setter" element: it assigns the converted value or created instance directly to the
 * property, and assigns null when the element has neither Value nor Instance.
 */
using System.Diagnostics;
using System.Reflection;
using System.Xml.Serialization;

namespace Fax.Applications
{
    [XmlType("Setter")]
    [DebuggerDisplay("Set Property={Property}, Value={Value}, Instance={Instance})")]
    public class ApplicationServicesConfigServicePropertySetter : ApplicationServicesConfigServicePropertyModifier
    {
        protected override void Modify(PropertyInfo property, object implementation, object value)
        {
            property.SetValue(implementation, value, null);
        }
    }
}
