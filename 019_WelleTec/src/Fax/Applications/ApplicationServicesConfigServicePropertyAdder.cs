/*
 * Adds a value from the config file to a collection property instead of replacing that property.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Xml.Serialization;

namespace Fax.Applications
{
	[XmlType("Adder")]
	[DebuggerDisplay("Add Property={Property}, Value={Value}, Instance={Instance})")]
	public class ApplicationServicesConfigServicePropertyAdder : ApplicationServicesConfigServicePropertyModifier
	{
		protected override void Modify(PropertyInfo property, object implementation, object value)
		{
			// The property must already hold a non-null IList, because Modify only adds to it.
			var listValue = (IList)property.GetValue(implementation, null);
			listValue.Add(value);
		}

		protected override Type GetValueType(object implementation, PropertyInfo property)
		{
			// For a generic collection, the value is converted to its element type: for List<int>,
			// "5" becomes the int 5. Any other collection receives the value as a plain object.
			if (property.PropertyType.IsGenericType)
			{
				Type[] genericArguments = property.PropertyType.GetGenericArguments();
				if (genericArguments.Length != 1)
				{
					throw new InvalidOperationException("Adder only supports generic collections with a single generic argument.");
				}

				return genericArguments[0];
			}

			return typeof(object);
		}
	}
}
