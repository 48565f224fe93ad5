/*
 * Attribute classes placed on fields of a settings class, describing how each setting is stored
 * and shown: a storage id, a registry key path, command-line options, a display group and
 * category, and a read-only flag. All derive from one abstract base, which the generic attribute
 * lookups in SettingsValue use as their type constraint. SettingsValue and the storage providers
 * read these attributes by reflection on the field. Where a field has none, the reader passes in a
 * default instance, so each property's initial value doubles as the behaviour of an unmarked
 * field.
 */
using System;

namespace WelleTec.Tools.Settings
{
    public abstract class SettingsAttribute : Attribute
    {
        /// <summary>
        /// Protected, so only derived attribute classes can be constructed.
        /// </summary>
        protected SettingsAttribute()
        {
        }
    }

    // Specifies the storage key for a setting
    [AttributeUsage(AttributeTargets.Field, AllowMultiple=true)]
    public class SettingStorageAttribute : SettingsAttribute
    {
        /// <summary>
        /// When null or empty after reflection, SettingsValue.CacheReflectedData falls back to the
        /// field name as the storage id.
        /// </summary>
        string settingId;

        public SettingStorageAttribute(string settingId)
        {
            this.settingId=settingId;
        }

        public string SettingId
        {
            get
            {
                return settingId;
            }
            set
            {
                settingId = value;
            }
        }
    }

    // Specifies the registry path used for a setting
    [AttributeUsage(AttributeTargets.Field, AllowMultiple=false)]
    public class SettingRegistryStorageAttribute : SettingsAttribute
    {
        /// <summary>
        /// Left null, the registry provider stores the value under its base key instead. When the
        /// provider's Computer is set, this path is appended directly after the machine name, so it
        /// must begin with a separator.
        /// </summary>
        string registryKeyPath;

        public String RegistryKeyPath
        {
            get
            {
                return registryKeyPath;
            }

            set
            {
                registryKeyPath = value;
            }
        }

        public SettingRegistryStorageAttribute()
        {
        }
    }

    // Specifies the command line option used for a setting
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SettingCommandLineStorageAttribute : SettingsAttribute
    {
        string option;
        /// <summary>
        /// These three defaults are passed unchanged as the ignore-case and minimum-length
        /// arguments of CommandLine.GetOptionValue and CommandLine.Contains.
        /// </summary>
        bool ignoreCase = false;
        int minLength = -1;
        /// <summary>
        /// The command-line provider skips attributes whose Enabled is false.
        /// </summary>
        bool enabled = true;

        public SettingCommandLineStorageAttribute(string option)
        {
            this.option = option;
        }

        /// <summary>
        /// Leaves option null. Because an explicit attribute replaces the default one built from
        /// StorageId, [SettingCommandLineStorage(false)] stops the field from being read from the
        /// command line at all.
        /// </summary>
        public SettingCommandLineStorageAttribute(bool enabled)
        {
            this.enabled = enabled;
        }

        public string Option
        {
            get
            {
                return option;
            }
            set
            {
                option = value;
            }
        }

        public bool IgnoreCase
        {
            get
            {
                return ignoreCase;
            }
            set
            {
                ignoreCase = value;
            }
        }

        public int MinLength
        {
            get
            {
                return minLength;
            }
            set
            {
                minLength = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
            }
        }
    }

    // Specifies an group used for display of a specified value
    [AttributeUsage(AttributeTargets.Field, AllowMultiple=true)]
    public class SettingGroupAttribute : SettingsAttribute
    {
        /// <summary>
        /// Matched by SettingsValue.IsMemberOfGroup with a case-sensitive string comparison.
        /// </summary>
        string name;

        public SettingGroupAttribute(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
    }

    // Specifies a category used for display of a specified value
    [AttributeUsage(AttributeTargets.Field, AllowMultiple=false)]
    public class SettingCategoryAttribute : SettingsAttribute
    {
        /// <summary>
        /// Stays null on a SettingsValue whose field has no category attribute, because the default
        /// instance passed in is built with null.
        /// </summary>
        string name;

        public SettingCategoryAttribute(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
    }


    // Specifies that a setting is readonly. Readonly properties are not stored/loaded
    [AttributeUsage(AttributeTargets.Field, AllowMultiple=false)]
    public class SettingReadOnlyAttribute : SettingsAttribute
    {
        /// <summary>
        /// Fields without this attribute get false, because CacheReflectedData passes a default
        /// instance built with false.
        /// </summary>
        bool readOnly;

        /// <summary>
        /// Chains to true, so a bare [SettingReadOnly] marks the field read-only.
        /// </summary>
        public SettingReadOnlyAttribute() 
            : this(true)
        {
        }

        public SettingReadOnlyAttribute(bool readOnly)
        {
            this.readOnly = readOnly;
        }

        public bool ReadOnly
        {
            get
            {
                return readOnly;
            }

            set
            {
                readOnly = value;
            }
        }
    }
}
