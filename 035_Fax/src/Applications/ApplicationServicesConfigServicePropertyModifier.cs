/*
 * Base for the XML elements that change a property on a service implementation after it is
 * created. Modify(object) finds the named public property, builds a value either by converting the
 * Value text or by creating the Instance type, and passes it to the subclass's Modify to set or
 * add it. Subclasses change both the action and, through GetValueType, the target type of the
 * conversion.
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
        protected abstract void Modify(PropertyInfo property, object implementation, object value);

        [XmlAttribute]
        public string Property { get; set; }

        [XmlAttribute]
        public string Value { get; set; }

        public TypeReference Instance { get; set; }

        public void Modify(object implementation)
        {
            // GetProperty returns null for an unknown name, and GetValueType then fails on it.
            var property = implementation.GetType().GetProperty(Property);
            var valueType = GetValueType(implementation, property);

            object value = null;
            // Value takes priority, so Instance is ignored when both are given. If neither is
            // given, null is passed on.
            if (Value != null)
            {
                if (valueType.IsEnum)
                {
                    // Enum names match without regard to case, so "verbose" and "Verbose" give the
                    // same member.
                    value = Enum.Parse(valueType, Value, ignoreCase: true);
                }
                else if (valueType == typeof(Guid))
                {
                    // Handled on its own because Convert.ChangeType cannot produce a Guid from a
                    // string.
                    value = Guid.Parse(Value);
                }
                else
                {
                    // Numbers and dates in the file are read in the invariant culture, so the same
                    // file reads the same under every machine culture.
                    value = Convert.ChangeType(Value, valueType, CultureInfo.InvariantCulture);
                }
            }
            else if (Instance != null)
            {
                // The referenced type must have a public parameterless constructor.
                value = Activator.CreateInstance(Instance.GetReferencedType());
            }

            Modify(property, implementation, value);
        }

        /// <summary>
        /// By default the value is converted to the property's own type, which suits a whole-value
        /// setter.
        /// </summary>
        protected virtual Type GetValueType(object implementation, PropertyInfo property)
        {
            return property.PropertyType;
        }
    }
}
