/*
 * Applies one property change from the config file to a newly created service. Modify finds the
 * named property and gets the target type from GetValueType, which subclasses can override. It
 * then turns Value into that type, or creates an Instance object when there is no Value, and
 * passes the result to the subclass's Modify. Value wins over Instance. If neither is set, null is
 * passed.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Xml.Serialization;
using Fax.Reflection;

namespace Fax.Applications
{
    [DebuggerDisplay("Property={Property}, Value={Value}, Instance={Instance})")]
    public abstract class ApplicationServicesConfigServicePropertyModifier
    {
        [XmlAttribute]
        public string Property
        {
            get;
            set;
        }

        [XmlAttribute]
        public string Value
        {
            get;
            set;
        }

        public TypeReference Instance
        {
            get;
            set;
        }

        public void Modify(object implementation)
        {
            // Looks up a public property by its exact, case-sensitive name.
            PropertyInfo property = implementation.GetType().GetProperty(Property);

            Type valueType = GetValueType(implementation, property);
            object value = null;
            if (Value != null)
            {
                if (valueType.IsEnum)
                {
                    // Enum names are matched ignoring case, so "verbose" matches Verbose.
                    value = Enum.Parse(valueType, Value, true);
                }
                else if (valueType == typeof(Guid))
                {
                    // Guid gets its own case because Convert.ChangeType works only for
                    // IConvertible types, and Guid is not one.
                    value = Guid.Parse(Value);
                }
                else
                {
                    // ChangeType uses the invariant culture, so numbers in the file read the same
                    // on every machine.
                    value = Convert.ChangeType(Value, valueType, CultureInfo.InvariantCulture);
                }
            }
            else if (Instance != null)
            {
                // The Instance type needs a parameterless constructor.
                value = Activator.CreateInstance(Instance.GetReferencedType());
            }

            Modify(property, implementation, value);
        }

        protected abstract void Modify(PropertyInfo property, object implementation, object value);

        protected virtual Type GetValueType(object implementation, PropertyInfo property)
        {
            return property.PropertyType;
        }
    }
}
