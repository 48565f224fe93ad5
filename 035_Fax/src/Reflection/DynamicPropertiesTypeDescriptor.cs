/*
 * Presents a fixed list of DynamicPropertyInfo entries as the properties of one object through the
 * ComponentModel descriptor interface. Property queries return a DynamicPropertyDescriptor for
 * each entry that passes an optional attribute filter. All other descriptor queries are delegated
 * to TypeDescriptor for the wrapped instance. The instance is returned as the property owner, so
 * descriptors receive it as their component.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Fax.Reflection
{
    public class DynamicPropertiesTypeDescriptor : ICustomTypeDescriptor
    {
        public DynamicPropertiesTypeDescriptor(object instance, IEnumerable<DynamicPropertyInfo> properties)
        {
            this.properties = properties;
            this.instance = instance;
        }

        /// <summary>
        /// Property descriptors receive this instance as their component. DynamicPropertyDescriptor
        /// casts it to DynamicPropertyGenerator.
        /// </summary>
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
        {
            return instance;
        }

        AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
            // Passing true makes TypeDescriptor read the instance's own metadata without
            // consulting a custom type descriptor.
            return TypeDescriptor.GetAttributes(instance, true);
        }

        string ICustomTypeDescriptor.GetClassName()
        {
            return TypeDescriptor.GetClassName(instance, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(instance, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(instance, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(instance, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(instance, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(instance, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(instance, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(instance, attributes, true);
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            // The unfiltered overload passes null, which the filtered overload turns into an empty
            // filter.
            return ((ICustomTypeDescriptor)this).GetProperties(null);
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            // With an empty filter, every property is listed.
            attributes = attributes ?? new Attribute[] { };
            // The collection is built on each call from the current contents of the property
            // sequence.
            var desprops = new PropertyDescriptorCollection(null);

            foreach (DynamicPropertyInfo p in properties)
            {
                bool shouldAdd = true;

                // With a filter, a property is listed if it matches any one of the filter
                // attributes, or if that attribute is a default attribute it does not carry. A
                // property without attributes only passes through defaults.
                if (attributes.Length > 0)
                {
                    shouldAdd = false;

                    foreach (Attribute attribute in attributes)
                    {
                        Attribute propertyAttribute = null;

                        if (p.Attributes != null)
                        {
                            // Using custom matching semantics.
                            propertyAttribute = p.Attributes.FirstOrDefault(propAttr => propAttr.Match(attribute));
                        }

                        shouldAdd = propertyAttribute != null;

                        // If not found, look see if the attribute
                        // supports the notion of default attributes.

                        if (!shouldAdd)
                        {
                            // Example: with filter Browsable(true), which is a default attribute,
                            // a property carrying no BrowsableAttribute passes. A property
                            // carrying Browsable(false) fails both checks and is left out.
                            shouldAdd = attribute.IsDefaultAttribute()
                                && (p.Attributes == null || !p.Attributes.Any(propAttr => propAttr.GetType() == attribute.GetType()));
                        }

                        // if property has any of required attribute it's ok to list it.

                        if (shouldAdd)
                        {
                            // One matching filter attribute is enough, so the remaining filter
                            // attributes are not checked.
                            break;
                        }
                    }
                }

                if (shouldAdd)
                {
                    // A new descriptor wraps each listed entry. Its reads and writes go to that
                    // entry.
                    desprops.Add(new DynamicPropertyDescriptor(p));
                }
            }

            return desprops;
        }

        private readonly IEnumerable<DynamicPropertyInfo> properties;
        private readonly object instance;

    }
}
