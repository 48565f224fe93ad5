/*
 * Abstract holder for one setting: its current value, its default, and metadata read from
 * attributes on the field that holds it in a Settings class. CacheReflectedData must run before
 * attribute lookups, Name or GetUnderlyingValueType, because they all dereference fieldInfo.
 * SetGeneralValue counts a change and notifies the owning Settings, while SetLoadedValue clears
 * the count, so values read from storage do not appear modified. Subclasses supply the stored form
 * of the value and the default test.
 */
using System;
using System.Collections.Generic;
using Fax.Reflection;
using System.Reflection;
using WelleTec.Tools.Types;

namespace WelleTec.Tools.Settings
{
    [Serializable]
    [Clone(CloneAction.SkipToChildren)]
    public abstract class SettingsValue
    {
        string settingId;
        string category;

        // Cached value of a custom attribute
        object defaultValue;

        [Clone(CloneAction.Skip)]
        Settings settings;

        [Clone(CloneAction.Skip)]
        FieldInfo fieldInfo;

        object val;

        /// <summary>
        /// A counter rather than a flag: each SetGeneralValue adds one, and IsModified only tests
        /// for non-zero.
        /// </summary>
        int modified = 0;

        bool changeRequiresRestart = false;
        bool readOnly = false;

        public abstract object GetSavedValue();
        public abstract bool IsDefaultValue();

        /// <summary>
        /// ResetValue calls the virtual SetGeneralValue, so an override runs before the derived
        /// constructor body. The owning settings is still null at this point, so nothing is
        /// notified, and ClearModified then sets the counter back to 0.
        /// </summary>
        protected SettingsValue(object val, bool changeRequiresRestart)
        {
            this.changeRequiresRestart = changeRequiresRestart;
            this.defaultValue = val;
            this.val = val;
            ResetValue();
            ClearModified();
        }

        protected void ClearModified()
        {
            modified = 0;
        }

        public bool IsModified()
        {
            return modified != 0;
        }

        /// <summary>
        /// Virtual so a subclass can skip both the count and the notification.
        /// </summary>
        public virtual void SetModified()
        {
            modified++;
            if (settings != null)
            {
                settings.SetModified();
            }
        }

        public void ResetValue()
        {
            SetGeneralValue(defaultValue);
        }

        /// <summary>
        /// Returns only the first matching attribute, including inherited ones, or defaultInstance
        /// (which may be null) when there is none.
        /// </summary>
        public T GetCustomAttribute<T>(T defaultInstance) where T : SettingsAttribute
        {
            object[] attrArray = fieldInfo.GetCustomAttributes(typeof(T), true);
            if (attrArray.Length > 0)
            {
                return (T)attrArray[0];
            }
            return defaultInstance;
        }

        public List<T> GetCustomAttributes<T>() where T : SettingsAttribute
        {
            object[] attrArray = fieldInfo.GetCustomAttributes(typeof(T), true);
            List<T> attrList = new List<T>();
            
            foreach (object attr in attrArray)
            {
                attrList.Add((T)attr);
            }
            
            return attrList;
        }

        /// <summary>
        /// Unlike the parameterless overload, it never returns an empty list: the default is added
        /// only when no attribute matched.
        /// </summary>
        public List<T> GetCustomAttributes<T>(T defaultInstance) where T : SettingsAttribute
        {
            if (defaultInstance == null)
            {
                throw new ArgumentNullException("defaultInstance");
            }
            object[] attrArray = fieldInfo.GetCustomAttributes(typeof(T), true);
            List<T> attrList = new List<T>();

            foreach (object attr in attrArray)
            {
                attrList.Add((T)attr);
            }
            if (attrList.Count == 0)
            {
                attrList.Add(defaultInstance);
            }
            return attrList;
        }

        #region internal operations
        internal void CacheReflectedData(Settings settings, FieldInfo field)
        {
            fieldInfo = field;

            // Precedence for the id: a non-empty SettingId from the attribute, then any id already
            // held, then the field name. For example, field "port" marked [SettingStorage("Port")]
            // stores as "Port", and unmarked stores as "port". Only the first storage attribute is
            // used even though several are allowed.
            SettingStorageAttribute attr = GetCustomAttribute<SettingStorageAttribute>(new SettingStorageAttribute(settingId));
            if (!string.IsNullOrEmpty(attr.SettingId))
            {
                settingId = attr.SettingId;
            }

            SettingCategoryAttribute catAttr = GetCustomAttribute<SettingCategoryAttribute>(new SettingCategoryAttribute(null));
            category = catAttr.Name;

            SettingReadOnlyAttribute readOnlyAttr = GetCustomAttribute<SettingReadOnlyAttribute>(new SettingReadOnlyAttribute(false));
            readOnly = readOnlyAttr.ReadOnly;

            if (string.IsNullOrEmpty(settingId))
            {
                settingId = fieldInfo.Name;
            }

            this.settings = settings;
        }
        #endregion


        #region meta-info
        /// <summary>
        /// Walks up the base types of the field's declared type until it finds the one whose base
        /// is the non-generic SettingsValue, then returns that type's generic argument. For
        /// example, a field of type SettingsUsnValue reaches SettingsValue&lt;int&gt; and gives
        /// int. It throws if the walk reaches object.
        /// </summary>
        public Type GetUnderlyingValueType()
        {
            Type fieldType = fieldInfo.FieldType;

            do
            {
                if (fieldType.BaseType == typeof(SettingsValue))
                {
                    return fieldType.GetGenericArguments()[0];
                }
                fieldType = fieldType.BaseType;

            }
            while (fieldType != typeof(object));
            throw new InvalidOperationException("No SettingsValue<> type information found for field " + fieldInfo.ToString());
        }
        #endregion

        #region public properties
        public bool ChangeRequiresRestart
        {
            get 
            {
                return changeRequiresRestart;
            }
            set 
            { 
                changeRequiresRestart = value; 
            }
        }

        // The reflected field on the Settings class
        internal FieldInfo FieldInfo
        {
            get
            {
                return fieldInfo;
            }
        }

        // The name of the field on the Settings class
        public string Name
        {
            get
            {
                return fieldInfo.Name;
            }
        }

        // The id used for persistently storing the setting
        public string StorageId
        {
            get
            {
                return settingId;
            }
        }

        // A user friendly category name for UI purposes
        public string Category
        {
            get
            {
                return category;
            }
        }

        public bool ReadOnly
        {
            get
            {
                return readOnly;
            }
        }

        // The settings instance this setting is a part of
        public Settings Settings
        {
            get
            {
                return settings;
            }
        }
        #endregion


        /// <summary>
        /// Marks the value modified; SetLoadedValue below is the path storage providers use so that
        /// loading does not.
        /// </summary>
        public virtual void SetGeneralValue(object val)
        {
            this.val = val;
            SetModified();
        }

        public virtual void SetLoadedValue(object val)
        {
            this.val = val;
            ClearModified();
        }
        
        /// <summary>
        /// Empty hook for subclasses.
        /// </summary>
        internal virtual void FireOnValueSaved() { }

        public object GetGeneralValue()
        {
            return val;
        }

        internal object GetDefaultValue()
        {
            return defaultValue;
        }

        /// <summary>
        /// Case-sensitive match against every group attribute on the field; a field with no group
        /// attribute belongs to no group.
        /// </summary>
        public bool IsMemberOfGroup(string groupName)
        {
            List<SettingGroupAttribute> attrList = GetCustomAttributes<SettingGroupAttribute>();
            foreach (SettingGroupAttribute attr in attrList)
            {
                if (string.Compare(attr.Name, groupName) == 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
