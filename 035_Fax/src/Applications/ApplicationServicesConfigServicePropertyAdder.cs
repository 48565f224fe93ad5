/*
 * Handles the "Adder" element, which appends a value to a collection property instead of replacing
 * it. The base class turns the XML text or instance type into an object of the type chosen by
 * GetValueType, and Modify then adds that object to the existing list.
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
            // The property must already hold an object implementing IList. The getter is read and
            // never assigned, so a null collection is not replaced.
            var propertyValue = (IList)property.GetValue(implementation, null);
            propertyValue.Add(value);
        }

        /// <summary>
        /// Chooses the type that the XML value is converted to before it is added. For a
        /// List&lt;ILogSegment&gt; property this is ILogSegment.
        /// </summary>
        protected override Type GetValueType(object implementation, PropertyInfo property)
        {
            if (property.PropertyType.IsGenericType)
            {
                var genericArguments = property.PropertyType.GetGenericArguments();
                // A type such as Dictionary<string, int> has two arguments, so it is rejected
                // here.
                if (genericArguments.Length != 1)
                {
                    throw new InvalidOperationException("Adder only supports generic collections with a single generic argument.");
                }

                return genericArguments[0];
            }
            
            // For a non-generic collection the Value text is passed through as object, so the raw
            // string is what gets added.
            return typeof(object);
        }
    }
}
