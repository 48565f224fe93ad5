/*
 * Collects named, typed values with optional attributes and exposes them as properties of this
 * object through a custom type descriptor. Add records a DynamicPropertyInfo. GetTypeDescriptor
 * wraps the live list, so properties added later also appear in it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Fax.Reflection
{
    public class DynamicPropertyGenerator
    {
        private readonly List<DynamicPropertyInfo> properties = new List<DynamicPropertyInfo>();

        public void Add(string name, Type type, object value)
        {
            Add(name, type, value, null);
        }

        public void Add(string name, Type type, object value, Attribute[] attributes)
        {
            // DeclaringType is the runtime type of this generator, so a subclass reports itself as
            // the component type. ReadOnly is not set, so it stays false.
            properties.Add(new DynamicPropertyInfo
                {
                    DeclaringType = GetType(),
                    Name = name,
                    Value = value,
                    ValueType = type,
                    Attributes = attributes
                });
        }

        public void Add<TValue>(string name, TValue value)
        {
            // The property type is the static TValue. Example: Add<object>("x", 5) declares
            // object, not int.
            Add(name, typeof(TValue), value);
        }

        public void Add<TValue>(string name, TValue value, Attribute[] attributes)
        {
            Add(name, typeof(TValue), value, attributes);
        }

        public ICustomTypeDescriptor GetTypeDescriptor()
        {
            // The descriptor keeps a reference to the list itself, not a copy.
            return new DynamicPropertiesTypeDescriptor(this, properties);
        }
    }
}
