/*
 * Collection of SettingsValue objects keyed by field name, plus a filter that builds a new
 * collection of the values inside or outside a named group. Name reads the reflected field, so
 * values need CacheReflectedData before they are added or looked up.
 */
using System;
using System.Collections.Generic;

namespace WelleTec.Tools.Settings
{
    [Serializable]
    public class SettingsValueCollection : ICollection<SettingsValue>
    {
        /// <summary>
        /// Keyed by SettingsValue.Name; Dictionary.Add throws ArgumentException when a second value
        /// has the same name.
        /// </summary>
        Dictionary<string, SettingsValue> settingsValues = new Dictionary<string, SettingsValue>();

        public SettingsValue this[string name]
        {
            get
            {
                // Throws KeyNotFoundException for an unknown name.
                return settingsValues[name];
            }
        }
        public void Add(SettingsValue item)
        {
            settingsValues.Add(item.Name, item);
        }

        public void Clear()
        {
            settingsValues.Clear();
        }

        public bool Contains(SettingsValue item)
        {
            // Searches the values one by one rather than by key.
            return settingsValues.ContainsValue(item);
        }

        public void CopyTo(SettingsValue[] array, int arrayIndex)
        {
            settingsValues.Values.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return settingsValues.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return ((ICollection<SettingsValue>)settingsValues.Values).IsReadOnly;
            }
        }

        public bool Remove(SettingsValue item)
        {
            // Removal goes by the item's Name, not by reference.
            return settingsValues.Remove(item.Name);
        }

        public IEnumerator<SettingsValue> GetEnumerator()
        {
            return settingsValues.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// A value is kept when its membership differs from not. With not false the members of the
        /// group are kept, and with not true the non-members are kept.
        /// </summary>
        public SettingsValueCollection Filter(string groupName, bool not)
        {
            SettingsValueCollection filtered = new SettingsValueCollection();
            foreach (SettingsValue value in this)
            {
                if (value.IsMemberOfGroup(groupName) != not)
                {
                    filtered.Add(value);
                }
            }
            return filtered;
        }

        public SettingsValueCollection Filter(string groupName)
        {
            return Filter(groupName, false);
        }
    }
}
