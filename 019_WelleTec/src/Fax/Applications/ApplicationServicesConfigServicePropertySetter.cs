/*
 * Assigns the converted config value to the property, replacing whatever value it held before.
 */
using System.Reflection;
using System.Xml.Serialization;

namespace Fax.Applications
{
	[XmlType("Setter")]
	[System.Diagnostics.DebuggerDisplay("Set Property={Property}, Value={Value}, Instance={Instance})")]
	public class ApplicationServicesConfigServicePropertySetter : ApplicationServicesConfigServicePropertyModifier
	{
		protected override void Modify(PropertyInfo property, object implementation, object value)
		{
			property.SetValue(implementation, value, null);
		}
	}
}
